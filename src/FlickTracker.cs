/*
 * Reads the first touch each frame and records a flick into FlickData, raising start, continue and
 * complete events. A flick starts when the press point lies below the ball's viewport position by
 * an amount between mFlickStartPadding.y and .z. While tracking, each frame adds a sample, adds to
 * the duration and raises OnSwipeContinue. When the touches go away the flick ends, and it is
 * marked complete only if the touch passed through a box around the ball. Initialize must run
 * first, and Update does nothing while the settings panel or the tutorial in stage matches blocks
 * input.
 */
using System;
using UnityEngine;

public class FlickTracker : BaseBehaviour
{
	public enum TouchState { None, Touching }

	public FlickData currentFlickData;

	#region Events
	public event Action<FlickData> OnSwipeComplete;
	public event Action<FlickData> OnSwipeContinue;
	public event Action OnSwipeStart;
	public event Action OnSwipeCanceled;
	#endregion

	#region Config
	// 0.2" > ~14.4px on iPhone5/6/7	> iPad 2/3 (180/132) = 24px	> iPad Air (264)			=> 36px
	// 0.9" > ~64.8						>              (180/132) = 108	> iPad 3-5 / Air (132/264)	=> 237px
	// 1.8" > ~129.6 px					> iPad 2/3 tab				> iPad 3-5 / Air
	[Range(0.001f, 0.1f)]
	public float minDataPointDistance = 0.0625f;
	#endregion
	#region Private
	bool initialized = false;
	bool mSwpiedThroughBall = false;
	[SerializeField]
	private Vector3 mFlickStartPadding;
	Vector3 ballKickPos;


	// Touch Tracking
	Camera cam;
	Vector2 mInitialTouchPos;
	Vector2 _lastTouchPos;
	
	TouchState touchState = TouchState.None;
	bool flickStarted = false;
	static float _dpi = 0;
	#endregion

	#region Resolution Scaling
	/// <summary>
	/// Cached in a static after the first read. Falls back to 72 when Screen.dpi reports 0.
	/// </summary>
	public static float DPI
	{
		get
		{
			if (_dpi == 0)
			{
				// Screen DPI uninitialized on Android? Default to 72
				if (Screen.dpi == 0.0f)
					_dpi = 72;
				else
					_dpi = Screen.dpi;
			}
			return _dpi;
		}
	}
	#endregion
	Vector2 LastTouchPos
	{
		get
		{
			return _lastTouchPos;
		}
		set
		{
			_lastTouchPos = value;
		}
	}

	public bool IsTracking { get { return touchState == TouchState.Touching && flickStarted; } }

	/// <summary>
	/// The z depth is zeroed so the ball can be compared with touch viewport points. With no camera
	/// the padding vector is returned instead.
	/// </summary>
	Vector3 GetBallViewPortPos()
	{
		if(cam != null)
		{
			Vector3 pos = cam.WorldToViewportPoint(ballKickPos);
			pos.z = 0.0f;
			return pos;
		}
		return mFlickStartPadding;
	}

	#region Control
	public void Initialize(Camera specificCamera, Vector3 ballKickPos)
	{
		if(specificCamera != null)
		{
			cam = specificCamera;
		}
		else
		{
			cam = Camera.main;
		}
		flickStarted = false;
        mSwpiedThroughBall = false;

		this.ballKickPos = ballKickPos;

		initialized = true;
	}
	public void Initialize(Vector3 ballKickPos)
	{
		Initialize(Camera.main, ballKickPos);
	}

	public void Deinitialize()
	{
		initialized = false;
		currentFlickData = null;
		flickStarted = false;
        mSwpiedThroughBall = false;
		if(IsTracking && OnSwipeCanceled != null)
			OnSwipeCanceled();
	}
	#endregion Control

	#region Update
	void Update()
	{
		if(!initialized)
		{
			return;
		}

        if (BRADADEX.UI.SettingsPanel.isBlockingInput)
        {
            return;
        }
		if (StageManager.CurrentMatchType == MatchType.STAGE && Singleton<TutorialManager>.Instance.IsBlockingInput)
		{
			if(StageManager.CurrentStageMatchInfo != null && StageManager.CurrentStageMatchInfo.Length > 0)
			{
				return;
			}
		}


		UpdateTouchData();

		Track();
	}

	void UpdateTouchData()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// The flick's start point comes from the mouse-down position, while the tracked point
			// comes from the first touch.
			mInitialTouchPos = Input.mousePosition;
		}
		if(Input.touchCount > 0)
		{
			var firstTouch = Input.GetTouch(0);
			switch(firstTouch.phase)
			{
			case TouchPhase.Began:
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				touchState = TouchState.Touching;
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				touchState = TouchState.Touching;
				break;
			}
			LastTouchPos = firstTouch.position;
		}
		else
		{
			// With no touches, the state clears, and Track ends a started flick.
			touchState = TouchState.None;
			LastTouchPos = Vector2.zero;
		}
	}
