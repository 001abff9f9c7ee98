/*
 * Drives a camera that, once started, creeps forward one unit along world z over four seconds and
 * then drifts sideways toward a randomly picked left or right marker, while turning toward an
 * optional look-at target every frame. AdjustPositionAccordingToPlayer must run first: it finds
 * the CameraPositions entry whose _Stage equals StageManager.currentStage, snaps to that entry's
 * centre marker and sets the forward and side targets that Update uses. Movement runs only while
 * pStartInitialMovement is true and the ball is not marked kicked. SetGoaliePosition instead
 * parents the camera to a goalie with a per-stage local offset, and Init undoes that through
 * ResetParent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SelneRa.Gameplay.SpectatorCamera
{
    public class PlayerPerspectiveSpectatorCamera : SpectatorCameraBase
    {
        /// <summary>
        /// Per-stage placement data matched against StageManager.currentStage; _Stage starts as
        /// Stage.None, so an entry left unset matches only when the current stage is None.
        /// </summary>
        [Serializable]
        public class CameraPositions
        {
            [Serializable]
            public class Markers
            {
                public Transform _CenterMarker;
                public Transform _LeftMarker;
                public Transform _RightMarker;
            }

            public Markers _Markers;
            /// <summary>
            /// Local offset from the goalie transform, applied by SetGoaliePosition.
            /// </summary>
            public Vector3 _GoaliePerspectivePos;
            public Stage _Stage = Stage.None;
        }

        public Action OnSpectatorCamEnable;
        public bool _FollowBall;
        public CameraPositions[] _CameraPositions;

        [SerializeField]
        private Transform mOriginalParent = null;
        private Camera mCamera;
        private Transform mLookAtTarget;
        /// <summary>
        /// Gate for the Update movement, exposed as pStartInitialMovement and cleared by Init.
        /// </summary>
        private bool mAllowToFollowBall;
        private bool mBallKicked;
        private float mElapsedTime;
        /// <summary>
        /// World z the forward phase moves toward: the centre marker's z plus one.
        /// </summary>
        private float mForwardThrust;
        /// <summary>
        /// World x the side phase moves toward, taken from the left or right marker.
        /// </summary>
        private float mSideThrust;
        /// <summary>
        /// Length of the side phase in timer units; the timer runs at half speed there, so real
        /// time is twice this, e.g. 11 gives 22 seconds.
        /// </summary>
        private float mTurnDuration = 11f;
        /// <summary>
        /// Start point of both lerps; its z is set to the forward target when the forward phase
        /// ends, and that is what switches Update to the side phase.
        /// </summary>
        private Vector3 mInitialPosition = Vector3.zero;

        public bool pStartInitialMovement
        {
            get { return mAllowToFollowBall; }
            set { mAllowToFollowBall = value; } 
        }

        public bool pBallKicked
        {
            set
            {
                mBallKicked = value;
            }
        }

        public void SetLookAtTarget(Transform lookAtTarget)
        {
            mLookAtTarget = lookAtTarget;
        }

        public void SetGoaliePosition(Transform goalieTransform)
        {
            transform.parent = goalieTransform;
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            if (_CameraPositions != null)
            {
                // There is no break, so if several entries share the current stage the last one
                // wins; with no match the camera keeps its old local position under the goalie.
                for (int i = 0; i < _CameraPositions.Length; i++)
                {
                    if (_CameraPositions[i]._Stage == StageManager.currentStage)
                    {
                        transform.localPosition = Vector3.zero + _CameraPositions[i]._GoaliePerspectivePos;
                    }
                }
            }
        
        }

        public void ResetElapsedTimer()
        {
            mElapsedTime = 0;
        }

        public void ResetParent()
        {
            transform.parent = mOriginalParent;
        }

        public void Init()
        {
            mElapsedTime = 0;
            mBallKicked = false;
            mAllowToFollowBall = false;
            ResetParent();
            EnableCullingMaskForPlayerAndDefender();
        }


        public void AdjustPositionAccordingToPlayer(Vector3 playerPos, float goalHalfWidth, float turnDuration)
        {
            if (mTurnDuration != turnDuration)
            {
                mTurnDuration = turnDuration;
            }

            // With no matching entry the position is left as is and mSideThrust keeps its old
            // value, but the rotation and forward target below are still recomputed.
            if (_CameraPositions != null)
            {
                for (int i = 0; i < _CameraPositions.Length; i++)
                {
                    if (_CameraPositions[i]._Stage == StageManager.currentStage)
                    {
                        transform.position = _CameraPositions[i]._Markers._CenterMarker.position;
                        transform.rotation = _CameraPositions[i]._Markers._CenterMarker.rotation;
                        // Random.value lies in [0, 1], so left and right are each picked about
                        // half the time; only the marker's x is used.
                        mSideThrust = ((UnityEngine.Random.value >= 0.5f) ? _CameraPositions[i]._Markers._LeftMarker.position.x : _CameraPositions[i]._Markers._RightMarker.position.x);
                        break;
                    }
                }
            }

            // Yaw toward the player while keeping the marker's pitch and dropping roll, e.g. a
            // marker pitched down 10 degrees is still pitched 10 degrees after turning.
            Quaternion lookRotation = Quaternion.LookRotation(playerPos - transform.position);
            Vector3 euler = lookRotation.eulerAngles;
            euler.x = transform.rotation.eulerAngles.x;
            euler.z = 0f;
            transform.rotation = Quaternion.Euler(euler);

            // Both targets come from the snapped position, but the timer is not reset here, so
            // Init or ResetElapsedTimer is needed for a fresh four-second run.
            mForwardThrust = transform.position.z + 1f;
            mInitialPosition = transform.position;
        }


        public void RemoveCullingMaskForPlayerAndDefender()
        {
            // Coroutines can only start on an active GameObject, so an inactive camera drops the
            // layers at once instead of after 0.15 seconds.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitAndRemoveCullingMask(0.15f));
            }
            else
            {
                DisableCullingMaskForPlayerAndDefender();
            }
        }

        protected void Update()
        {
            if (pStartInitialMovement && !mBallKicked)
            {
                // Forward phase: z lerps from the start z to mForwardThrust over four seconds of
                // timer, and the current x is copied into mInitialPosition so the side phase
                // starts from wherever the camera is.
                if (mElapsedTime < 4f && mInitialPosition.z != mForwardThrust)
                {
                    Vector3 pos = transform.position;
                    pos.z = Mathf.Lerp(mInitialPosition.z, mForwardThrust, mElapsedTime / 4f);
                    transform.position = pos;

                    mInitialPosition.x = pos.x;
                    mElapsedTime += Time.deltaTime;
                    // Ending the phase makes mInitialPosition.z equal mForwardThrust, which fails
                    // the check above from the next frame on, and zeroes the timer for the side
                    // phase.
                    if (mElapsedTime >= 4f)
                    {
                        mInitialPosition.z = mForwardThrust;
                        mElapsedTime = 0f;
                    }
                }
                else
                {
                    // Side phase: Mathf.Lerp clamps its fraction at 1, so once the timer reaches
                    // mTurnDuration the camera rests at mSideThrust while the timer keeps growing
                    // to no effect.
                    Vector3 pos = transform.position;
                    pos.x = Mathf.Lerp(mInitialPosition.x, mSideThrust, (mElapsedTime) / mTurnDuration);
                    transform.position = pos;
                    mElapsedTime += 0.5f * Time.deltaTime;
                }
            }

            // Runs even when movement is stopped; roll is dropped and the base class blends toward
            // the result by _LookAtSpeed each frame.
            if (mLookAtTarget != null)
            {
                Quaternion lookRotation = Quaternion.LookRotation(mLookAtTarget.position - transform.position);
                Vector3 euler = lookRotation.eulerAngles;
                euler.z = 0f;

                LookRotation(Quaternion.Euler(euler), true);
            }
        }

        private void Awake()
        {
            mCamera = GetComponent<Camera>();
        }

        private void EnableCullingMaskForPlayerAndDefender()
        {
            if (mCamera != null)
            {
                // OR-ing sets the Player, Defender and Ball layer bits without touching other
                // layers, so calling this twice changes nothing.
                mCamera.cullingMask |= 1 << LayerMask.NameToLayer("Player");
                mCamera.cullingMask |= 1 << LayerMask.NameToLayer("Defender");
                mCamera.cullingMask |= 1 << LayerMask.NameToLayer("Ball");
            }
        }

        private void DisableCullingMaskForPlayerAndDefender()
        {
            if (mCamera != null)
            {
                // AND with the inverted bit clears only these three layers.
                mCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Player"));
                mCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Defender"));
                mCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Ball"));
            }
        }

        private IEnumerator WaitAndRemoveCullingMask(float waitDelay)
        {
            yield return new WaitForSeconds(waitDelay);
            DisableCullingMaskForPlayerAndDefender();
        }

        private void OnEnable()
        {
            // Raised each time this behaviour becomes enabled and active.
            if (OnSpectatorCamEnable != null)
            {
                OnSpectatorCamEnable();
            }
        }
    }
}
