using UnityEngine;

/// <summary>
/// Disables its object on Start on every platform, regardless of device.
/// </summary>
public class HideOnMobile : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
