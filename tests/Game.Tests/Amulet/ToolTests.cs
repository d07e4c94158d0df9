/*
 * Covers the library's small helpers: the object pool, the service locator, the seeded random,
 * tweens, and the logger and debug-draw bridges. Item counts its Reset and Destroy calls, and
 * Lines records what reaches the log and draw bridges, so the tests read those calls back from
 * them.
 */
namespace AmuletTests;

using System;
using System.Collections.Generic;
using Amulet;
using Amulet.Collections;
using Xunit;
using Random = Amulet.Random;

public class ToolTests
{
	private sealed class Item : IRecyclable
	{
		public int Resets, Destroys;
		public void Reset(object source = null) => Resets++;
		public void Destroy() => Destroys++;
	}

	private sealed class Lines : ILogger, IDebugBridge
	{
		public readonly List<string> Logged = new();
		public DebugDrawPrimitive Drawn;
		public void Log(object msg) => Logged.Add(msg.ToString());
		public void LogError(object msg) => Logged.Add(msg.ToString());
		public void DrawPrimitive(DebugDrawPrimitive primitive) => Drawn = primitive;
	}

	[Fact]
	public void PoolReusesReturnedItemsAndDropsThosePastItsSize()
	{
		// With a fixed size of 1, only first is kept after both returns. By the time it is taken
		// again, first has one reset and second none, as the (1, 0) counts show.
		var pool = new ObjectPool<Item>(1, () => new Item(), isFixedSize: true);
		var first = pool.Get();
		var second = pool.Get();
		pool.Return(first);
		pool.Return(second);

		Assert.Same(first, pool.Get());
		Assert.Equal((1, 0), (first.Resets, second.Resets));
		pool.Return(first);
		pool.Destroy();
		Assert.Equal(1, first.Destroys);
	}

	[Fact]
	public void ServiceLocatorKeepsOneServicePerTypeUntilUnregistered()
	{
		ServiceLocator.Init();
		var item = new Item();
		ServiceLocator.Current.Register(item);
		// The second Item registration must leave the first one in place, because one service is
		// kept per type.
		ServiceLocator.Current.Register(new Item());

		Assert.Same(item, ServiceLocator.Current.Get<Item>());
		ServiceLocator.Current.Unregister(item);
		Assert.Throws<ArgumentException>(() => ServiceLocator.Current.Get<Item>());
	}

	[Fact]
	public void RandomRepeatsItsSeedAndStaysInRange()
	{
		var a = new Random(7);
		var b = new Random(7);
		var centre = new Vector2f(1, 1);

		Assert.Equal(a.Range(0, 1000), b.Range(0, 1000));
		Assert.InRange(a.Range(2f, 3f), 2f, 3f);
		Assert.Equal(2f, Vector2f.Distance(centre, a.RadiusRangeEdge(centre, 2f)), 4);
		Assert.Equal("only", new List<string> { "only" }.GetOneRandom());
	}

	[Fact]
	public void TweensStepWithTheFrameTimeUntilTheyEnd()
	{
		var values = new List<float>();
		TweenManager.AddTween(new Tween(0f, 10f, 1f, values.Add));
		Time.DeltaTime = 0.5f;

		// At 0.5 per frame, a one-second tween from 0 to 10 reports 5 and then 10. The third
		// Update adds no value, so the tween has ended.
		for (var i = 0; i < 3; i++) TweenManager.Update();

		Assert.Equal(new[] { 5f, 10f }, values);
	}

	[Fact]
	public void LoggerAndDebugDrawReachTheirBridges()
	{
		var lines = new Lines();
		Logger.Init(lines);
		Debug.Init(lines);

		Logger.Log("hp", 5);
		Logger.LogError("lost");
		Debug.DrawCircle(new Vector2f(2, 3), 1f);
		Logger.Init(null);
		Debug.Init(null);

		Assert.Equal(new[] { "INFO: hp 5", "ERROR: lost" }, lines.Logged);
		// The circle at (2, 3) with radius 1 must arrive as (32, 48) and 16, which is each input
		// times 16.
		Assert.Equal((new Vector2f(32, 48), 16f), (lines.Drawn.pos1, lines.Drawn.val1));
	}
}
