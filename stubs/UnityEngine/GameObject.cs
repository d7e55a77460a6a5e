// Stand-in for the Unity engine: GameObject (components, activation down the hierarchy, layers, tags, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, inScene, dontDestroyOnLoad;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			base.SetName(name);
			var t = new Transform { gameObject = this };
			transform = t;
			components.Add(t);
			if (inScene) EngineCore.AdoptIntoScene(this);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept as the layer in this stub, while Unity only accepts 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, with null or empty turned into Untagged, and
		/// CompareTag just compares strings; Unity rejects a tag that is not defined in its tag
		/// list.
		/// </summary>
		public string tag { get => _tag; set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		public bool CompareTag(string tag) => _tag == tag;
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => inScene && !destroyed && activeInTree;
		internal bool activeInTree => activeSelfFlag && (transform.parentT == null || transform.parentT.gameObject.activeInTree);

		public void SetActive(bool value)
		{
			// On a destroyed object this returns quietly, unlike Unity, which throws
			// MissingReferenceException, as AddComponent does in this stub.
			if (destroyed || activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (was != now) { if (now) EngineCore.Activate(this); else EngineCore.Deactivate(this); }
		}

		// Components
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == typeof(Transform)) { Debug.LogError("Can't add component 'Transform' to " + name + " because it already has one."); return null; }
			if (type.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + type.Name); return null; }
			if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(RectTransform)))
			{
				if (transform is RectTransform) return null;
				return transform.ReplaceWith((RectTransform)Activator.CreateInstance(type, true));
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
			{ Debug.LogWarning($"Can't add component '{type.Name}' to {name} because such a component is already added to the game object!"); return null; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (inScene) EngineCore.Register(c);
			if (activeInHierarchy && EngineCore.building == 0) c.OnEngineActivate();
			return c;
		}

		public Component GetComponent(Type type) { foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (!includeInactive && !activeInTree) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var child in transform.children.ToArray())
			{
				var r = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		internal void CollectInChildren(Type type, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !activeInTree) return;
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) into.Add(c);
			foreach (var child in transform.children.ToArray()) child.gameObject.CollectInChildren(type, includeInactive, into);
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<Component>(); CollectInChildren(typeof(T), includeInactive, l); return l.Cast<T>().ToArray(); }

		public Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (var t = transform; t != null; t = t.parentT)
			{
				if (!includeInactive && !t.gameObject.activeInTree) continue;
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);

		// Find among active scene objects: by name, or by path from a root ("/Root/Child").
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in EngineCore.LiveObjects())
					if (go.transform.parentT == null && go.activeInHierarchy && go.name == parts[0])
					{
						if (parts.Length == 1) return go;
						var t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (var go in EngineCore.LiveObjects()) if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
	}

	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }
}
