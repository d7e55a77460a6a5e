// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, ScriptableObject and the built-in components (renderers, colliders, text).
using System;
using System.Collections;
using System.Collections.Generic;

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

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
		public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
		public Component GetComponentInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentInChildren(t, includeInactive);
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentsInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
		public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(results);
		public Component GetComponentInParent(Type t) => gameObject.GetComponentInParent(t);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(methodName, value, options);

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
		public bool useGUILayout { get; set; } = true;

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
			EngineCore.CancelInvokes(this, null);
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
		public void StopCoroutine(IEnumerator routine) { if (routine != null) EngineCore.StopCoroutine(this, c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) EngineCore.StopCoroutine(this, c => c == routine); }
		public void StopCoroutine(string methodName) => EngineCore.StopCoroutines(this, methodName);
		public void StopAllCoroutines() => EngineCore.StopCoroutines(this, null);

		// Invoke: calls the named method after time seconds (scaled), optionally repeating.
		public void Invoke(string methodName, float time) => EngineCore.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineCore.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineCore.CancelInvokes(this, null);
		public void CancelInvoke(string methodName) => EngineCore.CancelInvokes(this, methodName);
		public bool IsInvoking() => EngineCore.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => EngineCore.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			EngineCore.Send(so, "Awake");
			EngineCore.Send(so, "OnEnable");
			return so;
		}
		public static ScriptableObject CreateInstance(string className) => CreateInstance(EngineCore.FindType(className));
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	// Renderers: nothing is drawn; they keep the state the code reads (enabled, bounds, sorting, material colour, visibility).
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[NonSerialized] internal bool visible;
		[SerializeField] Material m_Material;
		[NonSerialized] bool instanced;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isVisible => visible;
		public Bounds localBounds { get; set; }
		public virtual Bounds bounds => EngineCore.WorldBounds(transform, localBounds.center, localBounds.size);
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material sharedMaterial { get => m_Material; set { m_Material = value; instanced = false; } }
		public Material material
		{
			get { if (!instanced) { m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null); instanced = true; } return m_Material; }
			set { m_Material = value; instanced = true; }
		}
		public Material[] sharedMaterials { get => m_Material != null ? new[] { m_Material } : new Material[0]; set => sharedMaterial = value.Length > 0 ? value[0] : null; }
		public Material[] materials { get => new[] { material }; set => material = value.Length > 0 ? value[0] : null; }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; color = Color.white; name = shader != null ? shader.name : "Default-Material"; }
		public Material(Material source) { name = source.name; shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;
		public bool HasProperty(string name) => props.ContainsKey(name);
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
		public void SetFloat(string name, float value) => props[name] = value;
		public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
		public void SetInt(string name, int value) => props[name] = (float)value;
		public int GetInt(string name) => (int)GetFloat(name);
	}
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
	public class Texture : Object { public int width { get; set; } public int height { get; set; } }
	public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
	public class Sprite : Object
	{
		public Rect rect { get; set; }
		public Texture2D texture { get; set; }
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f));
	}
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; internal set; } = "";
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
		public override string ToString() => text;
	}
	public class Font : Object { }

	// Colliders: enabled, shape and world bounds (there is no physics simulation).
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => EngineCore.WorldBounds(transform, center, size);
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds => EngineCore.WorldBounds(transform, center, Vector3.one * radius * 2f);
	}
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
		public bool OverlapPoint(Vector2 point) { var b = bounds; return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public override Bounds bounds => EngineCore.WorldBounds(transform, offset, new Vector3(size.x, size.y, 0f));
	}

	// Text components: the text and colour the code sets.
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public bool richText { get; set; } = true;
	}
	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public Vector2 pixelOffset { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public bool richText { get; set; } = true;
	}
}
