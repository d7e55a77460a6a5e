using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects and voice clips on AudioSources kept on its GameObject. Each
/// play takes a free source (or adds one), in a group and optionally under an id, so a caller can
/// stop its own earlier sound by id.
/// </summary>
public class GFAudioManager : MonoBehaviour
{
	public const string SFX_GROUP = "SFX";
	public const string VOICEOVER_GROUP = "VOICEOVER";

	public static GFAudioManager instance { get; private set; }

	/// <summary>
	/// A source and what it was last asked to play for.
	/// </summary>
	private class Channel
	{
		public AudioSource source;
		public string id;
		public string group;
		public ChannelBank.ChannelType channelType;
		public float startTime;		// Unscaled time the last play starts at (after its delay).
		public bool paused;			// Paused with its group (PauseGroup).
	}

	private List<Channel> channels = new List<Channel>();

	void Awake()
	{
		// The audio manager lives across scene loads; a scene that makes another keeps the first.
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Plays clip in the SFX group, after delay seconds when delay is above 0.
	/// </summary>
	public AudioSource PlayClip(AudioClip clip, float volume = 1f, bool loop = false, float delay = 0f)
	{
		return Play(clip, volume, loop, delay, SFX_GROUP, null);
	}

	/// <summary>
	/// Plays clip in group on the given channel, after delay seconds when delay is above 0; with
	/// ignoreListenerPause it keeps playing while the listener is paused.
	/// </summary>
	public AudioSource PlayClip(AudioClip clip, float volume, bool loop, float delay, ChannelBank.ChannelType channelType, string group, bool ignoreListenerPause)
	{
		AudioSource source = Play(clip, volume, loop, delay, group, null);
		if(source != null)
		{
			channels.Find(c => c.source == source).channelType = channelType;
			source.ignoreListenerPause = ignoreListenerPause;
		}
		return source;
	}

	/// <summary>
	/// Plays clip in group with the source's priority (0 highest, 256 lowest, 128 by default),
	/// after delay seconds when delay is above 0; with ignoreListenerPause it keeps playing while
	/// the listener is paused.
	/// </summary>
	public AudioSource PlayClip(AudioClip clip, float volume, bool loop, float delay, int priority, string group, bool ignoreListenerPause)
	{
		AudioSource source = Play(clip, volume, loop, delay, group, null);
		if(source != null)
		{
			source.priority = priority;
			source.ignoreListenerPause = ignoreListenerPause;
		}
		return source;
	}

	/// <summary>
	/// Plays clip once in the SFX group under id, for StopById.
	/// </summary>
	public AudioSource PlayClip(AudioClip clip, string id)
	{
		return Play(clip, 1f, false, 0f, SFX_GROUP, id);
	}

	/// <summary>
	/// Plays the clip at the Resources path once in group. Nothing plays (and a warning is logged)
	/// when there is no clip there.
	/// </summary>
	public AudioSource PlayClipFromResources(string resourcePath, string group)
	{
		AudioClip clip = Resources.Load<AudioClip>(resourcePath);
		if(clip == null)
		{
			Debug.LogWarning("GFAudioManager: no audio clip at Resources path " + resourcePath);
			return null;
		}
		return Play(clip, 1f, false, 0f, group, null);
	}

	/// <summary>
	/// Stops every sound playing under id.
	/// </summary>
	public void StopById(string id)
	{
		for(int i = 0; i < channels.Count; ++i)
		{
			// A sound still waiting out its delay is stopped too.
			if(channels[i].id == id)
			{
				channels[i].source.Stop();
			}
		}
	}

	/// <summary>
	/// Pauses every sound of the group, until UnPauseGroup.
	/// </summary>
	public void PauseGroup(string group)
	{
		SetGroupPaused(group, true);
	}

	public void UnPauseGroup(string group)
	{
		SetGroupPaused(group, false);
	}

	private void SetGroupPaused(string group, bool paused)
	{
		foreach(Channel channel in channels)
		{
			if(channel.group != group)
				continue;
			channel.paused = paused;
			if(paused)
				channel.source.Pause();
			else
				channel.source.UnPause();
		}
	}

	private AudioSource Play(AudioClip clip, float volume, bool loop, float delay, string group, string id)
	{
		if(clip == null)
			return null;

		// A source that has finished (not one still waiting out a delay) is reused; otherwise a new
		// one is added.
		Channel channel = channels.Find(c => !c.source.isPlaying && !c.paused && Time.unscaledTime >= c.startTime);
		if(channel == null)
		{
			channel = new Channel();
			channel.source = gameObject.AddComponent<AudioSource>();
			channels.Add(channel);
		}
		channel.id = id;
		channel.group = group;
		channel.startTime = Time.unscaledTime + delay;

		AudioSource source = channel.source;
		source.clip = clip;
		source.volume = volume;
		source.loop = loop;
		if(delay > 0f)
			source.PlayDelayed(delay);
		else
			source.Play();
		return source;
	}
}
