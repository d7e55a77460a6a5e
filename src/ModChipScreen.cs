using UnityEngine;

/// <summary>
/// The tower page where mod chips are dragged from the selector onto the figure's model (the drop
/// target, seen through the model viewer camera).
/// </summary>
public class ModChipScreen : MonoBehaviour
{
	public ModChipSelector modChipSelector;
	public BoxCollider2D dropTarget;
	public tk2dCamera modelViewerCamera;
}
