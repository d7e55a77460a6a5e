// Stand-in for 2D Toolkit's UI items: tk2dUIItem (a tappable button raising C# events), the toggle button
// control, and the scrollable area. Taps and drags come from the host (EngineHost.Tap/Press/Release); an item only
// reacts while it is enabled and active in the hierarchy, and a tap only while its collider (if any) is enabled.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;

	/// <summary>A press and release over the item, delivered as by tk2d's UI manager (OnClick is the one event the code uses).</summary>
	internal void Tapped()
	{
		if (!isActiveAndEnabled || !HitByRaycast()) return;
		// An exception in a handler is logged and the frame goes on, as in the engine's player loop.
		try { if (OnClick != null) OnClick(); }
		catch (Exception e) { Debug.LogException(e); }
	}

	// tk2d's UI manager finds the item by a raycast against its collider: a collider turned off is not hit.
	bool HitByRaycast()
	{
		Collider c = GetComponent<Collider>();
		Collider2D c2 = GetComponent<Collider2D>();
		return (c == null || c.enabled) && (c2 == null || c2.enabled);
	}

	// A press on the item (drags start here), and its release wherever the pointer then is.
	public event Action OnDown, OnRelease;
	internal void Pressed() { if (isActiveAndEnabled) Raise(OnDown); }
	internal void Released() { Raise(OnRelease); }
	static void Raise(Action a) { try { if (a != null) a(); } catch (Exception e) { Debug.LogException(e); } }
}

/// <summary>Base of tk2d's UI controls: the item that drives the control.</summary>
public abstract class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

/// <summary>A button that flips between on and off (the code only holds it).</summary>
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
}

/// <summary>The scrolling panel that holds a list's entries.</summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
}
