using System;
using UnityEngine;

/// <summary>
/// The icon that marks a place or NPC on the city map. Zoomed out it shows at full size; zoomed in
/// it shrinks to the zoomed-in minimum scale, or hides there when hideAtMinScale is set. Its sprite
/// can be swapped (a mission bubble, a news flash) and reset to the authored one.
/// </summary>
public class Landmark : MonoBehaviour
{
	[Serializable]
	public class Icon
	{
		public tk2dSprite sprite;
	}

	[Serializable]
	public class ZoomSettings
	{
		public bool hideAtMinScale = true;
		public float minScale = 0.5f;
	}

	[SerializeField] Icon _icon;
	[SerializeField] ZoomSettings _zoomedInSettings = new ZoomSettings();

	public Icon icon { get { return _icon; } }
	public ZoomSettings zoomedInSettings { get { return _zoomedInSettings; } }

	private string defaultSpriteName;
	private CameraPinchZoomer pinchZoomer;

	void Awake()
	{
		defaultSpriteName = _icon.sprite.CurrentSprite.name;
	}

	void OnEnable()
	{
		pinchZoomer = CityController.instance != null ? CityController.instance.pinchZoomer : null;
		if(pinchZoomer != null)
		{
			pinchZoomer.ZoomedIn += UpdateZoomSettings;
			pinchZoomer.ZoomedOut += UpdateZoomSettings;
		}
		UpdateZoomSettings();
	}

	void OnDisable()
	{
		if(pinchZoomer != null)
		{
			pinchZoomer.ZoomedIn -= UpdateZoomSettings;
			pinchZoomer.ZoomedOut -= UpdateZoomSettings;
		}
	}

	/// <summary>
	/// Shows the icon with the named sprite.
	/// </summary>
	public void Show(string spriteName)
	{
		gameObject.SetActive(true);
		UpdateSpriteIcon(spriteName);
		UpdateZoomSettings();
	}

	public void UpdateSpriteIcon(string spriteName)
	{
		_icon.sprite.SetSprite(spriteName);
	}

	/// <summary>
	/// Puts back the sprite the icon was made with.
	/// </summary>
	public void ResetSpriteIcon()
	{
		_icon.sprite.SetSprite(defaultSpriteName);
	}

	/// <summary>
	/// Applies the size and visibility for the current zoom. With no city camera it counts as
	/// zoomed in.
	/// </summary>
	public void UpdateZoomSettings()
	{
		bool zoomedOut = pinchZoomer != null && pinchZoomer.isZoomedOut;
		float scale = zoomedOut ? 1f : _zoomedInSettings.minScale;
		_icon.sprite.transform.localScale = new Vector3(scale, scale, 1f);
		_icon.sprite.gameObject.SetActive(zoomedOut || !_zoomedInSettings.hideAtMinScale);
	}
}
