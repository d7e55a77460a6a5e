// Stand-in for the Unity engine: Time, Random, Debug, LayerMask (the project's layers), Input, Screen, Application, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime => deltaTime;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		internal static float levelLoadTime;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; deltaTime = dt * timeScale;
			unscaledTime += dt; realtimeSinceStartup += dt; time += deltaTime;
		}
		internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f; frameCount = 0; }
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
		public struct State { internal uint s0, s1, s2, s3; }
		public static State state { get => new State { s0 = s0, s1 = s1, s2 = s2, s3 = s3 }; set { s0 = value.s0; s1 = value.s1; s2 = value.s2; s3 = value.s3; } }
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
		public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 onUnitSphere { get { float z = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - z * z); return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z); } }
		public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild => false;
		static void Write(LogType type, object message)
		{
			string text = message is Object o && o == null && !ReferenceEquals(o, null) ? "null" : message?.ToString() ?? "Null";
			EngineHost.WriteLog(type, text);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogException(Exception exception) { EngineHost.Exceptions.Add(exception); Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void Break() { }
	}

	public struct LayerMask
	{
		// The project's layers (Project Settings > Tags and Layers), by index.
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UI2", "UI3", "UI4", "Overlay" };
		int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < layers.Length ? layers[layer] : "";
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Input: the host feeds it (EngineHost.Tap and friends queue changes that apply at the start of the next frame).
	public static class Input
	{
		internal static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly List<Touch> touchList = new List<Touch>();
		static readonly List<Action> queued = new List<Action>();
		public static Vector3 mousePosition { get; internal set; }
		public static Vector2 mouseScrollDelta { get; internal set; }
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && up[button];
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
		public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		public static bool anyKey => keysHeld.Count > 0 || held.Any(b => b);
		public static bool anyKeyDown => keysDown.Count > 0 || down.Any(b => b);
		public static int touchCount => touchList.Count;
		public static Touch GetTouch(int index) => touchList[index];
		public static Touch[] touches => touchList.ToArray();
		public static bool touchSupported => false;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool mousePresent => true;

		// Host side: changes queued now apply at the start of the next frame; "down"/"up" last one frame.
		internal static void Queue(Action change) => queued.Add(change);
		internal static void BeginFrame() { var q = queued.ToArray(); queued.Clear(); foreach (var a in q) a(); }
		internal static void EndFrame() { mouseScrollDelta = Vector2.zero; Array.Clear(down, 0, 3); Array.Clear(up, 0, 3); keysDown.Clear(); keysUp.Clear(); }
		internal static void Press(int button, Vector3 position) { mousePosition = position; if (!held[button]) { held[button] = true; down[button] = true; } }
		internal static void Release(int button) { if (held[button]) { held[button] = false; up[button] = true; } }
		internal static void Reset() { queued.Clear(); EndFrame(); Array.Clear(held, 0, 3); keysHeld.Clear(); touchList.Clear(); mousePosition = Vector3.zero; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static float dpi => 160f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// Outside tests (EngineHost.Reset gives each a fresh temp folder) saves persist between runs, as on a device.
		public static string persistentDataPath { get; internal set; } = DefaultDataPath();
		static string DefaultDataPath()
		{
			var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			return Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "unity3d", companyName, productName);
		}
		public static string companyName => "DefaultCompany";
		public static string temporaryCachePath => Path.GetTempPath();
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => false;
		public static bool isFocused => true;
		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
		public static string version => "1.0";
		public static string productName => "Game";
		public static string unityVersion => "stand-in";
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		internal static bool quitRequested;
		public static void Quit() { quitRequested = true; }
		public static void OpenURL(string url) { }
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
		public static void DeleteKey(string key) => Prefs.Remove(key);
		public static void DeleteAll() => Prefs.Clear();
		public static void Save()
		{
			if (prefs == null || Application.persistentDataPath == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs.ToDictionary(k => k.Key, k => k.Value is float f ? (object)new FloatBox(f) : k.Value), new JsonSerializerOptions { WriteIndented = true, Converters = { new FloatBoxConverter() } }));
		}
		sealed class FloatBox { public readonly float v; public FloatBox(float v) { this.v = v; } }
		sealed class FloatBoxConverter : System.Text.Json.Serialization.JsonConverter<FloatBox>
		{
			public override FloatBox Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => new FloatBox((float)r.GetDouble());
			// Floats always carry a decimal point, so they read back as floats, not ints.
			public override void Write(Utf8JsonWriter w, FloatBox f, JsonSerializerOptions o) { var s = f.v.ToString("R", System.Globalization.CultureInfo.InvariantCulture); w.WriteRawValue(s.Contains('.') || s.Contains('E') ? s : s + ".0"); }
		}
	}
}
