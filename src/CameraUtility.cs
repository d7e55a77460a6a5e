using UnityEngine;

/// <summary>
/// Helpers for placing things drawn by one camera over things drawn by another.
/// </summary>
public static class CameraUtility
{
	/// <summary>
	/// The first camera whose culling mask holds the object's layer, or null when none draws it.
	/// </summary>
	public static Camera GetCameraRenderingObject(this GameObject obj)
	{
		int layerMask = 1 << obj.layer;
		foreach(Camera camera in Camera.allCameras)
		{
			if((camera.cullingMask & layerMask) != 0)
				return camera;
		}
		return null;
	}

	/// <summary>
	/// The point of fromCamera's world at worldPosition, taken through the screen into toCamera's
	/// world: the point toCamera draws at the same place on screen.
	/// </summary>
	public static Vector3 GetWorldPositionInCamera(Vector3 worldPosition, Camera fromCamera, Camera toCamera)
	{
		Vector3 screenPosition = fromCamera.WorldToScreenPoint(worldPosition);
		return toCamera.ScreenToWorldPoint(screenPosition);
	}
}
