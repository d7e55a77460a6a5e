// Stand-in for DOTween's tweens (DG.Tweening.Tween, Tweener, Sequence), its Ease curves and TweenCallback.
// A tween runs on the frames the host runs (see DOTween.cs): an optional delay, then its duration, eased;
// a Tweener reads its start value when it starts and stops (without OnComplete) once its target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, OutQuad, InBack, OutBack }

	public abstract class Tween
	{
		internal float duration, delay, elapsedDelay, position;
		internal Ease easeType;
		internal bool active = true, started, isSequenced;
		internal TweenCallback onComplete;
		internal UnityEngine.Object target;
		// Where a nested tween sits on its sequence's timeline, and whether the sequence is done with it.
		internal float sequencedPosition;
		internal bool sequencedDone;

		internal abstract bool Startup();
		internal abstract bool GoTo(float pos);

		internal float EasedFraction(float pos)
		{
			if (duration <= 0f) return 1f;
			return Eval(easeType, Mathf.Clamp01(pos / duration));
		}

		internal static float Eval(Ease ease, float t)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
				case Ease.InBack: return t * t * ((s + 1f) * t - s);
				case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
				default: return t;
			}
		}

		// A failing callback is logged and the tweens go on, as DOTween's safe mode does.
		internal static void Complete(Tween t)
		{
			if (t.onComplete == null) return;
			try { t.onComplete(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Advances a playing (unsequenced) tween by dt; true once it is over (completed or killed).</summary>
		internal bool Advance(float dt)
		{
			if (!active) return true;
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return false;
				dt = elapsedDelay - delay;
			}
			if (!started)
			{
				started = true;
				if (!Startup()) { active = false; return true; }
			}
			if (!GoTo(Mathf.Min(position + dt, duration))) { active = false; return true; }
			if (position < duration) return false;
			active = false;
			Complete(this);
			return true;
		}

		internal void Kill(bool complete)
		{
			if (!active) return;
			if (complete)
			{
				if (!started) { started = true; if (!Startup()) { active = false; return; } }
				if (GoTo(duration))
				{
					active = false;
					Complete(this);
				}
			}
			active = false;
		}
	}

	/// <summary>Moves a Vector3 property of its target (a Transform) from its value at startup to endValue.</summary>
	public sealed class Tweener : Tween
	{
		readonly Func<Vector3> getter;
		readonly Action<Vector3> setter;
		readonly Vector3 endValue;
		Vector3 startValue;

		internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue;
			this.duration = duration; easeType = Ease.OutQuad; // DOTween's default ease
		}

		internal override bool Startup()
		{
			if (target == null) return false;
			startValue = getter();
			return true;
		}

		internal override bool GoTo(float pos)
		{
			if (target == null) return false;
			position = pos;
			setter(Vector3.LerpUnclamped(startValue, endValue, EasedFraction(pos)));
			return true;
		}
	}

	/// <summary>A timeline of tweens; eased as a whole (linear by default).</summary>
	public sealed class Sequence : Tween
	{
		readonly List<Tween> sequenced = new List<Tween>();

		internal Sequence() { easeType = Ease.Linear; }

		internal void Insert(float atPosition, Tween t)
		{
			if (started || t.isSequenced || !t.active) return;
			DOTween.tweens.Remove(t);
			// The nested tween's delay becomes an interval before it.
			t.sequencedPosition = atPosition + t.delay;
			t.delay = t.elapsedDelay = 0f;
			t.isSequenced = true;
			sequenced.Add(t);
			duration = Mathf.Max(duration, t.sequencedPosition + t.duration);
		}

		internal override bool Startup()
		{
			int i = 0;
			var order = new Dictionary<Tween, int>();
			foreach (Tween t in sequenced) order[t] = i++;
			sequenced.Sort((a, b) => a.sequencedPosition != b.sequencedPosition ? a.sequencedPosition.CompareTo(b.sequencedPosition) : order[a].CompareTo(order[b]));
			return true;
		}

		internal override bool GoTo(float pos)
		{
			position = pos;
			float at = duration * EasedFraction(pos);
			if (pos >= duration) at = duration;
			foreach (Tween t in sequenced.ToArray())
			{
				if (t.sequencedDone || at < t.sequencedPosition) continue;
				float local = Mathf.Min(at - t.sequencedPosition, t.duration);
				// A nested tween whose target is gone is dropped; the rest of the sequence goes on.
				if (!t.started) { t.started = true; if (!t.Startup()) { t.sequencedDone = true; continue; } }
				if (!t.GoTo(local)) { t.sequencedDone = true; continue; }
				if (local >= t.duration)
				{
					t.sequencedDone = true;
					t.active = false;
					Complete(t);
				}
			}
			return true;
		}
	}
}
