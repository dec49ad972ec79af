// Stand-in for the engine's JsonUtility: public and [SerializeField] fields only (never properties), handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {
	public static class JsonUtility {
		static readonly JsonSerializerOptions plain = Make();

		static JsonSerializerOptions Make() {
			var o = new JsonSerializerOptions {
				IncludeFields = true,
				AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip,
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
				TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } }
			};
			o.Converters.Add(new FloatConverter());
			return o;
		}

		// The engine writes a float with its shortest round-trip digits and a whole one as 1.0.
		class FloatConverter : JsonConverter<float> {
			public override float Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) {
				return r.TokenType == JsonTokenType.String ? float.Parse(r.GetString(), CultureInfo.InvariantCulture) : r.GetSingle();
			}
			public override void Write(Utf8JsonWriter w, float v, JsonSerializerOptions o) {
				string s = v.ToString("R", CultureInfo.InvariantCulture);
				if (!float.IsFinite(v)) w.WriteStringValue(s);
				else w.WriteRawValue(s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s);
			}
		}

		// Field types the engine serializes: primitives, enums, strings, [Serializable] classes/structs,
		// the engine's own structs (Vector3, ...), and one-level arrays / List<T> of those.
		static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
				: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (e != null) return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
			return !t.IsGenericType && !t.IsAbstract && t.Assembly != typeof(object).Assembly
				&& (t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace == "UnityEngine");
		}

		static void Fields(JsonTypeInfo ti) {
			// Only object-shaped types get the field rules here. An array or list passed directly
			// to ToJson or FromJson goes to System.Text.Json as a plain JSON array, whereas
			// Unity's JsonUtility does not handle an array at the top level.
			if (ti.Kind != JsonTypeInfoKind.Object) return;
			Type t = ti.Type;
			ti.Properties.Clear();
			var chain = new Stack<Type>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType) && (b == t || b.Namespace != "UnityEngine"); b = b.BaseType) chain.Push(b);
			foreach (Type b in chain) {
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType)) continue;
					var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
					Type ft = f.FieldType;
					// The engine has no nulls: a null string, list or object field is written empty.
					p.Get = ft.IsValueType ? f.GetValue : o => f.GetValue(o) ?? Blank(ft);
					p.Set = f.SetValue;
					ti.Properties.Add(p);
				}
			}
			if (!t.IsValueType && !t.IsAbstract && ti.CreateObject == null) {
				ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
				ti.CreateObject = c != null ? () => c.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		static object Blank(Type t) {
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		public static string ToJson(object obj) {
			return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), plain);
		}

		public static T FromJson<T>(string json) {
			object o = FromJson(json, typeof(T));
			return o == null ? default : (T)o;
		}

		// Empty text (or a JSON null) gives null, as in the engine; malformed text throws ArgumentException.
		public static object FromJson(string json, Type type) {
			if (type == null) throw new ArgumentNullException(nameof(type));
			if (string.IsNullOrWhiteSpace(json) || json.Trim() == "null") return null;
			try {
				return JsonSerializer.Deserialize(json, type, plain);
			} catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}
	}
}
