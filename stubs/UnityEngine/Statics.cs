// Stand-in for the Unity engine: Time, Random, Debug, LayerMask (the project's layers), Input, Screen, Application, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; deltaTime = dt * timeScale;
			unscaledTime += dt; time += deltaTime;
		}
		internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = 0f; frameCount = 0; }
	}

	// Xorshift128, seeded the way Unity seeds it, so InitState(seed) repeats the sequence.
	public static class Random
	{
		static uint s0, s1, s2, s3;
		static Random() { InitState(Environment.TickCount); }
		public static void InitState(int seed)
		{
			s0 = (uint)seed; s1 = s0 * 1812433253u + 1u; s2 = s1 * 1812433253u + 1u; s3 = s2 * 1812433253u + 1u;
		}
		static uint Next()
		{
			uint t = s0 ^ (s0 << 11); s0 = s1; s1 = s2; s2 = s3;
			return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
		}
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			long range = (long)max - min;
			return range > 0 ? (int)(min + (long)(Next() % (ulong)range)) : (int)(min - (long)(Next() % (ulong)(-range)));
		}
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(LogType type, object message) => EngineHost.WriteLog(type, message?.ToString() ?? "Null");
		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		/// <summary>
		/// Unlike Unity, which only logs the exception, this stub also adds it to
		/// EngineHost.Exceptions. The test classes assert that list empty in Dispose, so any
		/// exception game code reports this way fails the running test.
		/// </summary>
		public static void LogException(Exception exception) { EngineHost.Exceptions.Add(exception); Write(LogType.Exception, exception); }
	}

	public struct LayerMask
	{
		// The project's layers (Project Settings > Tags and Layers), by index.
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UI2", "UI3", "UI4", "Overlay" };
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName);
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// Input: the host feeds it (EngineHost.Tap and friends queue changes that apply at the start of the next frame).
	public static class Input
	{
		internal static readonly bool[] held = new bool[3], down = new bool[3];
		internal static readonly List<Touch> touchList = new List<Touch>();
		static readonly List<Action> queued = new List<Action>();
		public static Vector3 mousePosition { get; internal set; }
		public static Vector2 mouseScrollDelta { get; internal set; }
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
		public static int touchCount => touchList.Count;
		public static Touch GetTouch(int index) => touchList[index];

		// Host side: changes queued now apply at the start of the next frame; "down" lasts one frame.
		internal static void Queue(Action change) => queued.Add(change);
		internal static void BeginFrame() { var q = queued.ToArray(); queued.Clear(); foreach (var a in q) a(); }
		internal static void EndFrame() { mouseScrollDelta = Vector2.zero; Array.Clear(down, 0, 3); }
		internal static void Press(int button, Vector3 position) { mousePosition = position; if (!held[button]) { held[button] = true; down[button] = true; } }
		internal static void Release(int button) => held[button] = false;
		internal static void Reset() { queued.Clear(); EndFrame(); Array.Clear(held, 0, 3); touchList.Clear(); mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		/// <summary>
		/// The fullscreen argument is ignored here, and the new size applies at once, so
		/// Screen.width and Screen.height change immediately.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class Application
	{
		// Outside tests (EngineHost.Reset gives each a fresh temp folder) saves persist between runs, as on a device.
		public static string persistentDataPath { get; internal set; } = DefaultDataPath();
		static string DefaultDataPath() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "DefaultCompany", "Game");
	}

	// PlayerPrefs: kept in memory and written as JSON to <persistentDataPath>/PlayerPrefs.json on Save (and on quit).
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
					{
						var v = p.Value;
						prefs[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString() : v.TryGetInt32(out int i) && !v.GetRawText().Contains('.') ? (object)i : (float)v.GetDouble();
					}
				return prefs;
			}
		}
		internal static void Reset() => prefs = null;
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetFloat(string key, float value) => Prefs[key] = value;
		public static void SetString(string key, string value) => Prefs[key] = value ?? "";
		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void Save()
		{
			if (prefs == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			using var file = File.Create(FilePath);
			using var w = new Utf8JsonWriter(file, new JsonWriterOptions { Indented = true });
			w.WriteStartObject();
			foreach (var kv in prefs)
			{
				w.WritePropertyName(kv.Key);
				if (kv.Value is string s) w.WriteStringValue(s);
				else if (kv.Value is int i) w.WriteNumberValue(i);
				else
				{
					// Floats always carry a decimal point, so they read back as floats, not ints.
					var f = ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
					w.WriteRawValue(f.Contains('.') || f.Contains('E') ? f : f + ".0");
				}
			}
			w.WriteEndObject();
		}
	}
}
