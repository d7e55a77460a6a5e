// Stand-in for the Unity engine: the host's side of the engine (for the example and the tests only, never src/): frames, input, scenes, fields, log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Folders searched in order by Resources.Load; tests may Insert(0, theirOwnDir).
		public static List<string> ResourcePaths { get; } = new List<string>();
		// Every Debug.Log* line ("Warning: ", "Error: ", "Exception: " prefixes for the other levels); also printed to the console.
		public static event Action<string> Log;
		// Exceptions thrown by game code inside messages, coroutines and events (the engine logs them and goes on, as Unity does).
		public static List<Exception> Exceptions { get; } = new List<Exception>();

		// Hooks for the other stand-ins (tk2d, Localization): input handling at the start of a frame, cleanup on Reset.
		internal static event Action FrameInput, OnReset;
		internal static void RaiseFrameInput() => FrameInput?.Invoke();

		static EngineHost() { DefaultPaths(); }
		static void DefaultPaths() { ResourcePaths.Clear(); ResourcePaths.Add(Path.Combine(AppContext.BaseDirectory, "Resources")); }
		static string NewDataPath() => Path.Combine(Path.GetTempPath(), "enginehost-" + Guid.NewGuid().ToString("N"));

		// Destroys every object (OnDisable/OnDestroy run) and clears time, input, scenes, resources, PlayerPrefs (fresh empty persistentDataPath) and the screen (1024x768).
		public static void Reset()
		{
			EngineCore.ResetAll();
			OnReset?.Invoke();
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			Resources.Reset();
			DefaultPaths();
			Screen.SetResolution(1024, 768, true);
			Application.persistentDataPath = NewDataPath();
			PlayerPrefs.Reset();
			Exceptions.Clear();
		}

		public static void Frame(float dt = 1f / 30f) => EngineCore.Frame(dt);
		// Runs frames of dt until the given (unscaled) time has passed.
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4));
			for (int i = 0; i < frames; i++) Frame(dt);
		}

		// Mouse button 0 goes down at the screen point for one frame (which runs now) and comes up at the start of the next frame.
		public static void Tap(Vector2 screenPoint)
		{
			Input.Queue(() => Input.Press(0, screenPoint));
			Frame();
			Input.Queue(() => Input.Release(0));
		}

		// The mouse wheel turns by the given notches (Input.mouseScrollDelta.y) for one frame, which runs now.
		public static void Scroll(float notches)
		{
			Input.Queue(() => Input.mouseScrollDelta = new Vector2(0f, notches));
			Frame();
		}

		// Sets a (private, serialized) field the way a scene would; walks base classes; also auto-property backing fields and setters.
		public static void SetField(object target, string fieldName, object value)
		{
			if (!SetMember(target, fieldName, t => Convert(value, t))) throw new MissingFieldException(target.GetType().Name, fieldName);
		}
		// (Also used by Resources' prefab fields.) convert turns the value into the member's type.
		internal static bool SetMember(object target, string name, Func<Type, object> convert)
		{
			const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, bf) ?? t.GetField("<" + name + ">k__BackingField", bf);
				if (f != null) { f.SetValue(target, convert(f.FieldType)); return true; }
				var p = t.GetProperty(name, bf);
				if (p != null && p.CanWrite) { p.SetValue(target, convert(p.PropertyType)); return true; }
			}
			return false;
		}
		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (value is Component c && type == typeof(GameObject)) return c.gameObject;
			if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
			if (type.IsArray && value is System.Collections.IList list)
			{
				var a = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) a.SetValue(Convert(list[i], type.GetElementType()), i);
				return a;
			}
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		// Scenes are built in code: SceneManager.LoadSceneAsync(name) destroys what is not DontDestroyOnLoad, then runs the builder.
		public static void RegisterScene(string name, Action build) => SceneManager.builders[name] = build;
		// Loads a registered scene now (between frames).
		public static void LoadScene(string name) => SceneManager.LoadNow(name);

		// Sends OnApplicationQuit to the active behaviours, destroys every object and saves PlayerPrefs.
		public static void Quit() => EngineCore.Quit();

		internal static void WriteLog(LogType type, string text)
		{
			string line = type switch { LogType.Log => text, LogType.Warning => "Warning: " + text, LogType.Exception => "Exception: " + text, _ => "Error: " + text };
			Console.WriteLine(line);
			Log?.Invoke(line);
		}
	}
}
