// Stand-in for the Unity engine: Transform (hierarchy, local/world position, rotation and scale) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 position { get => parentT == null ? lp : parentT.TransformPoint(lp); set => lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		public Quaternion rotation { get => parentT == null ? lr : parentT.rotation * lr; set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		/// <summary>
		/// The lossy scale here is only the per-axis product of the local scales up the chain,
		/// unlike Unity, which derives it from the world matrix so that a rotated parent changes
		/// it.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;

		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Vector3 TransformPoint(Vector3 p) { var r = lp + lr * Vector3.Scale(ls, p); return parentT == null ? r : parentT.TransformPoint(r); }
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			var q = parentT == null ? w : parentT.InverseTransformPoint(w);
			q = Quaternion.Inverse(lr) * (q - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}

		// Hierarchy
		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children."); return; }
			Vector3 wp = position, wl = lossyScale; Quaternion wr = rotation;
			bool was = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				// The kept scale is the old lossy scale divided per axis by the parent's, ignoring
				// rotation, unlike Unity, whose world matrix includes rotation.
				if (p != null) { var s = p.lossyScale; ls = new Vector3(Div(wl.x, s.x), Div(wl.y, s.y), Div(wl.z, s.z)); } else ls = wl;
			}
			if (p != null && p.gameObject.inScene && !gameObject.inScene) EngineCore.AdoptIntoScene(gameObject);
			bool now = gameObject.activeInHierarchy;
			if (was != now) { if (now) EngineCore.Activate(gameObject); else EngineCore.Deactivate(gameObject); }
		}
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (ReferenceEquals(t, p)) return true; return false; }
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				if (part == "..") { t = t.parentT; if (t == null) return null; continue; }
				Transform next = null;
				foreach (var c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// Becomes a RectTransform (AddComponent<RectTransform>), keeping place, values and children.
		internal RectTransform ReplaceWith(RectTransform rt)
		{
			rt.gameObject = gameObject; rt.lp = lp; rt.lr = lr; rt.ls = ls; rt.parentT = parentT;
			rt.children.AddRange(children);
			foreach (var c in children) c.parentT = rt;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = rt;
			gameObject.components[gameObject.components.IndexOf(this)] = rt;
			gameObject.transform = rt;
			destroyed = true;
			if (gameObject.inScene) EngineCore.Register(rt);
			return rt;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
	}
}
