// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, ScriptableObject and the built-in components (renderers, colliders, text).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		internal override string GetName() => gameObject != null ? gameObject.name : base.GetName();
		internal override void SetName(string value) { if (gameObject != null) gameObject.name = value; else base.SetName(value); }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

		// Engine hooks: the GameObject became active / inactive in the hierarchy, or this component is destroyed.
		internal virtual void OnEngineActivate() { }
		internal virtual void OnEngineDeactivate() { }
		internal virtual void OnEngineDestroy() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (gameObject != null && gameObject.activeInHierarchy && EngineCore.building == 0) OnEnabledChanged(value); }
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy && !destroyed;
		internal virtual void OnEnabledChanged(bool value) { }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, onEnabled, started;

		internal override void OnEngineActivate()
		{
			if (!awoken)
			{
				awoken = true;
				EngineCore.Send(this, "Awake");
				if (destroyed || !gameObject.activeInHierarchy) return;
			}
			if (m_Enabled && !onEnabled) { onEnabled = true; EngineCore.Send(this, "OnEnable"); }
		}
		internal override void OnEngineDeactivate()
		{
			if (onEnabled) { onEnabled = false; EngineCore.Send(this, "OnDisable"); }
			EngineCore.StopCoroutines(this, null);
		}
		internal override void OnEnabledChanged(bool value)
		{
			if (value && awoken && !onEnabled) { onEnabled = true; EngineCore.Send(this, "OnEnable"); }
			else if (!value && onEnabled) { onEnabled = false; EngineCore.Send(this, "OnDisable"); }
		}
		internal override void OnEngineDestroy()
		{
			if (onEnabled) { onEnabled = false; EngineCore.Send(this, "OnDisable"); }
			EngineCore.StopCoroutines(this, null);
			if (awoken) EngineCore.Send(this, "OnDestroy");
		}

		// Coroutines: the first step runs now; later steps once a frame after Update.
		public Coroutine StartCoroutine(IEnumerator routine) => EngineCore.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineCore.FindMessage(GetType(), methodName, value == null ? 0 : 1) ?? EngineCore.FindMessage(GetType(), methodName, -1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return EngineCore.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) EngineCore.StopCoroutine(this, c => c == routine); }
		public void StopCoroutine(string methodName) => EngineCore.StopCoroutines(this, methodName);
		public void StopAllCoroutines() => EngineCore.StopCoroutines(this, null);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			EngineCore.Send(so, "Awake");
			EngineCore.Send(so, "OnEnable");
			return so;
		}
	}

	// Renderers: nothing is drawn; they keep the state the code reads (enabled, bounds, visibility).
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[NonSerialized] internal bool visible;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public Bounds localBounds { get; set; }
		/// <summary>
		/// Bounds come only from localBounds, which starts as a zero-size box at the local origin,
		/// so until it is set a renderer's bounds is a point at its object's position; in Unity a
		/// mesh renderer's bounds follow its mesh.
		/// </summary>
		public virtual Bounds bounds => EngineCore.WorldBounds(transform, localBounds.center, localBounds.size);
	}
	public class MeshRenderer : Renderer { }

	// Colliders: enabled, shape and world bounds (there is no physics simulation).
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => EngineCore.WorldBounds(transform, center, size);
	}
	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public bool OverlapPoint(Vector2 point)
		{
			// The test box is the axis-aligned hull of the transformed corners with z ignored, so
			// on a rotated object points near the corners but outside the real box still count as
			// inside; Unity's OverlapPoint tests the rotated box itself.
			var b = EngineCore.WorldBounds(transform, Vector3.zero, new Vector3(size.x, size.y, 0f));
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}
}
