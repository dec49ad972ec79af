/*
 * Keeps one singleton screen object hidden at start; Show toggles it.
 */
using UnityEngine;

public class AccidentalDeathManager : Singleton <AccidentalDeathManager> {

	// Use this for initialization
	void Awake () {
		Show(false);
	}

	public static void Show (bool show = true) {
		Instance.gameObject.SetActive(show);
	}
}
