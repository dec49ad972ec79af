// Stand-in for the third-party cInput manager: named actions bound to key names, axes built from actions.
using System.Collections.Generic;
using UnityEngine;

public static class cInput {
	static readonly Dictionary<string, string[]> actions = new Dictionary<string, string[]>();
	static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();

	public static void Init() {
		actions.Clear();
		axes.Clear();
	}

	public static void SetKey(string action, string primary, string secondary) {
		actions[action] = new[] { primary, secondary };
	}

	// An axis gives 0..1 from its first action.
	public static void SetAxis(string axis, string negativeOrOnlyAction, string positiveAction = null) {
		axes[axis] = positiveAction == null ? new[] { negativeOrOnlyAction } : new[] { negativeOrOnlyAction, positiveAction };
	}

	public static float GetAxis(string axis) {
		if (!axes.TryGetValue(axis, out string[] a)) return 0f;
		return GetKey(a[0]) ? 1f : 0f;
	}

	public static bool GetKey(string action) { return Any(action, Input.GetKey); }
	public static bool GetButtonDown(string action) { return Any(action, Input.GetKeyDown); }

	static bool Any(string action, System.Func<string, bool> test) {
		if (!actions.TryGetValue(action, out string[] keys)) return false;
		foreach (string k in keys)
			if (!string.IsNullOrEmpty(k) && test(k)) return true;
		return false;
	}
}

// Controller input names, each the value of its own name.
public static class Keys {
	public const string Xbox1LStickLeft = "Xbox1LStickLeft";
	public const string Xbox1LStickRight = "Xbox1LStickRight";
	public const string Xbox1TriggerRight = "Xbox1TriggerRight";
	public const string Xbox1Start = "Xbox1Start";
}
