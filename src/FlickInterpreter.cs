/*
 * Turns FlickTracker swipe events into kick and curl data for subscribers. Awake subscribes to the
 * tracker, and the handlers do nothing until Initialize has run. A swipe start moves the state to
 * PreKickImpact and clears the heading and curl. While in that state, each update first tries to
 * lock a kick heading and then tries to kick, which moves the state to PostKickImpact. Curl builds
 * up from each new kept point and is sent through OnCurlDataUpdated after every update, so that
 * event needs a subscriber.
 */
using System;
using UnityEngine;
using SelneRa;


[RequireComponent(typeof(FlickTracker))]
public class FlickInterpreter : BaseBehaviour
{
	/// <summary>
	/// Sets the fraction of viewport height a swipe must rise before its heading locks. It is also
	/// the low end of the power range in ComputeKickData.
	/// </summary>
	[Range(0.05f, 0.75f)]
	public float aimSwipeVerticalDistance = 0.25f;
	[Range(0.25f, 1f)]
	public float maxSwipeDistance = 0.7f;


	[Range(0, 3)]
	public float powerForShortSwipe; 
	[Range(0, 3)]
	public float powerForLongSwipe = 1.5f;
	public float preKickSwipeDuration = 0.22f;
	[Range(1, 4)]
	public float goalHeight = 2.6f;
	[Range(0, 85)]
	public float maxKickScreenAngle = 45f;

	public bool curlEnabled = true;
	public float baseCurlRate = 1.0f;
	public float upwardBallCurlRate = 0.125f;
	public float downwardBallCurlRate = 0.7f;

	public event Action OnFlickStart;
	public event Action<FlickData> OnKickFlickContinue;
	public event Action<CurlData> OnCurlDataUpdated;
	public event Action OnFlickEnd;
	public event Action<KickData> OnKick;

	// Accessors
	public FlickInterpState pCurrentFlickState { get{ return flickInterpState; } }
	public bool IsTracking { get{ return flickTracker.IsTracking; } }
	public bool pHasValidViewportHeading{ get{ return hasValidKickViewportHeading; } }
	public static bool pTriggerKickAfterFlick{
		get{ return mTriggerKickAfterFlick; }
		set{ mTriggerKickAfterFlick = value; }
	}

	#region Private
	FlickTracker flickTracker;
	bool initialized = false;
	FlickInterpState flickInterpState = FlickInterpState.Idle;
	FlickData latestFlickData = null;
	
	// Kick
	Vector3 ballKickPos;
	Vector3 goalBottomCenterPosition;

	bool hasValidKickViewportHeading = false;

	Vector2 kickViewportHeading;
	CurlData currentCurl;
	
	private static bool mTriggerKickAfterFlick = true;
	#endregion

	public bool HasValidKickViewportHeading { get{ return hasValidKickViewportHeading; } }
	public FlickData LatestFlickData { get{ return latestFlickData; } }

	void Awake()
	{
		flickTracker = GetComponent<FlickTracker>();
		flickTracker.OnSwipeStart += HandleOnSwipeStart;
		flickTracker.OnSwipeContinue += HandleOnSwipeContinue;
		flickTracker.OnSwipeComplete += HandleOnSwipeComplete;
		flickTracker.OnSwipeCanceled += () =>
		{
		};
	}

	#region Control

	/// <summary>
	/// Resets the state and stores the ball and goal positions. The tracker gets the ball position
	/// and uses Camera.main to find it in the viewport.
	/// </summary>
	public void Initialize( Vector3 playerForward, Vector3 ballKickPos, bool ballInAir, Vector3 goalBottomCenterPosition)
	{
		flickInterpState = FlickInterpState.Idle;

		// Assign known data here; flick tracker owns the knowledge of the ball's viewport position
		this.ballKickPos = ballKickPos;
		this.goalBottomCenterPosition = goalBottomCenterPosition;

		flickTracker.Initialize( ballKickPos );

		initialized = true;
	}

