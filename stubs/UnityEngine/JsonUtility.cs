// Stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields of serializable types, like Unity's serializer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// ToJson writes the public and [SerializeField] fields recursively through WriteObject and
	/// WriteValue with System.Text.Json, writing engine objects as {"instanceID": n} and a null
	/// nested class as a default instance, to a depth of 10. FromJson creates a new T and Fill sets
	/// only the fields present in the JSON, reusing an existing nested instance and resolving
	/// instance IDs against the live objects.
	/// </summary>
	public static class JsonUtility
	{
		// Public and [SerializeField] fields.
		static IEnumerable<FieldInfo> Fields(Type type) => Cloner.CopyableFields(type).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false));

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, obj.GetType(), 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Fields(type)) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1); }
			w.WriteEndObject();
		}
		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(System.Convert.ToInt64(v)); return; }
			if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
			if (t.IsPrimitive || t == typeof(decimal)) { w.WriteRawValue(System.Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0); w.WriteEndObject(); return; }
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IList)v) WriteValue(w, e, et, depth + 1);
				w.WriteEndArray();
				return;
			}
			// Like Unity, a null serializable class is written as a default instance (to a limited depth).
			if (v == null) { if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); return; } v = Activator.CreateInstance(t, true); }
			WriteObject(w, v, t, depth);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default;
			if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			return (T)Fill(Activator.CreateInstance(typeof(T), true), doc.RootElement);
		}
		static object Fill(object obj, JsonElement el)
		{
			if (el.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: expected an object.");
			foreach (var f in Fields(obj.GetType()))
				if (el.TryGetProperty(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
			return obj;
		}
		static object Read(JsonElement e, Type t, object current)
		{
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(char)) return (char)e.GetInt32();
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble(), t, CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(t))
			{
				int id = e.ValueKind == JsonValueKind.Object && e.TryGetProperty("instanceID", out var i) ? i.GetInt32() : 0;
				return id == 0 ? null : EngineCore.FindObjects(typeof(Object), true).FirstOrDefault(o => o.GetInstanceID() == id);
			}
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et, null)).ToList() : new List<object>();
				if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int k = 0; k < items.Count; k++) a.SetValue(items[k], k); return a; }
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in items) l.Add(x);
				return l;
			}
			if (e.ValueKind != JsonValueKind.Object) return current;
			return Fill(current ?? (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t)), e);
		}
	}
}
