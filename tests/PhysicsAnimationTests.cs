using System;
using Host;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>The engine stand-in's physics and animation clock, through the game's own receivers: a kicked ball that
/// flies into the goal's trigger, and an animation event on the kicker's clip.</summary>
public class PhysicsAnimationTests : IDisposable
{
	public PhysicsAnimationTests()
	{
		TestGame.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void BallKickedAtTheNetFliesIntoItsTriggerAndScores()
	{
		TestGame.SetStatic(typeof(Goal), "OnGoal", null);
		Goal goal = SceneWiring.Create<Goal>("Goal");
		GameObject net = new GameObject("Net");
		net.transform.SetParent(goal._GoalTriggerParent.transform, false);
		net.transform.position = new Vector3(0f, 1.2f, 0f);
		net.AddComponent<BoxCollider>().size = new Vector3(7f, 2.4f, 0.5f);
		net.AddComponent<CollisionAnnouncer>();
		Rigidbody ball = new GameObject("Ball").AddComponent<Rigidbody>();
		ball.gameObject.AddComponent<SphereCollider>().radius = 0.11f;
		ball.position = new Vector3(-4f, 0.11f, -22f);
		ball.isKinematic = true;
		Rigidbody scored = null;
		Goal.OnGoal += b => scored = b;
		EngineLoop.Step();
		goal.Initialize();
		goal.SetKickedState(true);

		// The kick: a velocity that carries the ball under gravity to the net in one second.
		float kickedAt = Time.time;
		ball.isKinematic = false;
		ball.velocity = (net.transform.position - ball.position) - Physics.gravity * 0.5f;
		EngineLoop.Step();
		Assert.False(Goal.goal);
		Assert.True(EngineLoop.RunUntil(() => Goal.goal, 120));

		Assert.Same(ball, scored);
		Assert.InRange(Time.time - kickedAt, 0.8f, 1.05f);
		Assert.False(goal._GoalTriggerParent.activeSelf);
	}

	[Fact]
	public void EventAddedToTheKickClipCallsTheKickersHandlerAtItsTime()
	{
		GameObject kicker = new GameObject("Player");
		kicker.AddComponent<AudioToolkitAnimationEvents>();
		Animation animation = kicker.AddComponent<Animation>();
		AnimationClip kick = new AnimationClip { name = "VolleyKick" };
		animation.AddClip(kick, kick.name);
		kick.AddEvent(new AnimationEvent { functionName = "PlayJump", time = 0.5f });
		EngineLoop.Step();
		float jumped = -1f;
		Action<AudioClip, SoundEvent> heard = (clip, e) =>
		{
			if (clip.name == "FootstepJump" && e == SoundEvent.Start) jumped = Time.time;
		};
		AudioController.OnAudioClipSoundEvent += heard;
		try
		{
			float start = Time.time;
			animation.Play(kick.name);
			EngineLoop.Run(90);

			Assert.InRange(jumped - start, 0.5f, 0.5f + 1f / 60f + 1e-4f);
		}
		finally
		{
			AudioController.OnAudioClipSoundEvent -= heard;
		}
	}
}