#endregion


#region Position Tracking
Vector3 DeviceScreenToCameraViewport( Camera cam, Vector3 src )
	{
		Vector3 scaledToCamPixels = src;
		// Rescales device pixels into the camera's pixel rect before the viewport conversion.
		// Example: screen width 1000 and camera rect width 500 turn x 800 into 400.
		scaledToCamPixels.Scale(new Vector3(cam.pixelRect.width / Screen.width, cam.pixelRect.height / Screen.height, 1f));
		return cam.ScreenToViewportPoint( scaledToCamPixels );
	}

	void Track()
	{
		if (touchState == TouchState.Touching)
		{
			if(!flickStarted)
			{
				Vector3 _initialTouchPos = Vector3.zero;
				if(cam != null)
				{
					_initialTouchPos = DeviceScreenToCameraViewport(cam, mInitialTouchPos);
				}
				// A positive y means the touch is below the ball. Example: padding y 0.05 and z
				// 0.3, ball at 0.3 and press at 0.1 gives a difference of 0.2, so the flick
				// starts.
				Vector3 flickUpDiff = GetBallViewPortPos() - _initialTouchPos;
				if(flickUpDiff.y >= mFlickStartPadding.y && flickUpDiff.y <= mFlickStartPadding.z)
				{
					StartFlick();
				}
			}
		}
		bool endFlick = false;
		if(IsTracking)
		{
			Vector3 _lastViewportTouch = Vector3.zero;
			if(cam != null)
			{
				_lastViewportTouch = DeviceScreenToCameraViewport(cam, LastTouchPos);
			}
			Vector3 flickUpDiff = GetBallViewPortPos() - _lastViewportTouch;
			// The pass-through test adds a horizontal limit of plus or minus padding.x to the same
			// vertical band. Once set, it stays true until Initialize or Deinitialize.
			if(!mSwpiedThroughBall && 
				flickUpDiff.y >= mFlickStartPadding.y && 
				flickUpDiff.y <= mFlickStartPadding.z && 
				flickUpDiff.x <= mFlickStartPadding.x && 
				flickUpDiff.x >= -mFlickStartPadding.x)
			{
				mSwpiedThroughBall = true;
			}
			var dataPointCount = currentFlickData.dataPoints.Count;
			// The threshold is minDataPointDistance inches turned into pixels and compared
			// squared. Example: 0.0625 × 160 DPI = 10 px, so a step must have a squared length of
			// at least 100.
			if( dataPointCount == 0 || 
				(LastTouchPos - new Vector2(currentFlickData.LastScreenPos.x, currentFlickData.LastScreenPos.y)).sqrMagnitude >= Mathf.Pow(minDataPointDistance * DPI, 2) )
			{
				var newDataPoint = new FlickDataPoint(LastTouchPos, _lastViewportTouch);
				currentFlickData.dataPoints.Add( newDataPoint );
				currentFlickData.unfilteredDataPoints.Add(newDataPoint);
				// This is set to 1, not incremented, and ContinueFlick resets it to 0 after the
				// event, so listeners see 0 or 1.
				currentFlickData.numNewDataPointsSinceLastContinue = 1;
            }
			else
			{
				currentFlickData.unfilteredDataPoints.Add(new FlickDataPoint( LastTouchPos, _lastViewportTouch));
			}
			
			// Duration grows only on frames where the flick is being tracked.
			currentFlickData.duration += Time.deltaTime;

			ContinueFlick();
		}

		else if(touchState == TouchState.None && flickStarted)
		{
			endFlick = true;
		}

		if(endFlick != false)
		{
			// A flick that never crossed the ball ends incomplete, so the interpreter will not
			// kick.
			currentFlickData.isComplete = mSwpiedThroughBall? true:false;
			EndFlick();

			if(!mSwpiedThroughBall)
			{
				TalmeVia.GamePlay.SwipeTracker.DisableTrail();
			}
		}
	}
#endregion


void StartFlick()
{
    currentFlickData = new FlickData();
	flickStarted = true;
	if(OnSwipeStart != null)
		OnSwipeStart();
}

void ContinueFlick()
	{
		if(OnSwipeContinue != null)
			OnSwipeContinue( currentFlickData );
		currentFlickData.numNewDataPointsSinceLastContinue = 0;
	}

	public void EndFlick()
	{
		// Cleared before the event, so IsTracking is already false inside completion handlers.
		flickStarted = false;
		if(OnSwipeComplete != null)
			OnSwipeComplete( currentFlickData );

	}
}
