// Stand-in for the Unity engine: AudioClip (a name and a length) and AudioSource (playback state only: nothing is heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 1;
		public int samples => (int)(length * frequency);
		public bool loadInBackground => false;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// isPlaying follows the clip's length in unscaled time (times pitch); loops keep playing until Stop.
	public sealed class AudioSource : Behaviour, IEngineTick
	{
		[NonSerialized] float playTime = -1f, delay;
		[NonSerialized] bool paused;
		[NonSerialized] readonly List<float> oneShots = new List<float>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float spatialBlend { get; set; }
		public float panStereo { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool isPlaying => !paused && ((playTime >= 0f && delay <= 0f) || oneShots.Count > 0);
		public float time { get => Mathf.Max(0f, playTime); set { if (playTime >= 0f) playTime = value; } }

		public void Play() { if (clip == null) return; playTime = 0f; delay = 0f; paused = false; }
		public void Play(ulong delaySamples) { Play(); delay = clip != null && clip.frequency > 0 ? (float)delaySamples / clip.frequency : 0f; }
		public void PlayDelayed(float seconds) { Play(); delay = seconds; }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip.length); }
		public void Stop() { playTime = -1f; delay = 0f; paused = false; oneShots.Clear(); }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var src = go.AddComponent<AudioSource>();
			src.clip = clip; src.volume = volume; src.Play();
			Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		internal override void OnEngineActivate() { if (playOnAwake && clip != null && enabled) Play(); }
		internal override void OnEngineDeactivate() => Stop();
		internal override void OnEnabledChanged(bool value) { if (value) OnEngineActivate(); else Stop(); }
		void IEngineTick.EngineTick()
		{
			if (paused) return;
			float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
			for (int i = oneShots.Count - 1; i >= 0; i--) { oneShots[i] -= dt; if (oneShots[i] <= 0f) oneShots.RemoveAt(i); }
			if (playTime < 0f) return;
			if (delay > 0f) { delay -= Time.unscaledDeltaTime; return; }
			playTime += dt;
			float len = clip != null ? clip.length : 0f;
			if (playTime >= len) { if (loop && len > 0f) playTime %= len; else playTime = -1f; }
		}
	}
}
