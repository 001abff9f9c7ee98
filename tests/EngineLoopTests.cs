using UnityEngine;
using Xunit;

/// <summary>First-commit behaviours driven by the engine stand-in's frame loop.</summary>
public class EngineLoopTests
{
	public EngineLoopTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void StickToPositionUndoesMovementAfterUpdate()
	{
		GameObject go = new GameObject("Sticker");
		go.transform.position = new Vector3(1f, 2f, 3f);
		go.AddComponent<StickToPosition>();
		EngineLoop.Step();
		go.transform.position = new Vector3(9f, 9f, 9f);
		EngineLoop.Step();
		Assert.Equal(new Vector3(1f, 2f, 3f), go.transform.position);
	}

	[Fact]
	public void BulletTimeScalesTimeThroughItsCoroutine()
	{
		new GameObject("Clock").AddComponent<TimeController>();
		new GameObject("BulletTime").AddComponent<BulletTime>();
		BulletTime.ScaleType? lDone = null;
		BulletTime.OnScaleComplete = t => lDone = t;
		EngineLoop.Step();
		BulletTime.LinearScaleTime(0.25f, 0.5f);
		Assert.True(EngineLoop.RunUntil(() => lDone.HasValue, 120));
		Assert.Equal(BulletTime.ScaleType.Linear, lDone.Value);
		Assert.Equal(0.25f, Time.timeScale);
		BulletTime.OnScaleComplete = null;
	}
}
