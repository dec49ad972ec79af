// Stand-in for the engine's PlayerPrefs: typed keys kept in the JSON file named by PLAYER_PREFS (default playerprefs.json).
// In the file ints are JSON integers, floats always carry a '.' or exponent (1.0), strings are JSON strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> keys;
		static string path;

		static Dictionary<string, object> Keys {
			get {
				if (keys != null) return keys;
				keys = new Dictionary<string, object>();
				path = Environment.GetEnvironmentVariable("PLAYER_PREFS");
				if (string.IsNullOrEmpty(path)) path = "playerprefs.json";
				try {
					if (File.Exists(path) && JsonNode.Parse(File.ReadAllText(path)) is JsonObject o) {
						foreach (var kv in o) {
							if (kv.Value is not JsonValue v) continue;
							var e = v.GetValue<JsonElement>();
							if (e.ValueKind == JsonValueKind.String) keys[kv.Key] = e.GetString();
							else if (e.ValueKind != JsonValueKind.Number) continue;
							else if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt32(out int i)) keys[kv.Key] = i;
							else keys[kv.Key] = e.GetSingle();
						}
					}
				} catch (Exception ex) {
					Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + ex.Message);
				}
				return keys;
			}
		}

		// Drops the in-memory keys; the next use re-reads the file PLAYER_PREFS names now (for tests).
		internal static void Reload() { keys = null; path = null; }

		public static bool HasKey(string key) { return Keys.ContainsKey(key); }
		// A key of another type reads as the default, as in the engine.
		public static int GetInt(string key) { return Keys.TryGetValue(key, out var v) && v is int i ? i : 0; }
		public static float GetFloat(string key) { return Keys.TryGetValue(key, out var v) && v is float f ? f : 0f; }
		public static string GetString(string key) { return Keys.TryGetValue(key, out var v) && v is string s ? s : ""; }
		public static void SetInt(string key, int value) { Keys[key] = value; }
		public static void SetFloat(string key, float value) { Keys[key] = value; }
		public static void SetString(string key, string value) { Keys[key] = value ?? ""; }

		public static void Save() {
			var o = new JsonObject();
			foreach (var kv in Keys) {
				if (kv.Value is float f) {
					string s = f.ToString("R", CultureInfo.InvariantCulture);
					if (!float.IsFinite(f)) s = "0.0";
					else if (s.IndexOfAny(new[] { '.', 'E' }) < 0) s += ".0";
					o[kv.Key] = JsonNode.Parse(s);
				} else o[kv.Key] = kv.Value is int i ? JsonValue.Create(i) : JsonValue.Create((string)kv.Value);
			}
			File.WriteAllText(path, o.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
