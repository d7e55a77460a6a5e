using UnityEngine;

/// <summary>
/// Keeps this object turned the same way as the transform it is linked to (the city camera), so
/// flat art on the map keeps facing the viewer. Unlinked, it leaves the rotation alone.
/// </summary>
public class TransformLink : MonoBehaviour
{
	public Transform linkTo;

	/// <summary>
	/// Links to a transform and matches its rotation at once.
	/// </summary>
	public Transform LinkTo
	{
		get { return linkTo; }
		set
		{
			linkTo = value;
			Follow();
		}
	}

	void Update()
	{
		Follow();
	}

	void Follow()
	{
		if(linkTo != null)
		{
			transform.rotation = linkTo.rotation;
		}
	}
}
