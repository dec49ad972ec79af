// Stand-in for the engine's Input class: keys by name, touches and joystick names, all set by the host each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Stationary, Ended }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		// held: live host state; now/before: snapshots taken at this and the previous frame start.
		static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static HashSet<string> now = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static HashSet<string> before = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static Touch[] touchList = new Touch[0];
		static string[] joysticks = new string[0];

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static bool GetKey(string name) { return now.Contains(name); }
		public static bool GetKeyDown(string name) { return now.Contains(name) && !before.Contains(name); }
		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

		internal static void SetKey(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }
		internal static void ReleaseKeys() { held.Clear(); now.Clear(); before.Clear(); }
		internal static void SetTouches(Touch[] t) { touchList = t ?? new Touch[0]; }
		internal static void SetJoysticks(string[] names) { joysticks = names ?? new string[0]; }
		internal static void NewFrame() {
			before = now;
			now = new HashSet<string>(held, StringComparer.OrdinalIgnoreCase);
		}
	}
}
