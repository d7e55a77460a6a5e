// Stand-in for the Unity engine: Resources, reading Resources/<path>.json (a data asset's fields, or a prefab tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Load normalizes the path (backslashes become slashes, outer slashes are trimmed) and returns
	/// the cached object unless it is missing or destroyed. Otherwise it searches each
	/// EngineHost.ResourcePaths root in order for &lt;path&gt;.json and takes the first match.
	/// AssetReader builds a prefab when the root has "components" or "children", has type
	/// "GameObject", or has no type while a GameObject or Component is requested. A prefab is built
	/// in two passes, first the object tree and then the fields, so that "ref" paths can reach any
	/// object in it. Any other root becomes a data asset of its "type", or of the requested type. A
	/// result of another type gives the prefab's component of the requested type, or null. Errors
	/// the reader detects are raised as InvalidDataException naming the file.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static void Reset() => cache.Clear();
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			path = path.Replace('\\', '/').Trim('/');
			if (!cache.TryGetValue(path, out var obj) || Object.IsNull(obj))
			{
				obj = LoadFile(path, systemTypeInstance);
				if (obj == null) return null;
				cache[path] = obj;
			}
			if (systemTypeInstance.IsInstanceOfType(obj)) return obj;
			if (obj is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}

		// Finds <root>/<path> (file or folder), matching names case-insensitively as Unity does.
		static string Resolve(string root, string path)
		{
			var exact = Path.Combine(root, path);
			if (File.Exists(exact) || Directory.Exists(exact)) return exact;
			if (!Directory.Exists(root)) return null;
			string cur = root;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				var next = Directory.EnumerateFileSystemEntries(cur).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		static Object LoadFile(string path, Type type)
		{
			foreach (var root in EngineHost.ResourcePaths)
				if (Resolve(root, path + ".json") is string file && File.Exists(file)) return new AssetReader(path).Read(File.ReadAllText(file), type);
			return null;
		}
	}

	// Reads the JSON formats of Resources/: {"type", "name", "fields"} assets and {"name", "components", "children"...} prefabs.
	internal sealed class AssetReader
	{
		readonly string path;
		GameObject prefabRoot;
		internal AssetReader(string path) { this.path = path; }
		Exception Error(string what) => new InvalidDataException($"Resources/{path}.json: {what}");

		internal Object Read(string json, Type requested)
		{
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			var el = doc.RootElement;
			string typeName = el.TryGetProperty("type", out var tp) ? tp.GetString() : null;
			bool prefab = typeName == "GameObject" || el.TryGetProperty("components", out _) || el.TryGetProperty("children", out _) || (typeName == null && (requested == typeof(GameObject) || typeof(Component).IsAssignableFrom(requested)));
			if (prefab)
			{
				EngineCore.building++;
				try
				{
					prefabRoot = BuildNode(el, null, Path.GetFileName(path));
					FillPrefabFields(el, prefabRoot);
				}
				finally { EngineCore.building--; }
				return prefabRoot;
			}
			var t = typeName != null ? EngineCore.FindType(typeName) : requested;
			if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) throw Error(typeName != null ? $"unknown type '{typeName}'" : "no \"type\" given");
			return ReadAsset(el, t, Path.GetFileName(path));
		}

		Object ReadAsset(JsonElement el, Type t, string defaultName)
		{
			if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) throw Error($"inline '{t.Name}' must be a prefab reference");
			var obj = (Object)Cloner.CreateInstance(t);
			obj.name = el.TryGetProperty("name", out var n) ? n.GetString() : defaultName;
			if (el.TryGetProperty("fields", out var fields)) SetMembers(obj, fields);
			if (obj is ScriptableObject) { EngineCore.Send(obj, "Awake"); EngineCore.Send(obj, "OnEnable"); }
			return obj;
		}

		GameObject BuildNode(JsonElement el, Transform parent, string defaultName)
		{
			var go = new GameObject(el.TryGetProperty("name", out var n) ? n.GetString() : defaultName, false);
			if (el.TryGetProperty("active", out var a)) go.activeSelfFlag = a.GetBoolean();
			if (el.TryGetProperty("layer", out var l))
			{
				int layer = l.ValueKind == JsonValueKind.Number ? l.GetInt32() : LayerMask.NameToLayer(l.GetString());
				if (layer < 0) throw Error($"unknown layer {l}");
				go.layer = layer;
			}
			var t = go.transform;
			if (el.TryGetProperty("position", out var p)) t.lp = (Vector3)Convert(p, typeof(Vector3), "position");
			if (el.TryGetProperty("localScale", out var s)) t.ls = (Vector3)Convert(s, typeof(Vector3), "localScale");
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			if (el.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					string tn = ce.GetProperty("type").GetString();
					var ct = EngineCore.FindType(tn);
					if (ct == null || !typeof(Component).IsAssignableFrom(ct)) throw Error($"unknown component type '{tn}' on '{go.name}'");
					if (ct == typeof(Transform)) continue;
					var c = ct == typeof(RectTransform) && go.transform is RectTransform ? go.transform : go.GetComponent(ct) is Component existing && (ct == typeof(RectTransform) || ct.IsDefined(typeof(DisallowMultipleComponent), true)) ? existing : go.AddComponent(ct);
					if (ce.TryGetProperty("enabled", out var en))
					{
						if (c is Behaviour b) b.m_Enabled = en.GetBoolean();
						else SetMember(c, "enabled", en);
					}
				}
			if (el.TryGetProperty("children", out var children))
				foreach (var ch in children.EnumerateArray()) BuildNode(ch, t, "GameObject");
			return go;
		}
		// Fields are set once the whole tree exists, so that references inside the prefab resolve.
		void FillPrefabFields(JsonElement el, GameObject go)
		{
			if (el.TryGetProperty("components", out var comps))
			{
				var counts = new Dictionary<Type, int>();
				foreach (var ce in comps.EnumerateArray())
				{
					var ct = EngineCore.FindType(ce.GetProperty("type").GetString());
					counts.TryGetValue(ct, out int k); counts[ct] = k + 1;
					if (!ce.TryGetProperty("fields", out var fields)) continue;
					var c = ct == typeof(Transform) ? go.transform : go.GetComponents(ct).ElementAtOrDefault(k);
					if (c != null) SetMembers(c, fields);
				}
			}
			if (el.TryGetProperty("children", out var children))
			{
				int i = 0;
				foreach (var ch in children.EnumerateArray()) FillPrefabFields(ch, go.transform.children[i++].gameObject);
			}
		}

		void SetMembers(object target, JsonElement fields)
		{
			foreach (var p in fields.EnumerateObject()) SetMember(target, p.Name, p.Value);
		}
		void SetMember(object target, string name, JsonElement value)
		{
			if (!EngineHost.SetMember(target, name, t => Convert(value, t, name))) throw Error($"'{target.GetType().Name}' has no field '{name}'");
		}

		float[] Floats(JsonElement e, string name)
		{
			if (e.ValueKind == JsonValueKind.Array) return e.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
			throw Error($"'{name}': expected an array of numbers, got {e}");
		}

		object Convert(JsonElement e, Type type, string name)
		{
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			var under = Nullable.GetUnderlyingType(type);
			if (under != null) type = under;
			try
			{
				if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
				if (type == typeof(bool)) return e.GetBoolean();
				if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
				if (type.IsPrimitive || type == typeof(decimal))
					return System.Convert.ChangeType(e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (!(ex is InvalidDataException)) { throw Error($"'{name}': cannot read {e} as {type.Name} ({ex.Message})"); }
			if (type == typeof(Vector2)) { var f = Floats(e, name); return new Vector2(f[0], f[1]); }
			if (type == typeof(Vector3)) { var f = Floats(e, name); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
			if (type == typeof(Color) || type == typeof(Color32))
			{
				var f = Floats(e, name);
				var c = new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
				return type == typeof(Color32) ? (object)(Color32)c : c;
			}
			if (type.IsArray)
			{
				var items = e.EnumerateArray().ToList();
				var a = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], type.GetElementType(), $"{name}[{i}]"), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(type);
				int i = 0;
				foreach (var item in e.EnumerateArray()) l.Add(Convert(item, type.GetGenericArguments()[0], $"{name}[{i++}]"));
				return l;
			}
			if (typeof(Object).IsAssignableFrom(type)) return ReadObjectRef(e, type, name);
			if (e.ValueKind != JsonValueKind.Object) throw Error($"'{name}': expected an object for {type.Name}, got {e}");
			object obj = Cloner.CreateInstance(type);
			SetMembers(obj, e);
			return obj;
		}

		Object ReadObjectRef(JsonElement e, Type type, string name)
		{
			Object result;
			if (e.ValueKind == JsonValueKind.String) result = LoadAsset(e.GetString(), type, name);
			else if (e.TryGetProperty("ref", out var r))
			{
				if (prefabRoot == null) throw Error($"'{name}': \"ref\" is only valid inside a prefab");
				var t = prefabRoot.transform.Find(r.GetString());
				if (t == null) throw Error($"'{name}': no object at path '{r.GetString()}' in the prefab");
				if (e.TryGetProperty("component", out var cn))
				{
					var ct = EngineCore.FindType(cn.GetString());
					result = ct == null ? null : t.gameObject.GetComponent(ct);
				}
				else result = type.IsAssignableFrom(typeof(GameObject)) ? t.gameObject : typeof(Component).IsAssignableFrom(type) ? t.gameObject.GetComponent(type) : null;
				if (result == null) throw Error($"'{name}': '{r.GetString()}' has no {(e.TryGetProperty("component", out var c2) ? c2.GetString() : type.Name)}");
			}
			else if (e.TryGetProperty("asset", out var a)) result = LoadAsset(a.GetString(), type, name);
			else if (e.TryGetProperty("type", out var tn))
			{
				var t = EngineCore.FindType(tn.GetString());
				if (t == null) throw Error($"'{name}': unknown type '{tn.GetString()}'");
				result = ReadAsset(e, t, "");
			}
			else throw Error($"'{name}': an object reference needs \"ref\", \"asset\" or \"type\"");
			if (result != null && !type.IsInstanceOfType(result)) throw Error($"'{name}': {result.GetType().Name} is not a {type.Name}");
			return result;
		}
		Object LoadAsset(string assetPath, Type type, string name)
		{
			if (assetPath.StartsWith("Resources/", StringComparison.OrdinalIgnoreCase)) assetPath = assetPath.Substring("Resources/".Length);
			var o = Resources.Load(assetPath, type);
			if (o == null) throw Error($"'{name}': no {type.Name} at Resources/{assetPath}");
			return o;
		}
	}
}
