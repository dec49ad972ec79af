/*
 * Moves UI selection when shown or hidden: on enable it selects activeButton, or else the first
 * active child Button; on disable it selects inactiveButton. Without an EventSystem it does
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetEnableButton : MonoBehaviour {
	public GameObject activeButton;
	public GameObject inactiveButton;

	void OnEnable() {
		if(EventSystem.current == null) return;
		if(activeButton != null){
			EventSystem.current.SetSelectedGameObject(activeButton);
		} else {
			Button b = gameObject.GetComponentInChildren<Button>(false);
			if(b != null){
				EventSystem.current.SetSelectedGameObject(b.gameObject);
			}
		}
	}

	void OnDisable() {
		if(EventSystem.current == null) return;
		if(inactiveButton != null){
			EventSystem.current.SetSelectedGameObject(inactiveButton);
		}
	}
}
