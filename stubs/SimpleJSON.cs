// Stand-in for the third-party SimpleJSON library (JSON.Parse, JSONNode, JSONArray), written from its callers and handed on to
// System.Text.Json. A missing key gives an empty node (never null) that reads as "", 0 and false.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
	public static class JSON {
		// Malformed text gives an empty node instead of throwing.
		public static JSONNode Parse(string aJSON) {
			try {
				return JSONNode.Wrap(JsonNode.Parse(aJSON ?? "", null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }), true);
			} catch (JsonException) {
				return JSONNode.Wrap(null, false);
			}
		}
	}

	public class JSONNode {
		static readonly JsonSerializerOptions write = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		internal readonly JsonNode node; // null for a JSON null or a missing node
		readonly bool exists;

		internal JSONNode(JsonNode node, bool exists) { this.node = node; this.exists = exists; }
		internal static JSONNode Wrap(JsonNode n, bool exists) { return n is JsonArray ? new JSONArray(n, true) : new JSONNode(n, exists); }

		JsonValueKind Kind => node == null ? JsonValueKind.Null : node.GetValueKind();

		public JSONNode this[string aKey] {
			get { return node is JsonObject o && o.TryGetPropertyValue(aKey, out JsonNode v) ? Wrap(v, true) : Wrap(null, false); }
		}
		public JSONNode this[int aIndex] {
			get {
				if (aIndex < 0 || aIndex >= Count) return Wrap(null, false);
				return Wrap(node is JsonArray a ? a[aIndex] : ((JsonObject)node).GetAt(aIndex).Value, true);
			}
		}
		public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;

		// The text of a string, number or bool; "" for an object, array, null or missing node.
		public string Value {
			get {
				switch (Kind) {
					case JsonValueKind.String: return node.GetValue<string>();
					case JsonValueKind.Number: case JsonValueKind.True: case JsonValueKind.False: return node.ToJsonString();
					default: return "";
				}
			}
		}
		public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
		public int AsInt => (int)AsDouble;
		// A JSON bool as is; a string is true unless empty or "false"; a number unless 0; anything else false.
		public bool AsBool {
			get {
				switch (Kind) {
					case JsonValueKind.True: return true;
					case JsonValueKind.String: return Value != "" && !Value.Equals("false", System.StringComparison.OrdinalIgnoreCase);
					case JsonValueKind.Number: return AsDouble != 0;
					default: return false;
				}
			}
		}
		public JSONArray AsArray => this as JSONArray ?? new JSONArray(new JsonArray(), false);

		public static implicit operator string(JSONNode d) { return d == null ? "" : d.Value; }

		// As in SimpleJSON, a missing node or a JSON null equals null; a string compares by value.
		public static bool operator ==(JSONNode a, object b) {
			bool an = a is null || a.node == null, bn = b is null || b is JSONNode n && n.node == null;
			if (an || bn) return an && bn;
			return b is string s ? a.Value == s : ReferenceEquals(a, b) || b is JSONNode m && a.node == m.node;
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return node == null ? 0 : node.GetHashCode(); }

		// JSON text of the node ("" for a missing one).
		public override string ToString() { return !exists ? "" : node == null ? "null" : node.ToJsonString(write); }
	}

	public class JSONArray : JSONNode {
		internal JSONArray(JsonNode node, bool exists) : base(node, exists) { }
	}
}
