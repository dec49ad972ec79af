// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are logged and kept in `Events`, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics {
	public static class Analytics {
		public static readonly List<(string name, Dictionary<string, object> data)> Events = new List<(string, Dictionary<string, object>)>();

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			Events.Add((customEventName, data));
			Debug.Log("Analytics event " + customEventName + ": " + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)));
		}
	}
}
