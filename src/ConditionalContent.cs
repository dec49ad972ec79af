using UnityEngine;

public class ConditionalContent : MonoBehaviour {
	[SerializeField]
	private GameObject[] satisfiedContent;
	[SerializeField]
	private GameObject[] unsatisfiedContent;
	[SerializeField]
	private bool isSatisfied;

	void Start() {
		SetSatisfied(isSatisfied);
	}

	public void SetSatisfied(bool isGood = true) {
		// No change when the state already matches, so Start only applies content when the
		// serialized value was changed beforehand.
		if(isGood == isSatisfied || satisfiedContent == null || unsatisfiedContent == null) return;
		isSatisfied = isGood;
		for(int i = 0; i < satisfiedContent.Length; i++){
			satisfiedContent[i].SetActive(isSatisfied);
		}
		for(int i = 0; i < unsatisfiedContent.Length; i++){
			unsatisfiedContent[i].SetActive(!isSatisfied);
		}
	}
}
