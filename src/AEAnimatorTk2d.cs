using UnityEngine;

/// <summary>
/// Plays an exported animation clip on the tk2d sprites under it: it runs for the clip's length
/// (or keeps looping), can hide or show all its renderers at once, and can be mirrored.
/// </summary>
public class AEAnimatorTk2d : MonoBehaviour
{
	private AEController.Clip clip;
	private float time;

	/// <summary>
	/// True from Play until a non-looping clip has run its length; a looping clip keeps playing.
	/// </summary>
	public bool isPlaying { get; private set; }

	/// <summary>
	/// Turns every renderer under the animator on or off.
	/// </summary>
	public bool renderersEnabled
	{
		get
		{
			Renderer r = GetComponentInChildren<Renderer>(true);
			return r != null && r.enabled;
		}
		set
		{
			foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				r.enabled = value;
			}
		}
	}

	/// <summary>
	/// Mirrors the animation horizontally.
	/// </summary>
	public bool isFlipped
	{
		get { return transform.localScale.x < 0f; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.x = value ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
			transform.localScale = scale;
		}
	}

	/// <summary>
	/// Tints every tk2d sprite under the animator.
	/// </summary>
	public Color color
	{
		set
		{
			foreach(tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>(true))
			{
				sprite.color = value;
			}
		}
	}

	/// <summary>
	/// Starts clip from its beginning.
	/// </summary>
	public void Play(AEController.Clip clip)
	{
		this.clip = clip;
		time = 0f;
		isPlaying = true;
	}

	void Update()
	{
		if(!isPlaying)
			return;

		time += Time.deltaTime;
		if(!clip.loop && time >= clip.length)
		{
			isPlaying = false;
		}
	}
}
