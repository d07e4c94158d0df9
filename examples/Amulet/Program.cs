/*
 * Runs a small engine demo. A game manager with no key input and a console camera is set up, and
 * two ball colliders are updated and physics-stepped for five frames while their contacts print.
 * Then one character map feeds both a flow field and an A* search from S to T. Last, an island
 * generator fills a 48 by 16 tile array that prints as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amulet.Extended.Generation;
using Amulet.Extended.Pathfinding.AStar2D;
using Amulet.Extended.Pathfinding.FlowField2D;
using Amulet.Input;
using Amulet.Physics2D;

namespace Amulet.Example
{
	/// <summary>
	/// Runs a few frames of a ball rolling past a post, then finds paths on a small walled map and
	/// draws an island, printing what each produced.
	/// </summary>
	public static class Program
	{
		private enum Mode { Play }

		/// <summary>
		/// Reports every key as up, so no input action can fire.
		/// </summary>
		private sealed class NoKeys : IInputPoller
		{
			public bool GetKeyStatus(KeyCode keyCode) => false;
		}

		private sealed class PrintCamera : ICameraManager
		{
			public void SetPosition(Vector2f pos) => Console.WriteLine($"  camera follows to {Show(pos)}");
		}

		private sealed class OneLayer : ICollisionMatrix
		{
			public int[] GetMasks() => new[] { 0b1 };
		}

		private sealed class ExampleGameManager : BaseGameManager
		{
			public ExampleGameManager() : base(new NoKeys(), new PrintCamera()) { }

			/// <summary>
			/// Play is the only mode, and it maps to an empty action list.
			/// </summary>
			protected override InputMap CreateInputMap() =>
				new(new Dictionary<Enum, List<InputAction>> { [Mode.Play] = new() });

			public override BaseGameManager Init()
			{
				base.Init();
				ServiceLocator.Current.Get<InputManager>().SetCurrentGameMode(Mode.Play);
				return this;
			}

			public void Follow(GameObject target) => _camera.Follow(target);
		}

		private sealed class Ball : GameObject
		{
			private readonly string _name;
			private readonly Vector2f _velocity;

			public Ball(string name, Transform transform, Vector2f velocity, bool isStatic)
				: base(transform, new Circle2D(new ColliderParams(transform) { IsStatic = isStatic }, 1f))
			{
				_name = name;
				_velocity = velocity;
				// Only Ball objects are created here, so the casts of the other collider's object
				// to Ball hold.
				Collider.OnCollisionEnter += other => Console.WriteLine($"  {_name} hits {((Ball)other.GameObject)._name}");
				Collider.OnCollisionExit += other => Console.WriteLine($"  {_name} leaves {((Ball)other.GameObject)._name}");
			}

			/// <summary>
			/// Moves by velocity times Time.DeltaTime each update, so the post's zero velocity
			/// leaves it in place.
			/// </summary>
			public override void Update() => Transform.Position += _velocity * Time.DeltaTime;
		}

		private static readonly string[] Map =
		{
			"S..#....",
			"...#.##.",
			"...#..#T",
			"......#.",
			"........",
		};

		public static void Main()
		{
			using var game = new ExampleGameManager().Init();
			var ball = new Ball("ball", new Transform(new Vector2f(0, 0)), new Vector2f(2, 0), false);
			new Ball("post", new Transform(new Vector2f(3, 0.25f)), new Vector2f(0, 0), true);
			((ExampleGameManager)game).Follow(ball);
			new CircleCollisionHandler(new OneLayer());

			for (var frame = 1; frame <= 5; frame++)
			{
				Console.WriteLine($"frame {frame}");
				game.Update(0.5);
				game.PhysicsUpdate();
			}
			Console.WriteLine($"ball ends at {Show(ball.Transform.Position)}");

			var size = new Vector2i(Map[0].Length, Map.Length);
			var cells = Map.SelectMany(row => row).ToArray();
			// Find turns a character's flat index into a cell: S at index 0 gives (0,0), and T at
			// index 23 gives (23 % 8, 23 / 8) = (7,2).
			var start = Find('S');
			var target = Find('T');

			var flowField = new FlowField(size, cells.Select(c => (byte)(c == '#' ? 1 : 0)).ToArray(), 1);
			flowField.CreatePath(target);
			// The walk starts at S, and the count check in the loop stops it after at most
			// cells.Length steps even if the field leads round in a loop.
			var flowPath = new List<Vector2i> { start };
			while (flowPath.Count <= cells.Length && flowField.GetNextPoint(flowPath[^1], out var next)) flowPath.Add(next);
			Console.WriteLine("flow field: " + string.Join(" ", flowPath.Select(Show)));

			// Here walls become 0 and open cells 1, the reverse of the bytes given to the flow
			// field.
			var grid = new WorldGrid<int>(cells.Select(c => c == '#' ? 0 : 1).ToArray(), size.x, size.y);
			Console.WriteLine("A*:         " + string.Join(" ", new PathFinder(grid).FindPath(start, target).Select(Show)));

			var island = new int[48 * 16];
			new IslandGenerator(new IslandGeneratorSettings
			{
				GridSizeX = 48, GridSizeY = 16, IslandSizeX = 48, IslandSizeY = 16, Seed = 42,
				NoiseGenerator = new FastNoiseLiteGenerator(42),
			}).Generate(ref island);
			Console.WriteLine("island (seed 42):");
			// Row y is the slice starting at index y * 48, and tiles equal to 1 print as # while
			// all others print as ~.
			for (var y = 0; y < 16; y++)
				Console.WriteLine("  " + string.Concat(island.Skip(y * 48).Take(48).Select(tile => tile == 1 ? '#' : '~')));

			Vector2i Find(char c) => new(Array.IndexOf(cells, c) % size.x, Array.IndexOf(cells, c) / size.x);
		}

		private static string Show(Vector2f v) => $"({v.x:0.##}, {v.y:0.##})";

		private static string Show(Vector2i v) => $"({v.x},{v.y})";
	}
}
