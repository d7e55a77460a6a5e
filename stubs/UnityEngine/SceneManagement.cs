// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are built in code by builders the host registers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string m_Name;
		public string name => m_Name ?? "";
		public string path => m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity";
		public int buildIndex => m_Name == null ? -1 : SceneManager.builders.Keys.ToList().IndexOf(m_Name);
		public bool isLoaded => m_Name != null;
		public bool IsValid() => m_Name != null;
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects() => EngineCore.LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray();
		public static bool operator ==(Scene a, Scene b) => a.m_Name == b.m_Name;
		public static bool operator !=(Scene a, Scene b) => a.m_Name != b.m_Name;
		public override bool Equals(object o) => o is Scene s && s == this;
		public override int GetHashCode() => m_Name?.GetHashCode() ?? 0;
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string active;
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;
		public static int sceneCount => active == null ? 0 : 1;
		public static int sceneCountInBuildSettings => builders.Count;

		public static Scene GetActiveScene() => new Scene { m_Name = active };
		public static Scene GetSceneByName(string name) => new Scene { m_Name = name == active ? active : null };
		// Like Unity, the scene is built at the end of the frame (or at the start of the next frame when called between frames).
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) { if (Check(sceneName)) pending.Add((sceneName, mode, null)); }
		public static void LoadScene(int sceneBuildIndex) => LoadScene(builders.Keys.ElementAtOrDefault(sceneBuildIndex) ?? "#" + sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Check(sceneName)) return null;
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}
		static bool Check(string name)
		{
			if (name != null && builders.ContainsKey(name)) return true;
			Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var (name, mode, op) = pending[0];
				pending.RemoveAt(0);
				if (op != null && !op.allowSceneActivation) { op.progress = 0.9f; op.onActivate = () => { LoadNow(name, mode); op.Complete(); }; continue; }
				LoadNow(name, mode);
				op?.Complete();
			}
		}
		internal static void LoadNow(string name, LoadSceneMode mode)
		{
			var old = GetActiveScene();
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in EngineCore.LiveObjects().ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) EngineCore.DestroyNow(go);
				EngineCore.Compact();
				if (old.isLoaded) sceneUnloaded?.Invoke(old);
				active = name;
				Time.levelLoadTime = Time.time;
				activeSceneChanged?.Invoke(old, GetActiveScene());
			}
			builders[name]();
			sceneLoaded?.Invoke(new Scene { m_Name = name }, mode);
		}
		internal static void Reset() { builders.Clear(); pending.Clear(); active = null; sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
	}
}
