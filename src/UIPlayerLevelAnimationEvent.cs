/*
 * Adds a level-up animation to the level display. A reward notification fires the LevelUp trigger.
 * When the animation's end event arrives, the bar is reset to 0 and then progress is recomputed
 * from empty.
 */
using UnityEngine;
using SelneRa;

public class UIPlayerLevelAnimationEvent : UIPlayerLevel
{
	[SerializeField]
	private Animator mAnimator;
	[SerializeField]
	private ParticleSystem[] mParticles;
	
	protected override void Start ()
	{
		base.Start();
		Bradadex.PlayerLevelUpNotifier.LevelUpRewardNotifier.OnNotifiedWithReward += OnLevelUp;
	}

	private void OnLevelUp(int level)
	{
		if(mAnimator != null)
		{
			mAnimator.SetTrigger("LevelUp");
		}
	}

	private void OnDisable()
	{
		DisableParticles();
	}

	/// <summary>
	/// Deactivates every particle object whenever the component is disabled.
	/// </summary>
	private void DisableParticles()
	{
		if(mParticles != null)
		{
			for(int i=0; i<mParticles.Length; i++)
			{
				mParticles[i].gameObject.SetActive(false);
			}
		}
	}

	//Animation event
	private void OnLevelUpAnimationEnd()
	{
		UpdateFillAmount(0,true);
		UpdateProgress();
	}
}
