using System;
using UnityEngine;

/// <summary>
/// Zooms the city camera: a two-finger pinch or the mouse wheel change its orthographic size
/// between _minSize and _maxSize, a double tap zooms all the way in, and a drag pans. At or above
/// _zoomedOutSize the map counts as zoomed out; crossing that size raises ZoomedOut or ZoomedIn.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraPinchZoomer : MonoBehaviour
{
	[SerializeField] private float _minSize = 4f;			// Orthographic size fully zoomed in.
	[SerializeField] private float _maxSize = 12f;			// Orthographic size fully zoomed out.
	[SerializeField] private float _zoomedOutSize = 8f;		// From this size up the map is zoomed out.
	[SerializeField] private float _pinchSpeed = 0.02f;		// Size per pixel of pinch.
	[SerializeField] private float _wheelSpeed = 1f;		// Size per notch of the mouse wheel.
	[SerializeField] private float _doubleTapTime = 0.3f;	// Most seconds between the taps of a double tap.

	public event Action ZoomedIn;
	public event Action ZoomedOut;

	public bool isZoomedOut { get; private set; }

	public bool allowPinchZoom = true;			// While false, pinch and mouse wheel do not zoom.
	public bool allowPan = true;				// While false, dragging does not move the map.
	public bool allowDoubleClickZoomIn = true;	// While false, a double tap does not zoom in.

	private bool panning;						// Whether a drag was under way last frame.
	private Vector3 lastPanPosition;			// The drag's screen point last frame.
	private float lastTapTime = float.NegativeInfinity;

	private Camera _thisCamera;
	public Camera thisCamera
	{
		get
		{
			if(_thisCamera == null)
				_thisCamera = GetComponent<Camera>();
			return _thisCamera;
		}
	}

	void Start()
	{
		isZoomedOut = thisCamera.orthographicSize >= _zoomedOutSize;
	}

	void Update()
	{
		if(allowPinchZoom && Input.touchCount == 2)
		{
			// Fingers moving apart zoom in, together zoom out.
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			float previousDistance = Vector2.Distance(touch0.position - touch0.deltaPosition, touch1.position - touch1.deltaPosition);
			float distance = Vector2.Distance(touch0.position, touch1.position);
			SetSize(thisCamera.orthographicSize - (distance - previousDistance) * _pinchSpeed);
		}
		else if(allowPinchZoom && Input.mouseScrollDelta.y != 0f)
		{
			SetSize(thisCamera.orthographicSize - Input.mouseScrollDelta.y * _wheelSpeed);
		}

		// One finger (or the mouse) dragged moves the map with it.
		if(allowPan && Input.touchCount < 2 && Input.GetMouseButton(0))
		{
			if(panning)
				transform.position += thisCamera.ScreenToWorldPoint(lastPanPosition) - thisCamera.ScreenToWorldPoint(Input.mousePosition);
			lastPanPosition = Input.mousePosition;
			panning = true;
		}
		else
		{
			panning = false;
		}

		// Only taps on the map count, not taps on tappable items.
		if(allowDoubleClickZoomIn && Input.GetMouseButtonDown(0) && !CityController.IsOverUIItem(Input.mousePosition))
		{
			if(Time.unscaledTime - lastTapTime <= _doubleTapTime)
			{
				SetSize(_minSize);
				lastTapTime = float.NegativeInfinity;
			}
			else
			{
				lastTapTime = Time.unscaledTime;
			}
		}
	}

	/// <summary>
	/// Zooms all the way out, or all the way back in when zoomed out (the map's magnifying glass).
	/// </summary>
	public void ToggleZoom()
	{
		SetSize(isZoomedOut ? _minSize : _maxSize);
	}

	private void SetSize(float size)
	{
		thisCamera.orthographicSize = Mathf.Clamp(size, _minSize, _maxSize);

		bool zoomedOut = thisCamera.orthographicSize >= _zoomedOutSize;
		if(zoomedOut == isZoomedOut)
			return;
		isZoomedOut = zoomedOut;
		if(isZoomedOut)
		{
			if(ZoomedOut != null)
				ZoomedOut();
		}
		else
		{
			if(ZoomedIn != null)
				ZoomedIn();
		}
	}
}
