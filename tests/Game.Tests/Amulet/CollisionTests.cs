/*
 * Puts circles on numbered layers, runs one object update and one physics pass under a chosen
 * layer mask, and asserts which circles reported entering each other and where each one ended.
 * Dispose, which xUnit runs after each test, destroys the handler and every ball, since the
 * managers are reached only through static calls.
 */
namespace AmuletTests;

using System;
using System.Collections.Generic;
using Amulet;
using Amulet.Physics2D;
using Xunit;

public class CollisionTests : IDisposable
{
	private sealed class Masks : ICollisionMatrix
	{
		private readonly int[] _masks;
		public Masks(params int[] masks) => _masks = masks;
		public int[] GetMasks() => _masks;
	}

	private sealed class Ball : GameObject
	{
		public readonly List<Collider2D> Entered = new();

		public Ball(Transform transform, int layer, bool isStatic)
			: base(transform, new Circle2D(new ColliderParams(transform) { LayerID = layer, IsStatic = isStatic }, 2f))
		{
			Collider.OnCollisionEnter += Entered.Add;
		}
	}

	private readonly List<Ball> _balls = new();
	private CircleCollisionHandler _handler;

	private Ball AddBall(float x, float y, int layer, bool isStatic = false)
	{
		var ball = new Ball(new Transform(new Vector2f(x, y)), layer, isStatic);
		_balls.Add(ball);
		return ball;
	}

	private void Step(params int[] masks)
	{
		_handler = new CircleCollisionHandler(new Masks(masks));
		// One manager update and then one physics pass, so every assertion sees the outcome of a
		// single pass.
		GameObjectsManager.Update();
		CollisionManager.PhysicsUpdate();
	}

	public void Dispose()
	{
		_handler?.Destroy();
		_balls.ForEach(ball => ball.Destroy());
		GameObjectsManager.Update();
	}

	[Fact]
	public void OverlappingCirclesOnMaskedLayersCollideAndPushApart()
	{
		var wall = AddBall(0, 0, layer: 0, isStatic: true);
		var ball = AddBall(1, 0, layer: 1);
		var ghost = AddBall(0, 0.5f, layer: 2);

		// With mask 0b011, the layer-0 wall and the layer-1 ball collide. The layer-2 ghost
		// overlaps the wall yet reports nothing. The static wall stays put, so the ball alone
		// moves, from x 1 to x 2.
		Step(0b011);

		Assert.Equal(new Collider2D[] { ball.Collider }, wall.Entered);
		Assert.Equal(new Collider2D[] { wall.Collider }, ball.Entered);
		Assert.Empty(ghost.Entered);
		Assert.Equal(new Vector2f(0, 0), wall.Transform.Position);
		Assert.Equal(new Vector2f(2, 0), ball.Transform.Position);
		Assert.Equal(new Vector2f(0, 0.5f), ghost.Transform.Position);
	}

	[Fact]
	public void CirclesOnTheSameLayerTestTheirOwnLayerBit()
	{
		var a = AddBall(0, 0, layer: 1);
		var b = AddBall(1, 0, layer: 1);

		// Only bit 1 is set, which matches both circles' layer. Both circles can move, so only
		// their final distance is checked.
		Step(0b010);

		Assert.Equal(new Collider2D[] { b.Collider }, a.Entered);
		Assert.Equal(2f, Vector2f.Distance(a.Transform.Position, b.Transform.Position), 4);
	}
}
