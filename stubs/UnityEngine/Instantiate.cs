// Stand-in for the Unity engine: Instantiate's cloning (hierarchy, components, their field values; references inside the original point into the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal sealed class Cloner
	{
		readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		readonly Dictionary<object, object> seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

		internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			var cloner = new Cloner();
			if (src == null)
			{
				var copy = (Object)CreateInstance(original.GetType());
				cloner.CopyFields(original, copy, original.GetType());
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { EngineCore.Send(copy, "Awake"); EngineCore.Send(copy, "OnEnable"); }
				return copy;
			}
			GameObject root;
			EngineCore.building++;
			try
			{
				root = cloner.CloneTree(src);
				foreach (var kv in cloner.map)
					if (kv.Key is Component c && !(c is Transform)) cloner.CopyComponent(c, (Component)kv.Value);
				root.name = src.name + "(Clone)";
				Transform rt = root.transform, st = src.transform;
				if (parent != null)
				{
					rt.parentT = parent;
					parent.children.Add(rt);
				}
				if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation; }
				else if (parent == null && st.parentT != null) { rt.position = st.position; rt.rotation = st.rotation; var ps = parent != null ? parent.lossyScale : Vector3.one; var ws = st.lossyScale; rt.localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0); }
			}
			finally { EngineCore.building--; }
			if (parent == null || parent.gameObject.inScene) EngineCore.AdoptIntoScene(root);
			if (root.activeInHierarchy) EngineCore.Activate(root);
			return cloner.map[original];
		}

		GameObject CloneTree(GameObject src)
		{
			var go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			if (src.transform is RectTransform srt) CopyFields(srt, go.transform.ReplaceWith((RectTransform)CreateInstance(srt.GetType())), srt.GetType());
			Transform t = go.transform, s = src.transform;
			t.lp = s.lp; t.lr = s.lr; t.ls = s.ls;
			map[s] = t;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)CreateInstance(c.GetType());
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in s.children)
			{
				if (child.gameObject.destroyed) continue;
				var cc = CloneTree(child.gameObject);
				cc.transform.parentT = t;
				t.children.Add(cc.transform);
			}
			return go;
		}

		internal static object CreateInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		void CopyComponent(Component src, Component dst)
		{
			if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			CopyFields(src, dst, src.GetType());
		}

		// The engine's own bases hold engine state, not serialized fields.
		static bool IsStop(Type t) => EngineCore.IsEngineBase(t) || t == typeof(Transform);

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] CopyableFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && !IsStop(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && Copyable(f.FieldType)) list.Add(f);
			return fieldCache[type] = list.ToArray();
		}
		// What Unity serializes: primitives, strings, enums, structs, engine Objects, [Serializable] classes, arrays and List<T> of those.
		internal static bool Copyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object) || t.IsInterface) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			// Here any non-generic struct and any Nullable passes, with or without [Serializable].
			// Unity's serializer handles a custom struct only when it is marked [Serializable] and
			// never handles Nullable, so fields of such types are copied and written to JSON here
			// although Unity would not carry them over.
			if (t.IsValueType) return !t.IsGenericType || t.IsGenericType && Nullable.GetUnderlyingType(t) != null;
			// .NET's own [Serializable] classes (Dictionary, HashSet...) are not serialized by the engine: a clone keeps its own.
			if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
		}

		void CopyFields(object src, object dst, Type type)
		{
			foreach (var f in CopyableFields(type)) f.SetValue(dst, Copy(f.GetValue(src)));
		}

		object Copy(object v)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (t.IsValueType)
			{
				var fields = CopyableFields(t);
				if (Array.TrueForAll(fields, f => f.FieldType.IsPrimitive || f.FieldType.IsEnum)) return v;
				object box = RuntimeHelpers.GetUninitializedObject(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(box, f.GetValue(v));
				foreach (var f in fields) f.SetValue(box, Copy(f.GetValue(v)));
				return box;
			}
			if (seen.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				seen[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i)), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				seen[v] = nl;
				foreach (var e in (IList)v) nl.Add(Copy(e));
				return nl;
			}
			if (!Copyable(t)) return v;
			var c = CreateInstance(t);
			seen[v] = c;
			CopyFields(v, c, t);
			return c;
		}
	}
}
