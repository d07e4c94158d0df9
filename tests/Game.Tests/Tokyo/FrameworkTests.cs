/*
 * Exercises the Tokyo command framework, the lerp and the scene-bound singleton on an engine that
 * the tests step frame by frame. The constructor resets the loop and starts it in an empty root
 * scene before every test. Each test builds commands that write to the shared _log. The Queue
 * helper appends a handler that logs "done" or "terminated" when the queue ends. Each assertion
 * then checks how those entries interleave after a given number of steps.
 */
namespace TokyoTests;

using System.Collections.Generic;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The Tokyo framework on the stepped engine: one frame is EngineLoop.FrameTime (1/60 s).
public class FrameworkTests
{
	/// <summary>
	/// An empty singleton component that the "game" scene creates, so that Instance() can be
	/// checked across an unload and a reload.
	/// </summary>
	private sealed class Manager : MBSingleton<Manager> { }

	// Logs its name when run and completes at once, or only when told to.
	private sealed class Mark : BaseCommand
	{
		private readonly List<string> _log;
		private readonly string _name;
		/// <summary>
		/// When false, the command stays running after ExecInternal until the test calls
		/// NotifyComplete itself.
		/// </summary>
		private readonly bool _isInstant;

		public Mark(List<string> log, string name, bool isInstant = true)
		{
			_log = log;
			_name = name;
			_isInstant = isInstant;
		}

		protected override void ExecInternal()
		{
			_log.Add(_name);
			if (_isInstant)
				NotifyComplete();
		}
	}

	/// <summary>
	/// xUnit builds a new class instance for every test, so each test starts with an empty log.
	/// </summary>
	private readonly List<string> _log = new();

	/// <summary>
	/// Reset clears the loop before anything else. The root scene must be registered before Start
	/// names it, and the scene test switches back to it later.
	/// </summary>
	public FrameworkTests()
	{
		EngineLoop.Reset();
		SceneManager.RegisterScene("_root", () => { });
		EngineLoop.Start("_root");
	}

	private QueueCommand Queue(params ICommand[] commands)
	{
		var queue = new QueueCommand();
		foreach (var command in commands)
			queue.Add(command);
		// Added after the commands, so "done" or "terminated" is logged only once the whole queue
		// has ended.
		queue.AddCompleteHandler(c => _log.Add(c.Terminated ? "terminated" : "done"));
		return queue;
	}

	[Fact]
	public void QueueRunsInOrderAndRunsAgainAfterRefill()
	{
		// The 0.1 s delay lasts 6 frames. After 3 steps only "a" has run, and the list still holds
		// the delay and "b", because "a" has already left it.
		var queue = Queue(new Mark(_log, "a"), new DelayCommand(0.1f), new Mark(_log, "b"));
		queue.Execute();
		EngineLoop.Step(3);
		Assert.Equal(new[] { "a" }, _log);
		Assert.Equal(2, queue.GetCommandsList().Count);

		// 3 + 5 = 8 frames is past the 6 the delay needs, so "b" runs and the queue ends.
		EngineLoop.Step(5);
		Assert.Equal(new[] { "a", "b", "done" }, _log);

		// A finished queue takes new commands and runs again. An instant command completes inside
		// Execute, with no stepping.
		queue.Add(new Mark(_log, "c"));
		queue.Execute();
		Assert.Equal(new[] { "a", "b", "done", "c", "done" }, _log);
	}

	[Fact]
	public void TerminationStopsTheRestOfAQueueAndALateCompletionIsIgnored()
	{
		var held = new Mark(_log, "held", isInstant: false);
		held.AddCompleteHandler(_ => _log.Add("held ended"));
		// The empty ParallelCommand completes at once, so Execute leaves the queue waiting on
		// "held".
		var queue = Queue(new ParallelCommand(), held, new Mark(_log, "after"));
		queue.Execute();
		queue.TerminateCommand();
		held.NotifyComplete();

		Assert.True(held.Terminated);
		Assert.Empty(queue.GetCommandsList());
		// Terminating runs the complete handler of "held" before the queue's own. "after" never
		// runs, and the later NotifyComplete adds nothing.
		Assert.Equal(new[] { "held", "held ended", "terminated" }, _log);
	}

