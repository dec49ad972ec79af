/*
 * Holds an editable warning text that other code reads through GetWarning.
 */
using UnityEngine;

public class WarningObject : MonoBehaviour {
	public string warningText = "WARNING";

	public string GetWarning() {
		return warningText;
	}
}