	public void Deinitialize()
	{
		initialized = false;
		flickTracker.Deinitialize();
		flickInterpState = FlickInterpState.Idle;
	}

	void Update()
	{
		if(!initialized)
			return;
		
		// Keeps the state in step with the tracker. PostKickImpact is left alone here and only
		// changes again on the next swipe start.
		if(flickTracker.IsTracking && flickInterpState == FlickInterpState.Idle)
			flickInterpState = FlickInterpState.PreKickImpact;
		else if(!flickTracker.IsTracking && flickInterpState == FlickInterpState.PreKickImpact)
			flickInterpState = FlickInterpState.Idle;
		
	}

	void Label(object text)
	{
		GUILayout.Label( text.ToString() );
	}


	#endregion

	#region FlickTracker Callbacks
	void HandleOnSwipeStart()
	{
		if(!initialized)
			return;

		if(OnFlickStart != null)
			OnFlickStart();
		flickInterpState = FlickInterpState.PreKickImpact;
		hasValidKickViewportHeading = false;
		currentCurl = new CurlData();
	}

	void HandleOnSwipeContinue(FlickData fd)
	{
		Swipe( fd, false );
		if(OnKickFlickContinue != null)
			OnKickFlickContinue( latestFlickData );
	}

	void HandleOnSwipeComplete(FlickData fd)
	{
		Swipe( fd, true );

		if(OnFlickEnd != null)
			OnFlickEnd();
	}

	/// <summary>
	/// This is the shared path for continue and complete. endOfFlick lets a completed flick kick
	/// even when it is shorter than preKickSwipeDuration.
	/// </summary>
	void Swipe( FlickData fd, bool endOfFlick = false )
	{
		if(!initialized)
			return;
		latestFlickData = fd;

		if(flickInterpState == FlickInterpState.PreKickImpact)
		{
			UpdateKickViewportHeading();
			TryKick(endOfFlick);
		}

		UpdateCurl();
		
		// Calling the event with no subscriber would throw, so a curl listener must be attached
		// before swiping.
		CGDebug.Assert(OnCurlDataUpdated != null);
		OnCurlDataUpdated(currentCurl);
	}
	#endregion Flick Callbacks

	private void TryKick( bool ignoreMinDuration = false)
	{
		CGDebug.Assert(OnKick != null);
		// Only the tracker's end of flick sets isComplete, and only when the touch crossed the
		// ball. In effect, kicks come from completion.
		if(hasValidKickViewportHeading && latestFlickData.isComplete)
		{
			if(ignoreMinDuration || latestFlickData.duration > preKickSwipeDuration)
			{
				// The state leaves PreKickImpact even when the kick data is invalid, so a flick
				// gets only one kick attempt.
				flickInterpState = FlickInterpState.PostKickImpact;
				KickData kd = ComputeKickData();
				if(kd.isValid)
				{
					OnKick(kd);
				}
			}
		}
	}

	void UpdateKickViewportHeading()
	{
		if(!hasValidKickViewportHeading
			&& latestFlickData.dataPoints.Count >= 2)
		{
			
			var fullViewportHeading = (Vector2)(latestFlickData.LastDataPoint.viewportPos - latestFlickData.FirstDataPoint.viewportPos);

			// The heading locks once, when the swipe has risen far enough. Example: with 0.25, a
			// swipe from viewport y 0.2 to 0.5 rises 0.3 and passes.
			if(fullViewportHeading.y >= aimSwipeVerticalDistance)	// 25% up the screen
			{
				var screenHeading = (Vector2)(latestFlickData.LastDataPoint.screenPos - latestFlickData.FirstDataPoint.screenPos).normalized;	
				// This is an angle check against straight up on screen. With 45 degrees the limit
				// is cos 45 = 0.707. A direction of (1,1) gives exactly 0.707 and passes, while
				// (2,1) gives 0.447 and fails.
				if(Vector2.Dot(screenHeading, Vector2.up) >= Mathf.Cos(maxKickScreenAngle * Mathf.Deg2Rad))
				{
					kickViewportHeading = fullViewportHeading.normalized;

					hasValidKickViewportHeading = true;
				}
			}
		}
	}

