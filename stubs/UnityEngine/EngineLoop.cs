// Stand-in for the Unity engine's player loop: starts the first scene and steps frames (stand-in-only API).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<(Object target, float time)> Destroys = new List<(Object, float)>();

		public static float FrameTime { get; set; } = 1f / 60f;
		public static event Action AfterFixedUpdate;
		public static event Action AfterUpdate;

		public static void Start(string firstScene) => SceneManager.LoadScene(firstScene);

		public static void Step(int frames)
		{
			for (var i = 0; i < frames; i++)
				Step();
		}

		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.unscaledTime += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			SceneManager.Progress();
			foreach (var b in Engine.Live.ToArray())
				EnsureStarted(b);
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.InFixedStep = true;
				Call("FixedUpdate");
				Time.InFixedStep = false;
				AfterFixedUpdate?.Invoke();
			}
			Call("Update");
			Coroutines.Tick(false);
			AfterUpdate?.Invoke();
			Call("LateUpdate");
			Coroutines.Tick(true);
			DestroyDue();
		}

		public static bool StepUntil(Func<bool> condition, int maxFrames)
		{
			for (var i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Step();
			}
			return condition();
		}

		// Start, then frames paced to real time until Application.Quit(). The player's pointer: each
		// line on standard input names a button, clicked once an active, interactable one has been on
		// screen for half a second (as a player's hand follows what it sees, after windows open).
		public static void Run(string firstScene)
		{
			var clicks = new ConcurrentQueue<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					clicks.Enqueue(line.Trim());
			}) { IsBackground = true }.Start();
			Start(firstScene);
			var clock = Stopwatch.StartNew();
			var next = 0.0;
			while (!Application.QuitRequested)
			{
				Step();
				ClickTyped(clicks);
				next += FrameTime;
				var wait = next - clock.Elapsed.TotalSeconds;
				if (wait > 0)
					Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		const float ClickDelay = 0.5f;
		static float _buttonSeenAt = -1f;

		static void ClickTyped(ConcurrentQueue<string> clicks)
		{
			if (!clicks.TryPeek(out var name))
				return;
			var button = Object.FindObjectsOfType<UI.Button>().FirstOrDefault(b => b.name == name && b.interactable && IsInteractable(b.transform));
			if (button == null)
			{
				_buttonSeenAt = -1f;
				return;
			}
			if (_buttonSeenAt < 0f)
				_buttonSeenAt = Time.unscaledTime;
			if (Time.unscaledTime - _buttonSeenAt < ClickDelay)
				return;
			_buttonSeenAt = -1f;
			clicks.TryDequeue(out _);
			Debug.Log("[Player] Click: " + name);
			button.onClick.Invoke();
		}

		static bool IsInteractable(Transform t) => t == null || (t.GetComponent<CanvasGroup>()?.interactable ?? true) && IsInteractable(t.parent);

		// Destroys every object and scene and clears time, caches, prefs in memory and the app's ownership (the hooks stay).
		public static void Reset()
		{
			foreach (var go in Engine.Objects.ToArray())
				if (go.transform.parent == null)
					Engine.DestroyNow(go);
			foreach (var so in Engine.Assets.ToArray())
				Engine.DestroyNow(so);
			Engine.Clear();
			Coroutines.Clear();
			Destroys.Clear();
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			InputSystem.Keyboard.Reset();
			Time.Reset();
			Application.QuitRequested = false;
			Application.isFocused = true;
			Steamworks.SteamAPI.IsAppOwned = false;
		}

		public static void SetApplicationFocus(bool hasFocus)
		{
			Application.isFocused = hasFocus;
			foreach (var b in Engine.Live.ToArray())
				if (b._live)
					Engine.Send(b, "OnApplicationFocus", hasFocus, true);
		}

		// Turns a hierarchy built inactive into a prefab asset: out of every scene, never updated, cloned by Instantiate.
		public static GameObject MakePrefab(GameObject root)
		{
			root.transform.SetParent(null, false);
			root.SetScene(null);
			foreach (var g in Engine.Preorder(root))
				g._isPrefab = true;
			root._activeSelf = true;
			return root;
		}

		internal static void QueueDestroy(Object target, float delay) => Destroys.Add((target, Time.time + delay));

		static void DestroyDue()
		{
			var due = Destroys.FindAll(d => d.time <= Time.time);
			Destroys.RemoveAll(d => d.time <= Time.time);
			foreach (var (target, _) in due)
				Engine.DestroyNow(target);
			Engine.Objects.RemoveAll(g => g._destroyed);
		}

		static void EnsureStarted(Behaviour b)
		{
			if (b._started || !b._live)
				return;
			b._started = true;
			Engine.Send(b, "Start");
		}

		static void Call(string message)
		{
			foreach (var b in Engine.Live.ToArray())
			{
				if (!b._live || !Engine.HasMethod(b.GetType(), message))
					continue;
				EnsureStarted(b);
				if (b._live)
					Engine.Send(b, message);
			}
		}
	}
}
