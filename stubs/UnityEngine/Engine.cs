// Stand-in for the Unity engine: the player loop (object registry, messages, lifecycle, frames, coroutines, deferred Destroy, visibility).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal interface IEngineTick { void EngineTick(); }

	internal static class EngineCore
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
		internal static int building;   // > 0 while Instantiate / Resources build objects: no messages yet
		internal static bool inFrame;

		internal static void AdoptIntoScene(GameObject go)
		{
			if (go.inScene) return;
			go.inScene = true;
			objects.Add(go);
			foreach (var c in go.components) Register(c);
			foreach (var child in go.transform.children) AdoptIntoScene(child.gameObject);
		}
		internal static void Register(Component c) => components.Add(c);
		internal static IEnumerable<GameObject> LiveObjects() { foreach (var go in objects.ToArray()) if (!go.destroyed) yield return go; }
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (type.IsAssignableFrom(typeof(GameObject)))
				foreach (var go in objects.ToArray()) if (!go.destroyed && (includeInactive || go.activeInHierarchy)) yield return go;
			foreach (var c in components.ToArray())
				if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.inScene && (includeInactive || c.gameObject.activeInHierarchy)) yield return c;
		}

		// Messages: found by name on the class and its bases (private or not), cached per type.
		static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);
		internal static MethodInfo FindMessage(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			if (messageCache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && (paramCount < 0 || m.GetParameters().Length == paramCount)) { found = m; break; }
				if (found != null) break;
			}
			return messageCache[key] = found;
		}
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
		internal static bool Send(object target, string name)
		{
			var m = FindMessage(target.GetType(), name, 0);
			if (m == null) return false;
			var r = Invoke(target, m, null);
			// Any message whose method returns IEnumerator becomes a coroutine here, so an Update
			// written that way would start a new coroutine every frame; Unity refuses Update as a
			// coroutine with a script error.
			if (r is IEnumerator e && target is MonoBehaviour mb && !mb.destroyed) StartCoroutine(mb, e, null);
			return true;
		}
		// Animation events: a method with one parameter that accepts value, or (unless valueRequired) with none.
		internal static bool SendWithValue(MonoBehaviour mb, string name, object value, bool valueRequired = false)
		{
			var m1 = FindMessage(mb.GetType(), name, 1);
			if (m1 != null)
			{
				var pt = m1.GetParameters()[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) { Invoke(mb, m1, new[] { value }); return true; }
			}
			if (valueRequired) return false;
			var m0 = FindMessage(mb.GetType(), name, 0);
			if (m0 == null) return false;
			var r = Invoke(mb, m0, null);
			if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, null);
			return true;
		}

		// Activation down the hierarchy: Awake (once) and OnEnable, or OnDisable (which also stops coroutines).
		internal static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!c.destroyed) c.OnEngineActivate();
				if (!go.activeInHierarchy) return;
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf && !child.gameObject.destroyed && go.activeInHierarchy) Activate(child.gameObject);
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray()) if (!c.destroyed) c.OnEngineDeactivate();
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf && !child.gameObject.destroyed) Deactivate(child.gameObject);
		}

		// Destroy
		internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + Mathf.Max(0f, t)));
		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			switch (o)
			{
				case GameObject go:
					if (go.activeInHierarchy) Deactivate(go);
					DestroyTree(go);
					go.transform.parentT?.children.Remove(go.transform);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					c.OnEngineDestroy();
					c.destroyed = true;
					c.gameObject.components.Remove(c);
					break;
				default:
					if (o is ScriptableObject) { Send(o, "OnDisable"); Send(o, "OnDestroy"); }
					o.destroyed = true;
					break;
			}
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) if (!c.destroyed) { c.OnEngineDestroy(); c.destroyed = true; }
			foreach (var child in go.transform.children.ToArray()) if (!child.gameObject.destroyed) DestroyTree(child.gameObject);
			go.destroyed = true;
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.destroyed) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		// A coroutine that ends by itself resumes the coroutines waiting on it at once; stopped ones let them resume at the next step.
		static void Finish(Coroutine co, bool completed = true)
		{
			if (co.done) return;
			co.done = true;
			coroutines.Remove(co);
			if (co.waiters == null || !completed) return;
			foreach (var w in co.waiters.ToArray()) if (!w.done && w.waitFor == co) Step(w);
		}
		internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner == (object)owner && !co.done && match(co)) Finish(co, false);
		}
		internal static void StopCoroutines(MonoBehaviour owner, string methodName) => StopCoroutine(owner, co => methodName == null || co.methodName == methodName);

		static void Step(Coroutine co)
		{
			co.waitFor = null; co.waitOp = null; co.resumeTime = -1f; co.endOfFrame = false;
			while (!co.done)
			{
				if (co.stack.Count == 0) { Finish(co); return; }
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				co.resumeFrame = Time.frameCount + 1;
				switch (y)
				{
					case null: return;
					case WaitForSeconds w: co.resumeTime = Time.time + w.m_Seconds; return;
					case WaitForEndOfFrame _: co.endOfFrame = true; co.resumeFrame = inFrame ? Time.frameCount : Time.frameCount + 1; return;
					case Coroutine c:
						if (c.done) continue;
						co.waitFor = c; (c.waiters ??= new List<Coroutine>()).Add(co); return;
					case AsyncOperation op:
						if (op.isDone) continue;
						co.waitOp = op; return;
					case IEnumerator nested: co.stack.Push(nested); continue;
					default: return;
				}
			}
		}
		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.endOfFrame != endOfFrame || Time.frameCount < co.resumeFrame) continue;
				if (co.owner.destroyed) { Finish(co, false); continue; }
				if (co.waitFor != null && !co.waitFor.done) continue;
				if (co.waitOp != null && !co.waitOp.isDone) continue;
				if (co.resumeTime >= 0f && Time.time < co.resumeTime) continue;
				Step(co);
			}
		}

		// One frame of the player loop.
		internal static void Frame(float dt)
		{
			inFrame = true;
			try
			{
				Time.Advance(dt);
				SceneManagement.SceneManager.ProcessPending();
				Input.BeginFrame();
				EngineHost.RaiseFrameInput();
				var snapshot = components.ToArray();
				foreach (var c in snapshot)
					if (c is MonoBehaviour mb && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
				foreach (var c in snapshot)
					if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
				StepCoroutines(false);
				foreach (var c in components.ToArray())
					if (c is IEngineTick t && !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) t.EngineTick();
				foreach (var c in components.ToArray())
					if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
				UpdateVisibility();
				StepCoroutines(true);
				// Deferred destroys run only after the end-of-frame coroutines, so those
				// coroutines still see objects destroyed this frame as alive; Unity carries such
				// destroys out before rendering, ahead of WaitForEndOfFrame.
				foreach (var d in destroyQueue.ToArray())
					if (d.due <= Time.time) { destroyQueue.Remove(d); if (!d.obj.destroyed) DestroyNow(d.obj); }
				SceneManagement.SceneManager.ProcessPending();
				Input.EndFrame();
				Compact();
			}
			finally { inFrame = false; }
		}
		internal static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// OnBecameVisible / OnBecameInvisible: a renderer is visible while enabled, active, and inside the view of an enabled camera that draws its layer.
		static void UpdateVisibility()
		{
			var cams = Camera.allCameras;
			foreach (var c in components.ToArray())
			{
				if (!(c is Renderer r) || r.destroyed) continue;
				// A renderer counts as seen when its bounds meet the axis-aligned box around a
				// camera's whole view volume, so objects beside a perspective frustum can still
				// get OnBecameVisible here; Unity culls against the frustum itself.
				bool vis = r.enabled && r.gameObject.activeInHierarchy && cams.Any(cam => (cam.cullingMask & (1 << r.gameObject.layer)) != 0 && cam.ViewBounds().Intersects(r.bounds));
				if (vis == r.visible) continue;
				r.visible = vis;
				foreach (var mb in r.gameObject.components.OfType<MonoBehaviour>().ToArray())
					if (!mb.destroyed) Send(mb, vis ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		internal static void ResetAll()
		{
			// Objects made by OnDisable/OnDestroy during the teardown (a lazy singleton) are destroyed too.
			for (int pass = 0; pass < 10 && objects.Exists(go => !go.destroyed && go.transform.parentT == null); pass++)
				foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
			objects.Clear(); components.Clear(); coroutines.Clear(); destroyQueue.Clear();
		}

		internal static void Quit()
		{
			foreach (var c in components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnApplicationQuit");
			// Then, as the engine shuts down, every object is destroyed (OnDisable, OnDestroy).
			foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
			PlayerPrefs.Save();
		}

		// Helpers
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out var t)) return t;
			t = typeof(EngineCore).Assembly.GetTypes().FirstOrDefault(x => x.FullName == name || x.Name == name)
				?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } }).FirstOrDefault(x => x.FullName == name);
			return typeCache[name] = t;
		}
		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			var e = size * 0.5f;
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}
	}
}
