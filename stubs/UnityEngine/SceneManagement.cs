// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are built in code by builders the host registers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();

		// Like Unity, the scene is built at the end of the frame (or at the start of the next frame when called between frames).
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (sceneName == null || !builders.ContainsKey(sceneName))
			{
				Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			pending.Add((sceneName, op));
			return op;
		}

		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var (name, op) = pending[0];
				pending.RemoveAt(0);
				LoadNow(name);
				op.isDone = true;
			}
		}
		// Destroys what is not DontDestroyOnLoad, then runs the scene's builder.
		internal static void LoadNow(string name)
		{
			foreach (var go in EngineCore.LiveObjects().ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) EngineCore.DestroyNow(go);
			EngineCore.Compact();
			builders[name]();
		}
		internal static void Reset() { builders.Clear(); pending.Clear(); }
	}
}