	float LerpUnclamped(float srcA, float srcB, float t)
	{
		return srcA + (srcB - srcA) * t;
	}

	public KickData ComputeKickData()
	{
		KickData kickData = new KickData();
		
		kickData.flickData = latestFlickData;
		kickData.viewportHeading = kickViewportHeading;

		Vector2 flickVector = (Vector2)(latestFlickData.LastDataPoint.viewportPos - latestFlickData.FirstDataPoint.viewportPos);

		float lengthAboveCenter = flickVector.y;
		float minFlickLengthAboveCenter = aimSwipeVerticalDistance;
		// Maps the vertical rise onto a power value. Example with the defaults (min 0.25, max 0.7,
		// short 0, long 1.5): a rise of 0.475 gives alpha 0.5 and power 0.75. Rises of 0.7 or more
		// clamp to power 1.5.
		float alpha = Mathf.Clamp((lengthAboveCenter - minFlickLengthAboveCenter) / (maxSwipeDistance - minFlickLengthAboveCenter), 0f, 1f);
		float power = Mathf.Lerp(powerForShortSwipe, powerForLongSwipe, alpha);
		float lerpedHeight = LerpUnclamped(0f, goalHeight, power);

		var goalPosition = goalBottomCenterPosition;

		float goalZ = goalPosition.z;

		Vector3 worldTarget;
		// The plane comes from the goal of the ScenarioLogic on this object, with Camera.main for
		// the ray. The goal's z is passed as the viewport depth.
		bool didTarget = latestFlickData.GetWorldTarget(
				Camera.main, 
				latestFlickData.LastDataPoint.viewportPos, 
				GetComponent<ScenarioLogic>().goal.bottomCenter, 
				goalHeight, 
				goalZ, 
				out worldTarget);

		kickData.worldTarget = worldTarget;
		kickData.isValid = didTarget;
		
		return kickData;
	}

	public void UpdateCurl()
	{
		// When curl is off or no heading is locked, the force is zeroed rather than kept.
		if(!curlEnabled || !hasValidKickViewportHeading)
		{
			currentCurl.curlForce = Vector2.zero;
			return;
		}

		// Curl builds up only when the tracker has added a new kept point since the last continue,
		// so it grows once per kept point.
		if(latestFlickData.numNewDataPointsSinceLastContinue == 0)
			return;

		CGDebug.Assert(latestFlickData.numNewDataPointsSinceLastContinue == 1);

		var viewportHeading = latestFlickData.LastViewportDelta;

		var headingAccel = viewportHeading;
		CGDebug.Assert(kickViewportHeading.y >= 0.1f);
		var kickViewportSlope = kickViewportHeading.x / kickViewportHeading.y;

		var moveDotPerp = headingAccel;

		// Takes away the part of the step that runs along the locked heading, leaving the sideways
		// drift. Example: a heading of (0.5,1) gives slope 0.5. A step of (0.1,0.2) leaves x 0.1 -
		// 0.1 = 0, so there is no curl, while a step of (0.2,0.2) leaves 0.1.
		moveDotPerp.x = moveDotPerp.x - (moveDotPerp.y * kickViewportSlope);

		currentCurl.curlForce.x += moveDotPerp.x * baseCurlRate;

		// Vertical curl uses a separate rate for upward steps and for downward ones.
		if(moveDotPerp.y > 0)
			currentCurl.curlForce.y += moveDotPerp.y * baseCurlRate * upwardBallCurlRate;
		else
			currentCurl.curlForce.y += moveDotPerp.y * baseCurlRate * downwardBallCurlRate;
	}


}
