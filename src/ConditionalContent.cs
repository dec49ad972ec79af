using UnityEngine;

public class ConditionalContent : MonoBehaviour {
	[SerializeField]
	private GameObject[] satisfiedContent;
	[SerializeField]
	private GameObject[] unsatisfiedContent;
	[SerializeField]
	private bool isSatisfied;

	void Start() {
		// Flipped first, so that SetSatisfied applies the serialized state to the content.
		isSatisfied = !isSatisfied;
		SetSatisfied(!isSatisfied);
	}

	public void SetSatisfied(bool isGood = true) {
		// No change when the state already matches.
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
