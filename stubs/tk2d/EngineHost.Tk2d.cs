// Stand-in for the input path of 2D Toolkit's UI manager: the host call that taps a tk2dUIItem.
using System;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Taps the item's screen point (mouse button 0 for one frame) and, when the item is enabled and
		/// active in the hierarchy, raises its click events as tk2d's UI manager would.</summary>
		public static void Tap(tk2dUIItem item)
		{
			// The item is checked in the tap's frame, before Update, where tk2d's UI manager handles input.
			Action raise = null;
			raise = () => { FrameInput -= raise; item.Tapped(); };
			FrameInput += raise;
			Tap((Vector2)ItemScreenPoint(item));
		}

		static Vector3 ItemScreenPoint(tk2dUIItem item)
		{
			// The camera that draws the item's layer (the deepest one), else the main camera.
			Camera best = null;
			foreach (Camera c in Camera.allCameras)
				if ((c.cullingMask & (1 << item.gameObject.layer)) != 0 && (best == null || c.depth > best.depth)) best = c;
			if (best == null) best = Camera.main;
			return best != null ? best.WorldToScreenPoint(item.transform.position) : Vector3.zero;
		}
	}
}
