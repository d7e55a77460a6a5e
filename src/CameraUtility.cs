using UnityEngine;

/// <summary>
/// Helpers for placing things drawn by one camera over things drawn by another.
/// </summary>
public static class CameraUtility
{
	/// <summary>
	/// The camera that draws the object: of the enabled cameras whose culling mask holds the
	/// object's layer, the one drawn last (the highest depth), so the one the object is seen
	/// through. Null when none draws it.
	/// </summary>
	public static Camera GetCameraRenderingObject(this GameObject obj)
	{
		int layerMask = 1 << obj.layer;
		Camera renderingCamera = null;
		foreach(Camera camera in Camera.allCameras)
		{
			if((camera.cullingMask & layerMask) != 0 && (renderingCamera == null || camera.depth >= renderingCamera.depth))
				renderingCamera = camera;
		}
		return renderingCamera;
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
