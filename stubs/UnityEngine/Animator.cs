// Stand-in for the Unity engine: Animator with placeholder states (a name, a length, loop, the animation events the code listens for), AnimationEvent, AnimatorStateInfo.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

	[Serializable]
	public class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public float time { get; set; }
		public AnimatorStateInfo animatorStateInfo { get; internal set; }
		public bool isFiredByAnimator => true;
	}

	// A placeholder state: what the art would hold that the code depends on. Transitions are optional: one with a trigger
	// fires when that trigger is set; one without a trigger fires when a non-looping state reaches its end.
	[Serializable]
	public class AnimatorState
	{
		public string name = "";
		public float length;
		public bool loop;
		public float speed = 1f;
		public List<AnimationEvent> events = new List<AnimationEvent>();
		public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
	}
	[Serializable]
	public class AnimatorTransition
	{
		public string to = "";
		public string trigger = "";
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public float speedMultiplier => 1f;
		public bool loop { get; internal set; }
		public int shortNameHash => Animator.StringToHash(m_Name ?? "");
		public int fullPathHash => Animator.StringToHash("Base Layer." + (m_Name ?? ""));
		public int nameHash => fullPathHash;
		public int tagHash => 0;
		public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
		public bool IsTag(string tag) => false;
	}

	public class RuntimeAnimatorController : Object { }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public class Animator : Behaviour, IEngineTick
	{
		public List<AnimatorState> states = new List<AnimatorState>();
		public string defaultState = "";
		[NonSerialized] AnimatorState current;
		[NonSerialized] float time;
		[NonSerialized] bool entered;
		[NonSerialized] (AnimatorState state, float normalizedTime)? pending;
		[NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool keepAnimatorStateOnDisable { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized => true;
		public int layerCount => 1;

		// Unity hashes names with CRC32.
		static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		AnimatorState Find(string name) => states.FirstOrDefault(s => s.name == name || "Base Layer." + s.name == name);
		AnimatorState Find(int hash) => states.FirstOrDefault(s => StringToHash(s.name) == hash || StringToHash("Base Layer." + s.name) == hash);
		AnimatorState Current { get { if (current == null && !entered) { current = Find(defaultState) ?? states.FirstOrDefault(); time = 0f; entered = true; } return current; } }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Current;
			if (s == null) return new AnimatorStateInfo { m_Name = "", speed = 1f, normalizedTime = 1f };   // no state: nothing left to play
			return new AnimatorStateInfo { m_Name = s.name, length = s.length, loop = s.loop, speed = s.speed, normalizedTime = s.length > 0f ? time / s.length : 1f };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = "" };
		public bool IsInTransition(int layerIndex) => false;
		public bool HasState(int layerIndex, int stateID) => Find(stateID) != null;

		// Play takes effect at the animator's next update (as in Unity). A normalizedTime of -Infinity keeps the time when the state is already playing.
		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) => Play(Find(stateName), stateName, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(Find(stateNameHash), stateNameHash.ToString(), normalizedTime);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, 0f);
		void Play(AnimatorState s, string label, float normalizedTime)
		{
			if (s == null) { Debug.LogWarning($"Animator.GotoState: State could not be found: {label}"); return; }
			if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = s == Current && pending == null ? -1f : 0f;
			pending = (s, normalizedTime);
		}
		public void Rebind() { current = null; entered = false; pending = null; parameters.Clear(); }
		public void Update(float deltaTime) => Advance(deltaTime);

		// Parameters
		public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
		public void SetTrigger(int id) => parameters[id] = true;
		public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
		public void ResetTrigger(int id) => parameters.Remove(id);
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => parameters[id] = value;
		public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
		public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;
		public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
		public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;

		internal override void OnEngineDeactivate() { if (!keepAnimatorStateOnDisable) Rebind(); }
		void IEngineTick.EngineTick() => Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);

		void Advance(float dt)
		{
			float prev;
			if (pending != null)
			{
				var (s, nt) = pending.Value; pending = null;
				if (nt >= 0f || current != s) { current = s; entered = true; time = Mathf.Max(0f, nt) * s.length; prev = time - 1e-6f; }
				else prev = time;
			}
			else { if (Current == null) return; prev = time; }
			var st = current;
			time += dt * speed * st.speed;
			FireEvents(st, prev, time);
			if (current != st || pending != null) return;
			foreach (var tr in st.transitions)
			{
				if (!string.IsNullOrEmpty(tr.trigger))
				{
					int h = StringToHash(tr.trigger);
					if (parameters.TryGetValue(h, out var v) && v is bool b && b) { parameters.Remove(h); Enter(tr.to); return; }
				}
				else if (!st.loop && time >= st.length) { Enter(tr.to); return; }
			}
		}
		void Enter(string name)
		{
			var s = Find(name);
			if (s == null) { Debug.LogWarning($"Animator.GotoState: State could not be found: {name}"); return; }
			current = s; time = 0f;
			FireEvents(s, -1e-6f, 0f);
		}
		// Events whose time lies in (from, to], each loop for looping states; sent to the behaviours on this GameObject.
		void FireEvents(AnimatorState s, float from, float to)
		{
			if (s.events.Count == 0 || to <= from) return;
			var info = GetCurrentAnimatorStateInfo(0);
			if (s.loop && s.length > 0f)
			{
				for (int k = (int)Mathf.Floor(from / s.length); k * s.length <= to; k++)
					foreach (var e in s.events.ToArray()) { float t = e.time + k * s.length; if (t > from && t <= to) Send(e, info); }
			}
			else foreach (var e in s.events.ToArray()) if (e.time > from && e.time <= to) Send(e, info);
		}
		void Send(AnimationEvent e, AnimatorStateInfo info)
		{
			if (destroyed || string.IsNullOrEmpty(e.functionName)) return;
			e.animatorStateInfo = info;
			bool any = false;
			foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed) continue;
				if (EngineCore.SendWithValue(mb, e.functionName, e, true) || EngineCore.SendWithValue(mb, e.functionName, e.stringParameter, true)
					|| EngineCore.SendWithValue(mb, e.functionName, e.intParameter, true) || EngineCore.SendWithValue(mb, e.functionName, e.floatParameter, true)
					|| (e.objectReferenceParameter != null && EngineCore.SendWithValue(mb, e.functionName, e.objectReferenceParameter, true))
					|| EngineCore.SendWithValue(mb, e.functionName, null)) any = true;
			}
			if (!any) Debug.LogError($"'{name}' AnimationEvent '{e.functionName}' has no receiver! Are you missing a component?");
		}
	}
}
