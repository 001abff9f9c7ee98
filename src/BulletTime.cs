/*
 * Changes Time.timeScale gradually through coroutines on a single instance, reached through static
 * methods, and reports each finished change through OnScaleComplete along with its kind. Each new
 * request stops whatever change is already running. Progress is counted with
 * TimeController.deltaTime, so Start requires a TimeController instance to exist.
 */
using UnityEngine;
using System.Collections;

public class BulletTime : MonoBehaviour
{
	public enum ScaleType
	{
		Up,
		Down,
        Linear
	}
	public static System.Action<ScaleType> OnScaleComplete = null;
    
    public static BulletTime Instance { get; private set; }
    /// <summary>
    /// Both accessors force base.enabled to true, so the getter always returns true and setting
    /// false leaves the component enabled.
    /// </summary>
    public bool enabled
    {
        get
        {
            return base.enabled = true;
        }
        
        set
        {
            base.enabled = true;    
        }
    }
    
    void Awake()
    {
        // A second BulletTime throws here instead of replacing Instance.
        if(Instance)
        {
            throw new System.Exception("singleton error");
        }
        
        Instance = this;
    }

	public static void LinearScaleTime( float scale, float duration )
	{
		Instance.StopAllCoroutines();
		
		float initScale = Time.timeScale;
		
		// The elapsed counter is static and shared, so it is reset before each new linear change
		// starts.
		timeSpentScaling = 0;
		
		Instance.StartCoroutine( Instance.LinearScale( initScale, scale, duration ));
	}


	private static float timeSpentScaling = 0;

	IEnumerator LinearScale( float initScale, float scale, float duration )
	{



		while (timeSpentScaling <= duration)
		{
			// Example: going from 1 to 0 over 2 seconds gives a scale of 0.5 once one second has
			// been counted; after the loop the scale is set exactly to the target.
			Time.timeScale = Mathf.Lerp( initScale, scale, timeSpentScaling/duration );
			timeSpentScaling += TimeController.deltaTime;
			yield return 0;
		}
		Time.timeScale = scale;
		if(OnScaleComplete != null)
		{
			OnScaleComplete(ScaleType.Linear);
		}
	}

	public static void ScaleTime( float scale, float speed )
	{
		Instance.StopAllCoroutines();
		
		float time = Time.timeScale;
		
		// When the scale already equals the target, no coroutine starts and OnScaleComplete is not
		// raised.
		if( time > scale )
		{
			Instance.StartCoroutine( Instance.ScaleDown( scale, speed ));
		}
		else if( time < scale )
		{
			Instance.StartCoroutine( Instance.ScaleUp( scale, speed ));
		}
	}
	IEnumerator ScaleUp( float scale, float speed )
	{
		while( Time.timeScale < scale - .01f )
		{
			// Each frame closes the fraction deltaTime*speed of the remaining gap, so the change
			// slows near the target; the loop stops within 0.01 of it and then sets it exactly.
			Time.timeScale = Mathf.Lerp( Time.timeScale, scale, TimeController.deltaTime * speed);
			yield return 0;
		}
		Time.timeScale = scale;
		if(OnScaleComplete != null)
		{
			OnScaleComplete(ScaleType.Up);
		}
	}
	
	IEnumerator ScaleDown( float scale, float speed )
	{

		while( Time.timeScale > (scale + .01f) )
		{
			Time.timeScale = Mathf.Lerp( Time.timeScale, scale, TimeController.deltaTime * speed);
			yield return 0;
		}
		Time.timeScale = scale;
		if(OnScaleComplete != null)
		{
			OnScaleComplete(ScaleType.Down);
		}
	}

	
	void Start()
	{
		if( !TimeController.Instance )
		{
			throw new System.Exception( "No TimeController!" );
		}
	}
}
