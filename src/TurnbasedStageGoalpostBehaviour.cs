/*
 * Swaps between the normal and transparent goalpost objects, skipping whichever one is unassigned.
 */
using UnityEngine;

public class TurnbasedStageGoalpostBehaviour : MonoBehaviour
{
	[SerializeField]
	private GameObject mOriginalGoalPost;
	[SerializeField]
	private GameObject mTransparentGoalPost;

	public void SetGoalPostState(bool enableTransparent){
		if (mOriginalGoalPost != null)
			mOriginalGoalPost.SetActive (!enableTransparent);
		
		if (mTransparentGoalPost != null)
			mTransparentGoalPost.SetActive (enableTransparent);
	}
}
