// Stand-in for 2D Toolkit's tk2dCamera: the component that drives a Unity Camera for 2D; ScreenCamera
// (and camera) give that Camera, which does the projections.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
	public Camera camera { get { return GetComponent<Camera>(); } }
}
