// Stand-in for the Unity engine: Object, the base of everything the engine owns (null-when-destroyed, Instantiate, Destroy, Find).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal readonly int instanceId = --nextId;
		internal bool destroyed;
		string _name = "";

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => _name;
		internal virtual void SetName(string value) => _name = value ?? "";
		public int GetInstanceID() => instanceId;
		public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

		internal static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => instanceId;

		// Instantiate
		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null, default);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		// Destroy: deferred to the end of the frame (or after t seconds); DestroyImmediate now.
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineCore.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.dontDestroyOnLoad = true;
		}

		// Find: live objects on active GameObjects (assets and prefab templates are not in the scene).
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
		public static Object FindObjectOfType(Type type, bool includeInactive) => EngineCore.FindObjects(type, includeInactive).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => EngineCore.FindObjects(typeof(T), false).Cast<T>().ToArray();
	}

	// Inspector and component attributes: markers only, except RequireComponent and DisallowMultipleComponent (used by AddComponent).
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
	/// <summary>
	/// Unity's SpaceAttribute also has a constructor that takes a height and keeps it in a field,
	/// but this stub has only the parameterless form, so [Space(10)] does not compile here.
	/// </summary>
	public sealed class SpaceAttribute : PropertyAttribute { }
	/// <summary>
	/// Header, Tooltip and Range drop their constructor arguments in this stub, while Unity's
	/// versions keep them in public readonly fields (header, tooltip, min and max).
	/// </summary>
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public readonly Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
}
