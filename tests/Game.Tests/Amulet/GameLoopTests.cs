/*
 * Drives a test game manager frame by frame, with a fake key poller and a camera that records
 * every position it is given. The tests cover object lifecycle and time scale, which object the
 * camera follows, and whether the F10 action fires on a press rather than while the key is held.
 * Time.TimeScale and InputManager.OnAction are static, so each test puts them back before it
 * asserts.
 */
namespace AmuletTests;

using System;
using System.Collections.Generic;
using Amulet;
using Amulet.Input;
using Xunit;

public class GameLoopTests
{
	private enum Mode { Play }
	private enum Act { Toggle }

	private sealed class Keys : IInputPoller
	{
		public bool IsF10Down;
		public bool GetKeyStatus(KeyCode keyCode) => keyCode == KeyCode.F10 && IsF10Down;
	}

	private sealed class Lens : ICameraManager
	{
		public readonly List<Vector2f> Shots = new();
		public void SetPosition(Vector2f pos) => Shots.Add(pos);
	}

	private sealed class TestGameManager : BaseGameManager
	{
		public TestGameManager(IInputPoller inputPoller, Lens lens = null) : base(inputPoller, lens ?? new Lens()) { }

		public void Follow(GameObject target) => _camera.Follow(target);

		protected override InputMap CreateInputMap() => new(new Dictionary<Enum, List<InputAction>>
		{
			[Mode.Play] = new() { new InputAction(Act.Toggle, new List<InputEvent> { new() { Device = InputDevice.Keyboard, KeyCode = KeyCode.F10, TargetKeyStatus = KeyStatus.Pressed } }) }
		});

		public override BaseGameManager Init()
		{
			base.Init();
			ServiceLocator.Current.Get<InputManager>().SetCurrentGameMode(Mode.Play);
			return this;
		}
	}

	private sealed class Counter : Component
	{
		public int Inits, Updates, Destroys;
		public override void Init() => Inits++;
		public override void Update() => Updates++;
		public override void Destroy() => Destroys++;
	}

	private sealed class Mover : GameObject
	{
		public Vector2f Step = new(1, 0);
		public Mover(params Component[] components) : base(components) { }
		public override void Update() => Transform.Position += Step;
	}

	[Fact]
	public void FramesInitUpdateAndDestroyObjectsWithTheirComponents()
	{
		using var game = new TestGameManager(new Keys()).Init();
		var counter = new Counter();
		var mover = new Mover(new Transform(), counter);
		var moves = new List<Vector2f>();
		mover.Transform.OnPositionChanged += moves.Add;
		Time.TimeScale = 0.5f;

		// Three frames at time scale 0.5 each move the mover one whole unit, so the moves happen
		// once per frame and are not scaled by time.
		for (var i = 0; i < 3; i++) game.Update(0.1);
		mover.Destroy();
		// This frame runs after Destroy. The counter gets one Destroy and no fourth Update, and
		// the mover ends inactive.
		game.Update(0.1);
		// Restored before the asserts, so a failing assert cannot leave the static scale at 0.5
		// for later tests. DeltaTime still reads the last frame's 0.1 × 0.5 = 0.05.
		Time.TimeScale = 1f;

		Assert.Equal((1, 3, 1), (counter.Inits, counter.Updates, counter.Destroys));
		Assert.Equal(new[] { new Vector2f(1, 0), new Vector2f(2, 0), new Vector2f(3, 0) }, moves);
		Assert.Equal(0.05f, Time.DeltaTime, 5);
		Assert.False(mover.IsActive());
	}

	[Fact]
	public void CameraFollowsOnlyTheLatestObjectAndEachOfItsMoves()
	{
		var lens = new Lens();
		var game = new TestGameManager(new Keys(), lens);
		using var _ = game.Init();
		var first = new Mover(new Transform());
		var second = new Mover(new Transform()) { Step = new Vector2f(0, 0) };

		game.Follow(first);
		game.Update(0.1);
		game.Follow(second);
		// Set here, then set again to the same value by the object's own Update in the frame.
		second.Transform.Position = new Vector2f(5, 5);
		game.Update(0.1);
		first.Destroy();
		second.Destroy();

		// No shot is taken for either Follow call. None is taken for first's move to (2, 0) after
		// the switch, and none when second's Update sets the same (5, 5) again.
		Assert.Equal(new[] { new Vector2f(1, 0), new Vector2f(5, 5) }, lens.Shots);
	}

	[Fact]
	public void InputMapFiresTheActionOnceWhenItsKeyIsPressed()
	{
		var keys = new Keys();
		using var game = new TestGameManager(keys).Init();
		var fired = new List<Enum>();
		Action<Enum, InputEvent> onAction = (action, _) => fired.Add(action);
		InputManager.OnAction += onAction;

		// Key states per frame: the action fires on the two frames where F10 goes down (the second
		// and the fifth), not on the frame where it stays held.
		foreach (var isDown in new[] { false, true, true, false, true })
		{
			keys.IsF10Down = isDown;
			game.Update(0.1);
		}
		InputManager.OnAction -= onAction;

		Assert.Equal(new Enum[] { Act.Toggle, Act.Toggle }, fired);
	}
}
