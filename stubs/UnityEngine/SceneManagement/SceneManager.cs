// Stand-in for the Unity engine's SceneManager and Scene: scenes built by registered builders, loaded and unloaded by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	internal sealed class SceneData
	{
		internal string Name;
		internal bool IsLoaded;
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData Data;

		internal Scene(SceneData data) { Data = data; }

		public string name => Data?.Name;
		public bool isLoaded => Data != null && Data.IsLoaded;
		public bool IsValid() => Data != null;

		public static bool operator ==(Scene a, Scene b) => a.Data == b.Data;
		public static bool operator !=(Scene a, Scene b) => a.Data != b.Data;
		public bool Equals(Scene other) => Data == other.Data;
		public override bool Equals(object obj) => obj is Scene s && Equals(s);
		public override int GetHashCode() => Data?.GetHashCode() ?? 0;
	}

	/// <summary>
	/// Unity's sceneLoaded, sceneUnloaded and activeSceneChanged events are not raised by this
	/// stub.
	/// </summary>
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		static readonly List<SceneData> Loaded = new List<SceneData>();
		static readonly List<(AsyncOperation operation, int frame, Action action)> Operations = new List<(AsyncOperation, int, Action)>();
		static SceneData _active;
		static SceneData _building;
		static SceneData _dontDestroy;

		internal static SceneData DontDestroyScene => _dontDestroy ??= new SceneData { Name = "DontDestroyOnLoad", IsLoaded = true };

		// New GameObjects belong to the scene being built, else to the active one.
		internal static SceneData SceneForNewObject()
		{
			if (_building != null)
				return _building;
			if (_active == null)
			{
				_active = new SceneData { Name = "Untitled", IsLoaded = true };
				Loaded.Add(_active);
			}
			return _active;
		}

		// Stand-in-only: lists a scene as the engine's build settings do; build makes its objects when it loads.
		public static void RegisterScene(string sceneName, Action build) => Builders[sceneName] = build;

		/// <summary>
		/// Unity finishes this load on the next frame and only logs an error for an unlisted scene;
		/// this stub throws, builds the scene at once and makes it active before returning.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!Builders.TryGetValue(sceneName, out var build))
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
			if (mode == LoadSceneMode.Single)
				foreach (var s in Loaded.ToArray())
					Unload(s);
			var scene = new SceneData { Name = sceneName, IsLoaded = true };
			Loaded.Add(scene);
			if (mode == LoadSceneMode.Single || _active == null)
				_active = scene;
			_building = scene;
			Engine.Suspend();
			try
			{
				build();
			}
			finally
			{
				_building = null;
				Engine.Resume();
			}
			if (mode == LoadSceneMode.Single)
				Time.LevelLoadTime = Time.time;
		}

		// Completes on a later frame (once allowSceneActivation is true), as the engine's loads do.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// Unity logs an error and returns null for an unlisted scene; this stub throws.
			if (!Builders.ContainsKey(sceneName))
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
			return Queue(() => LoadScene(sceneName, mode));
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

		/// <summary>
		/// Unity refuses to unload the last loaded scene; this stub unloads it and leaves no active
		/// scene.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var data = scene.Data;
			if (data == null || !data.IsLoaded)
				throw new ArgumentException("Scene to unload is invalid");
			return Queue(() => Unload(data));
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.Data == null || !scene.Data.IsLoaded)
				return false;
			_active = scene.Data;
			return true;
		}

		public static Scene GetActiveScene() => new Scene(_active);

		public static Scene GetSceneByName(string name) => new Scene(Loaded.Find(s => s.Name == name));

		static void Unload(SceneData scene)
		{
			foreach (var go in Engine.Objects.ToArray())
				if (go._scene == scene && go.transform.parent == null)
					Engine.DestroyNow(go);
			scene.IsLoaded = false;
			Loaded.Remove(scene);
			if (_active == scene)
				_active = Loaded.Count > 0 ? Loaded[0] : null;
		}

		static AsyncOperation Queue(Action action)
		{
			var operation = new AsyncOperation();
			Operations.Add((operation, Time.frameCount, action));
			return operation;
		}

		// Called once a frame: operations run in order, each on a frame after its request; a held activation holds the rest.
		internal static void Progress()
		{
			while (Operations.Count > 0)
			{
				var (operation, frame, action) = Operations[0];
				if (frame >= Time.frameCount)
					return;
				operation.progress = 0.9f;
				if (!operation.allowSceneActivation)
					return;
				Operations.RemoveAt(0);
				action();
				operation.Complete();
			}
		}

		internal static void Reset()
		{
			Builders.Clear();
			Loaded.Clear();
			Operations.Clear();
			_active = _building = _dontDestroy = null;
		}
	}
}
