/*
 * Moves a TrailRenderer object so it follows the pointer while a flick is being tracked, and
 * clears the trail when it is hidden. Awake sets the static instance, and the static members reach
 * it through Instance, so a live instance must exist before they are used.
 */
using UnityEngine;

namespace TalmeVia.GamePlay
{
	[RequireComponent(typeof(TrailRenderer))]
	public class SwipeTracker : MonoBehaviour
	{
		private static SwipeTracker mInstance = null;

		private TrailRenderer mTrailRenderer;
		private FlickInterpreter mFlickInterpreter;

		private bool mShowTrail;
		private bool mTrailWasCleared;

		public static SwipeTracker Instance
		{
			get{
				return mInstance;
			}
		}

		public static bool pShowTrail
		{
			get
			{
				return Instance.mShowTrail;
			}
			set
			{
				Instance.mShowTrail = value;

				if (value)
				{
					// Showing the trail again re-arms the one-time clear used when it is hidden.
					Instance.mTrailWasCleared = false;
				}
			}
		}

		public static void DisableTrail()
		{
			Instance.mTrailWasCleared = true;
			Instance.mTrailRenderer.Clear();
		}

		private void Awake()
		{
			mTrailRenderer = GetComponent<TrailRenderer>();
			mFlickInterpreter = GetComponentInParent<FlickInterpreter>();

			mInstance = this;
		}

		void Update()
		{
            if (Camera.main == null) return;

			if (pShowTrail)
			{
				if (mFlickInterpreter.IsTracking && mFlickInterpreter.pCurrentFlickState != FlickInterpState.Idle)
				{
					mTrailWasCleared = false;

					if (mFlickInterpreter.pCurrentFlickState == FlickInterpState.PreKickImpact)
					{
						Vector3 pointerPos = Input.mousePosition;
						// Places the point 5 world units in front of the main camera.
						pointerPos.z = 5.0f;
						Vector3 wPos = Camera.main.ScreenToWorldPoint(pointerPos);
						transform.position = wPos;
					}
				}
				else if (!mFlickInterpreter.pHasValidViewportHeading)
				{
					// Clears on every frame while shown with no valid heading, since this branch
					// does not check mTrailWasCleared.
					DisableTrail();
				}
			}
			else if(!mTrailWasCleared)
			{
				// The flag limits this to one clear after hiding.
				DisableTrail();
			}
		}
	}
}
