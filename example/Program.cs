// The start: boots the Loader scene and plays the game from typed commands, one a line, printing what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
	public static void Main() {
		Scenes.Register();
		EngineHost.Boot(0);
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
			string output = Commands.Run(line);
			if (output.Length > 0) Console.Write(output);
		}
		// The engine writes the prefs as the application ends.
		PlayerPrefs.Save();
	}
}

/// <summary>The host's input and screen: wait, click, touch, key, joystick, set and show.</summary>
public static class Commands {
	public static string Run(string line) {
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return "";
		try {
			switch (words[0]) {
				case "wait": EngineHost.Run(Seconds(words, 1)); return "";
				case "click": return Click(words[1]);
				case "touch": return Touch(words[1], Seconds(words, 2));
				case "key":
					EngineHost.SetKey(words[1], true);
					Hold(Seconds(words, 2));
					EngineHost.SetKey(words[1], false);
					EngineHost.Frame();
					return "";
				case "joystick": EngineHost.SetJoysticks(words[1] == "none" ? new string[0] : new[] { words[1] }); return "";
				case "set": return Set(words[1], words[2]);
				case "show": return Show();
			}
		}
		catch (IndexOutOfRangeException) { }
		catch (FormatException) { }
		return "usage: wait S | click NAME | touch left|right|both S | key NAME S | joystick NAME|none | set NAME VALUE|on|off | show\n";
	}

	static float Seconds(string[] words, int i) { return float.Parse(words[i], CultureInfo.InvariantCulture); }

	// At least one frame, so a short press still reaches the scripts.
	static void Hold(float seconds) {
		EngineHost.Frame();
		EngineHost.Run(seconds - 1f / Application.targetFrameRate);
	}

	// The controls a finger can reach: active and interactable.
	static IEnumerable<T> Usable<T>() where T : Selectable {
		return Object.FindObjectsOfType<T>().Where(x => x.interactable && x.isActiveAndEnabled);
	}

	static string Click(string name) {
		Button b = Usable<Button>().FirstOrDefault(x => x.name == name);
		if (b == null) return "none: " + name + "\n";
		b.onClick.Invoke();
		EngineHost.Frame();
		return "";
	}

	// Moves a slider to a value or turns a toggle on or off through its own value, so its onValueChanged runs.
	static string Set(string name, string value) {
		Slider slider = Usable<Slider>().FirstOrDefault(x => x.name == name);
		Toggle toggle = Usable<Toggle>().FirstOrDefault(x => x.name == name);
		if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
		else if (toggle == null) return "none: " + name + "\n";
		else if (value == "on" || value == "off") toggle.isOn = value == "on";
		else throw new FormatException();
		EngineHost.Frame();
		return "";
	}

	static string Touch(string side, float seconds) {
		Vector2 left = new Vector2(Screen.width * 0.25f, Screen.height * 0.5f), right = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
		Touch[] held = side == "left" ? new[] { Finger(0, left, TouchPhase.Stationary) }
			: side == "right" ? new[] { Finger(0, right, TouchPhase.Stationary) }
			: side == "both" ? new[] { Finger(0, left, TouchPhase.Stationary), Finger(1, right, TouchPhase.Stationary) }
			: null;
		if (held == null) throw new FormatException();
		EngineHost.SetTouches(held);
		Hold(seconds);
		EngineHost.SetTouches(held.Select(t => Finger(t.fingerId, t.position, TouchPhase.Ended)).ToArray());
		EngineHost.Frame();
		EngineHost.SetTouches();
		return "";
	}

	static Touch Finger(int id, Vector2 position, TouchPhase phase) {
		Touch t = new Touch();
		t.fingerId = id;
		t.position = position;
		t.phase = phase;
		return t;
	}

	/// <summary>The screen: scene name, each active text, each active interactable button, slider and toggle, the player ship.</summary>
	public static string Show() {
		StringBuilder s = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
		foreach (Text t in Object.FindObjectsOfType<Text>())
			if (t.isActiveAndEnabled && t.text.Length > 0) s.Append(t.name + ": " + t.text.Replace("\n", " / ") + "\n");
		string buttons = string.Join(" ", Usable<Button>().Select(b => b.name));
		if (buttons.Length > 0) s.Append("buttons: " + buttons + "\n");
		foreach (Slider slider in Usable<Slider>()) s.Append(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.##}\n", slider.name, slider.value));
		foreach (Toggle toggle in Usable<Toggle>()) s.Append("toggle " + toggle.name + ": " + (toggle.isOn ? "on" : "off") + "\n");
		if (SceneManager.GetActiveScene().name == "Game" && GameManager.PlayerShip != null) {
			Ship ship = GameManager.PlayerShip;
			s.Append(string.Format(CultureInfo.InvariantCulture, "ship: position ({0:F1}, {1:F1}) velocity ({2:F1}, {3:F1}) angle {4:F0} fuel {5:F1}\n",
				ship.transform.position.x, ship.transform.position.y, ship.rigid.velocity.x, ship.rigid.velocity.y, ship.transform.eulerAngles.z, ship.currentFuel));
		}
		return s.ToString();
	}
}
