// Stand-in for DOTween's entry point (DG.Tweening.DOTween), its shortcut extensions on Transform and its
// settings extensions. Like the real library, running tweens are updated each frame by a MonoBehaviour on
// a hidden "[DOTween]" GameObject that survives scene loads, with Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent component;

		public static Sequence Sequence() { return Add(new Sequence()); }

		internal static T Add<T>(T t) where T : Tween
		{
			if (component == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				component = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
			return t;
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
				if (!t.isSequenced && t.Advance(dt)) tweens.Remove(t);
		}
	}

	public class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Update(Time.deltaTime); }
		void OnDestroy() { DOTween.tweens.Clear(); }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, () => target.position, v => target.position = v, endValue, duration));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration));
		}

		/// <summary>Kills the running tweens whose target is this component (completing them first if asked); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in DOTween.tweens.ToArray())
				if (t.active && !t.isSequenced && t.target == target) { t.Kill(complete); DOTween.tweens.Remove(t); n++; }
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }

		/// <summary>No effect once the tween has started; a tween appended to a sequence waits this long first.</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		/// <summary>Adds the tween at the end of the sequence (no effect once the sequence has started).</summary>
		public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t); return s; }
	}

	public static class TweenExtensions
	{
		/// <summary>Tweens autoplay once created (DOTween's default) and nothing here pauses them, so Play has nothing left to start.</summary>
		public static T Play<T>(this T t) where T : Tween { return t; }
	}
}