	[Fact]
	public void ParallelCompletesAfterItsLastChild()
	{
		var first = new Mark(_log, "first", isInstant: false);
		var last = new Mark(_log, "last", isInstant: false);
		var parallel = new ParallelCommand();
		parallel.Add(first);
		parallel.Add(last);
		Queue(parallel, new Mark(_log, "next")).Execute();

		// One child done is not enough: "next" must not run yet.
		first.NotifyComplete();
		Assert.Equal(new[] { "first", "last" }, _log);
		last.NotifyComplete();
		Assert.Equal(new[] { "first", "last", "next", "done" }, _log);
	}

	[Fact]
	public void DelayCountsGameTimeUnlessItIgnoresTimescale()
	{
		// At half time scale, a scaled 0.1 s delay needs 12 frames and an unscaled one needs 6. So
		// nothing ends after 4 frames, the unscaled queue ends by frame 8, and the scaled one ends
		// by frame 15.
		Time.timeScale = 0.5f;
		Queue(new DelayCommand(0.1f), new Mark(_log, "scaled")).Execute();
		Queue(new DelayCommand(0.1f, true), new Mark(_log, "unscaled")).Execute();

		EngineLoop.Step(4);
		Assert.Empty(_log);
		EngineLoop.Step(4);
		Assert.Equal(new[] { "unscaled", "done" }, _log);
		EngineLoop.Step(7);
		Assert.Equal(new[] { "unscaled", "done", "scaled", "done" }, _log);
	}

	[Fact]
	public void LerpReachesItsEndValueOnceAndStopGivesNoEnd()
	{
		// Goes from 2 to 4 over 6 frames. After 3 frames it is strictly between the ends, as the
		// InRange bounds check.
		var lerp = new TokyoLerp(2f, 4f, 0.1f, EaseType.InOutCubic);
		lerp.OnLerpEnd += l => _log.Add("end " + l.Value);
		var stopped = new TokyoLerp(0.1f);
		stopped.OnLerpEnd += _ => _log.Add("stopped end");
		// With zero duration, the lerp sends one update at Value 1, then its end. Both come before
		// the 0.1 s lerp ends, which explains the log order.
		var instant = new TokyoLerp(0f);
		instant.OnLerpUpdate += l => _log.Add("instant " + l.Value);
		instant.OnLerpEnd += _ => _log.Add("instant end");

		EngineLoop.Step(3);
		Assert.InRange(lerp.Value, 2.01f, 3.99f);
		// A stopped lerp counts as ended but never fires OnLerpEnd.
		stopped.Stop();
		EngineLoop.Step(20);

		Assert.Equal(new[] { "instant 1", "instant end", "end 4" }, _log);
		Assert.True(lerp.IsEnded && stopped.IsEnded);
	}

	[Fact]
	public void InstanceFindsTheSingletonOfAReloadedScene()
	{
		SceneManager.RegisterScene("game", () => new GameObject("manager").AddComponent<Manager>());
		var queue = Queue(new AsyncLoadSceneCommand("game"), new SetActiveSceneCommand("game"));
		queue.Execute();
		// The first "done" marks the load and the activation of "game", within 30 frames.
		Assert.True(EngineLoop.StepUntil(() => _log.Count == 1, 30));
		Manager first = Manager.Instance();
		Assert.True(first != null);

		queue.Add(new SetActiveSceneCommand("_root"));
		queue.Add(new UnloadSceneCommand("game"));
		queue.Add(new AsyncLoadSceneCommand("game"));
		queue.Add(new SetActiveSceneCommand("game"));
		queue.Execute();
		Assert.True(EngineLoop.StepUntil(() => _log.Count == 2, 30));

		// Unity's == reports a destroyed component as null, so the first Manager died with the
		// unloaded scene. Instance() then finds the one from the reload.
		Assert.True(first == null);
		Assert.True(Manager.Instance() != null);
		Assert.True(SceneManager.GetSceneByName("_root").isLoaded);
		Assert.Equal("game", SceneManager.GetActiveScene().name);
	}
}
