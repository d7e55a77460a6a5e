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
		public float time { get; set; }
	}

	// A placeholder state: what the art would hold that the code depends on. A transition is taken when a non-looping state reaches its end.
	[Serializable]
	public class AnimatorState
	{
		public string name = "";
		public float length;
		public bool loop;
		public List<AnimationEvent> events = new List<AnimationEvent>();
		public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
	}
	[Serializable]
	public class AnimatorTransition { public string to = ""; }

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float normalizedTime { get; internal set; }
		public bool loop { get; internal set; }
		public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
	}
	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class Animator : Behaviour, IEngineTick
	{
		public List<AnimatorState> states = new List<AnimatorState>();
		public string defaultState = "";
		[NonSerialized] AnimatorState current;
		[NonSerialized] float time;
		[NonSerialized] bool entered;
		[NonSerialized] (AnimatorState state, float normalizedTime)? pending;
		public AnimatorUpdateMode updateMode { get; set; }

		AnimatorState Find(string name) => states.FirstOrDefault(s => s.name == name || "Base Layer." + s.name == name);
		AnimatorState Current { get { if (current == null && !entered) { current = Find(defaultState) ?? states.FirstOrDefault(); time = 0f; entered = true; } return current; } }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Current;
			if (s == null) return new AnimatorStateInfo { m_Name = "", normalizedTime = 1f };   // no state: nothing left to play
			return new AnimatorStateInfo { m_Name = s.name, loop = s.loop, normalizedTime = s.length > 0f ? time / s.length : 1f };
		}

		// Play takes effect at the animator's next update (as in Unity). A normalizedTime of -Infinity keeps the time when the state is already playing.
		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) => Play(Find(stateName), stateName, normalizedTime);
		void Play(AnimatorState s, string label, float normalizedTime)
		{
			if (s == null) { Debug.LogWarning($"Animator.GotoState: State could not be found: {label}"); return; }
			if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = s == Current && pending == null ? -1f : 0f;
			pending = (s, normalizedTime);
		}
		// Steps the animator now by deltaTime (0 applies a Play at once).
		public void Update(float deltaTime) => Advance(deltaTime);
		public void Rebind() { current = null; entered = false; pending = null; }

		internal override void OnEngineDeactivate() => Rebind();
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
			time += dt;
			FireEvents(st, prev, time);
			if (current != st || pending != null) return;
			if (!st.loop && time >= st.length && st.transitions.Count > 0) Enter(st.transitions[0].to);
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
			if (s.loop && s.length > 0f)
			{
				for (int k = (int)Mathf.Floor(from / s.length); k * s.length <= to; k++)
					foreach (var e in s.events.ToArray()) { float t = e.time + k * s.length; if (t > from && t <= to) Send(e); }
			}
			else foreach (var e in s.events.ToArray()) if (e.time > from && e.time <= to) Send(e);
		}
		void Send(AnimationEvent e)
		{
			if (destroyed || string.IsNullOrEmpty(e.functionName)) return;
			bool any = false;
			foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.destroyed) continue;
				if (EngineCore.SendWithValue(mb, e.functionName, e, true) || EngineCore.SendWithValue(mb, e.functionName, e.stringParameter, true)
					|| EngineCore.SendWithValue(mb, e.functionName, null)) any = true;
			}
			if (!any) Debug.LogError($"'{name}' AnimationEvent '{e.functionName}' has no receiver! Are you missing a component?");
		}
	}
}
