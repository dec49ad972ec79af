// Stand-in for the engine's UI system (UnityEngine.UI, .Events, .EventSystems): state and events only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	/// <summary>
	/// Holds UI listeners, widget values and enabled event systems as plain state, so code can
	/// raise events and read values without any drawing or input routing.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners live in a list; Invoke calls a snapshot, so listeners may add listeners during a call.
	[Serializable]
	public abstract class UnityEventBase {
		internal List<Delegate> calls = new List<Delegate>();
		protected void Add(Delegate d) { calls.Add(d); }
		// For Instantiate: a copy gets its own list holding the same listeners.
		internal UnityEventBase Clone() {
			var e = (UnityEventBase)MemberwiseClone();
			e.calls = new List<Delegate>(calls);
			return e;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour {
		// Enabled systems in enabling order; current is the first live one.
		static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current {
			get {
				systems.RemoveAll(s => s == null);
				return systems.Count > 0 ? systems[0] : null;
			}
		}
		/// <summary>
		/// This stub ignores the call, so nothing ever becomes selected; in Unity it records the
		/// object as selected and sends deselect and select events.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { }

		protected virtual void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
		protected virtual void OnDisable() { systems.Remove(this); }
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour {
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		string value = "";
		public virtual string text { get { return value; } set { this.value = value ?? ""; } }
	}

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
	}

	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable {
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; } = new SliderEvent();
		float max = 1f, current;

		public float maxValue { get { return max; } set { if (max != value) { max = value; Set(current); } } }
		public virtual float value { get { return current; } set { Set(value); } }

		// Clamped to 0..max; a change raises onValueChanged.
		void Set(float input) {
			float v = Mathf.Clamp(input, 0f, max);
			if (v == current) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Toggle : Selectable {
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get { return on; } set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
	}
}
