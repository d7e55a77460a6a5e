// Stand-in for the Unity engine: AudioClip (a name and a length) and AudioSource (playback state only: nothing is heard).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	// isPlaying follows the clip's length in unscaled time; loops keep playing until Stop. The clip plays when the source is activated (playOnAwake).
	public sealed class AudioSource : Behaviour, IEngineTick
	{
		[NonSerialized] float playTime = -1f, delay;
		[NonSerialized] bool paused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public bool ignoreListenerPause { get; set; }
		public bool isPlaying => !paused && playTime >= 0f && delay <= 0f;

		public void Play() { if (clip == null) return; playTime = 0f; delay = 0f; paused = false; }
		public void PlayDelayed(float seconds) { Play(); delay = seconds; }
		public void Stop() { playTime = -1f; delay = 0f; paused = false; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }

		internal override void OnEngineActivate() { if (clip != null && enabled) Play(); }
		internal override void OnEngineDeactivate() => Stop();
		internal override void OnEnabledChanged(bool value) { if (value) OnEngineActivate(); else Stop(); }
		void IEngineTick.EngineTick()
		{
			if (paused || playTime < 0f) return;
			if (delay > 0f) { delay -= Time.unscaledDeltaTime; return; }
			playTime += Time.unscaledDeltaTime;
			float len = clip != null ? clip.length : 0f;
			if (playTime >= len) { if (loop && len > 0f) playTime %= len; else playTime = -1f; }
		}
	}
}
