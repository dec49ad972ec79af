using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Pause panel. Sits on an always-active object and shows or hides panel; the static calls also
/// work in a scene without one.
/// </summary>
public class PauseManager : MonoBehaviour {
	public GameObject panel;

	public static event Action<bool> OnPausedEvent;

	static PauseManager instance;
	static bool paused = false;

	void Awake() {
		instance = this;
		paused = false;
		if (panel != null) {
			panel.SetActive(false);
		}
	}

	/// <summary>
	/// Pausing is refused while GameManager.blockPause is set (the self-destruct countdown), and
	/// while already paused, so the velocity saved by the first pause is kept. The event is raised
	/// only when the state changes.
	/// </summary>
	public static void Pause(bool pause) {
		if (pause && (GameManager.blockPause || paused)) {
			return;
		}
		bool changed = (paused != pause);
		paused = pause;
		GameManager.Pause(pause);

		if (instance != null && instance.panel != null) {
			instance.panel.SetActive(pause);
		}
		if (changed && OnPausedEvent != null) {
			OnPausedEvent(pause);
		}
	}

	public static bool Paused {
		get {
			return paused;
		}
	}

	public void Resume() {
		AudioManager.PlayClick();
		Pause(false);
	}

	public void Quit() {
		AudioManager.PlayClick();
		Pause(false);
		GameManager.AbortingGame();
		SceneManager.LoadScene("Menu");
	}
}
