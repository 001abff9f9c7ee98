/*
 * Slows the goalie's animator while the powerup is active. Initialize raises the static
 * OnInitialize event, stores the animator's current speed, sets it to _SlackenSpeed and turns on
 * the first initialization particle until the kick. OnDestroy restores the stored speed.
 */
using UnityEngine;

public class Slacken : PowerupEffect
{
	public static event System.Action OnInitialize;
    public override void Initialize(Transform ball, Transform foot, Vector3 goalPoint)
	{
		if (OnInitialize != null)
			OnInitialize();

        base.Initialize(ball, foot, goalPoint);
		if (powerupAudio != null)
		{
			powerupAudio.AddPower("Fireball");
		}

		// Read before the overwrite below; otherwise OnDestroy would restore the slowed speed.
		previousSpeed = PowerupManager.Instance._MatchLogic.scenarioLogic.goalieController.animator.speed;

		PowerupManager.Instance._MatchLogic.scenarioLogic.goalieController.animator.speed = _SlackenSpeed;

		initializationParticles[0].gameObject.SetActive(true);
	}

	public override void HandleOnKick()
	{
		initializationParticles[0].gameObject.SetActive(false);
   
		base.HandleOnKick();
	}

    public static event System.Action OnCleanup;
    public override void Cleanup(float vfx, float self)
	{
		if (OnCleanup != null)
			OnCleanup();
		base.Cleanup(vfx, self);
	}
		private float previousSpeed;
	/// <summary>
	/// This is a multiplier on the animator's speed; 0.25 plays the goalie at a quarter of its
	/// normal rate.
	/// </summary>
	public float _SlackenSpeed = 0.25f;
	
	private void OnDestroy()
	{
		PowerupManager.Instance._MatchLogic.scenarioLogic.goalieController.animator.speed = previousSpeed;
	}
}
