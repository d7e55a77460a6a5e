// Stand-in for the input path of 2D Toolkit's UI manager: the host calls that tap a tk2dUIItem, or press, drag and release on one.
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
			Tap(ItemScreenPoint(item));
		}

		static tk2dUIItem pressed;

		/// <summary>Drag input: presses and holds mouse button 0 on the item (its OnDown when enabled and active), moves
		/// the pointer to a screen point, releases it there (OnRelease of the pressed item). Each runs a frame.</summary>
		public static void Press(tk2dUIItem item)
		{
			Vector3 p = ItemScreenPoint(item);
			pressed = item;
			Input.Queue(() => Input.Press(0, p));
			FrameWith(item.Pressed);
		}

		public static void Move(Vector2 screenPoint)
		{
			Input.Queue(() => Input.mousePosition = screenPoint);
			Frame();
		}

		public static void Release()
		{
			tk2dUIItem item = pressed;
			pressed = null;
			Input.Queue(() => Input.Release(0));
			FrameWith(() => { if (item) item.Released(); });
		}

		// Runs a frame whose input step (before Update, where tk2d's UI manager works) raises the item's event.
		static void FrameWith(Action raise)
		{
			Action once = null;
			once = () => { FrameInput -= once; raise(); };
			FrameInput += once;
			Frame();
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
