using System;
using UnityEngine;

/// <summary>
/// Picks which of its named clips its animator plays. The first clip starts as soon as the
/// controller wakes, so there is always a current clip.
/// </summary>
public class AEController : MonoBehaviour
{
	/// <summary>
	/// A named animation: its length in seconds and whether it loops.
	/// </summary>
	[Serializable]
	public class Clip
	{
		public string name;
		public float length;
		public bool loop;
	}

	[SerializeField] AEAnimatorTk2d _animator;
	[SerializeField] Clip[] _clips = new Clip[0];

	public AEAnimatorTk2d animator { get { return _animator; } }
	public Clip currentClip { get; private set; }

	protected virtual void Awake()
	{
		if(_animator == null)
		{
			_animator = GetComponentInChildren<AEAnimatorTk2d>();
		}

		if(_clips.Length > 0)
		{
			Play(_clips[0].name);
		}
	}

	/// <summary>
	/// Plays the clip named clipName from its start. An unknown name logs a warning and leaves the
	/// current clip playing.
	/// </summary>
	public void Play(string clipName)
	{
		Clip clip = Array.Find(_clips, c => c.name == clipName);
		if(clip == null)
		{
			Debug.LogWarning(name + ": no animation clip named " + clipName);
			return;
		}
		currentClip = clip;
		_animator.Play(clip);
	}
}
