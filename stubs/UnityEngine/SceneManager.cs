// Stand-in for UnityEngine.SceneManagement: a scene is built by the builder the host registered
// for its name; loading one destroys the loaded scene's objects (not DontDestroyOnLoad ones).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }

		public bool IsValid() { return name != null; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pending;
		static AsyncOperation pendingOperation;
		static Scene active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded = delegate { };

		/// <summary>The host's builder for a scene name: creates its objects as the scene file would.</summary>
		public static void RegisterBuilder(string sceneName, Action builder) { builders[sceneName] = builder; }

		public static Scene GetActiveScene() { return active; }

		/// <summary>Loaded at the start of the next frame, as in Unity.</summary>
		public static void LoadScene(string sceneName)
		{
			if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has no builder");
			pending = sceneName;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			LoadScene(sceneName);
			return pendingOperation = new AsyncOperation();
		}

		/// <summary>Loads a scene now (the host's first scene).</summary>
		public static void LoadNow(string sceneName)
		{
			LoadScene(sceneName);
			LoadPendingScene();
		}

		internal static void LoadPendingScene()
		{
			if (pending == null) return;
			var name = pending;
			var operation = pendingOperation;
			pending = null;
			pendingOperation = null;
			foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
			{
				go.DestroyNow();
			}
			active = new Scene { name = name };
			PlayerLoop.sceneLoadTime = Time.time;
			builders[name]();
			if (operation != null) operation.Complete();
			sceneLoaded(active, LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			pending = null;
			pendingOperation = null;
			active = new Scene();
		}
	}
}
