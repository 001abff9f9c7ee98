/*
 * Passes each call of AnimationDone on to every subscriber of the static OnAnimationComplete
 * event.
 */
using UnityEngine;
using System;

public class GoalieAnimationEventAnnouncer : MonoBehaviour
{
    public static event Action OnAnimationComplete;

	public void AnimationDone()
    {
        if( OnAnimationComplete != null )
		{
			OnAnimationComplete();
		}
	}
}
