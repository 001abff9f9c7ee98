/*
 * Fades the renderer's _TintColor alpha in, holds it, and then fades it out, timed from the moment
 * the object was enabled.
 */
using UnityEngine;

public class GoalVisualizerAnimation : MonoBehaviour
{
	private float timeEnabled = 0;
	public float delayTime = 0f;
	public float fadeInTime = .3f;
	public float holdTime = .4f;
	public float fadeOutTime = .3f;
	void OnEnable()
	{
		timeEnabled = Time.realtimeSinceStartup;
	}

	// Update is called once per frame
	void Update () 
	{
		Color color = GetComponent<Renderer>().material.GetColor("_TintColor");
		
		// Real time is used, so Time.timeScale does not affect the fade. With the defaults, 0.15 s
		// gives alpha 0.5, 0.5 s gives 1, 0.85 s gives 0.5, and past 1 s alpha stays at 0.
		float time = Time.realtimeSinceStartup - timeEnabled;

		float lerpTime=0;

		if( time < delayTime )
		{
			lerpTime = 0;
		}
		else if( time < (delayTime + fadeInTime) )
		{
			lerpTime = (time - delayTime)/fadeInTime;
		}
		else if( time < (delayTime + fadeInTime + holdTime) )
		{
			lerpTime = 1;
		}
		else
		{
			lerpTime = (time - (delayTime + fadeInTime + holdTime))/fadeOutTime;
			lerpTime = Mathf.Max( 0, 1 - lerpTime );
		}


		color.a = Mathf.Lerp( 0, 1, lerpTime );


		GetComponent<Renderer>().material.SetColor("_TintColor", color);
		
	}
}
