/*
 * Runs two camera sequences around a kick. The approach sequence places an animated rig at the
 * ghost ball position facing the world origin, plays the Animator state named after the kick, and
 * when that state is nearly done hands its camera and the ball's rotation to
 * OnApproachTransitionEnd. The slow-motion sequence activates the anchor nearest the landing
 * point, parents the shared slow-motion camera to it, moves the anchor behind the target and
 * orbits it for _CameraLookDuration seconds before raising OnSlowMotionTransitionEnd.
 * DeInitApproachCam also stops every coroutine here, including a running orbit.
 */
using System;
using UnityEngine;
using System.Collections;
using TalmeVia.GamePlay.TurnBased;

namespace TalmeVia.GamePlay.Transition
{
    public class TurnbasedTransition : MonoBehaviour
    {
        public Action<Camera, Quaternion> OnApproachTransitionEnd;
        public Action OnApprochCamStarted;

        public GameObject _ApproachTransitionParent;
        public Animator _ApproachAnimator;
        public Camera _ApproachTransitionCam;
        public Renderer _BallRenderer;        
        public float _ApproachAnimationSpeed = 1.3f;
        public float _CameraLookDuration = 2.0f;
        public float _CameraToBallOffset = 5f;

        [Space]
        public Action OnSlowMotionTransitionEnd;
        public Camera _SlowMotionCamera;
        public Transform[] _SlowMotionTransitionCameras;

        /// <summary>
        /// Field of view captured in Awake and restored on each approach, so a change made during
        /// one run does not carry into the next.
        /// </summary>
        private float mInitialCachedCameraFov = 60f;

        public void InitApproachTransition(Vector3 ghostBallPosition, PlayerState kickState, Material[] ballMaterials)
        {
            // The ball and rig are enabled and placed first; the animator is reset to state 0
            // before the coroutine sets the kick state a frame later.
            SetBallMaterialsAndEnable(ballMaterials);
            SetCameraAndAnimatorState();
            SetPositionAndRotation(ghostBallPosition);
            SetCurrentAnimationStateForKick(kickState);
        }

        public void DeInitApproachCam()
        {
            StopAllCoroutines();
            _ApproachTransitionCam.gameObject.SetActive(false);
            _ApproachTransitionParent.SetActive(false);
            
        }

        public void StartSlowMotionTransition(Transform lookAtTarget, Vector3 landPoint)
        {
            if(_SlowMotionTransitionCameras != null)
            {
                int cameraNum = 0;
                // -1 marks that no distance is stored yet; ties keep the lower index because only
                // a strictly smaller distance replaces it. Every anchor is hidden in this pass and
                // only the chosen one is turned back on.
                float distance = -1;

                for (int i = 0; i < _SlowMotionTransitionCameras.Length; i++)
                {
                    _SlowMotionTransitionCameras[i].gameObject.SetActive(false);
                    float dist = Mathf.Sqrt((_SlowMotionTransitionCameras[i].position - landPoint).sqrMagnitude);
                    if (distance == -1)
                    {
                        distance = dist;
                    }
                    else if (distance > dist)
                    {
                        distance = dist;
                        cameraNum = i;
                    }
                }

                // The camera sits at the anchor with no local offset or turn, so the anchor's pose
                // is the camera's pose.
                _SlowMotionCamera.transform.parent = _SlowMotionTransitionCameras[cameraNum];
                _SlowMotionCamera.transform.localPosition = Vector3.zero;
                _SlowMotionCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

                _SlowMotionCamera.gameObject.SetActive(true);
                _SlowMotionTransitionCameras[cameraNum].gameObject.SetActive(true);

                StartCoroutine(BeginLookAt(lookAtTarget, _SlowMotionTransitionCameras[cameraNum]));
            }
            
        }

        public void DeInitSlowMotionCams()
        {
            _SlowMotionCamera.gameObject.SetActive(false);
            for (int i = 0; i < _SlowMotionTransitionCameras.Length; i++)
            {
                _SlowMotionTransitionCameras[i].gameObject.SetActive(false);
            }
        }

        private void Awake()
        {
            mInitialCachedCameraFov = _ApproachTransitionCam.fieldOfView;
        }

        private void SetBallMaterialsAndEnable(Material[] ballMaterials)
        {
            _BallRenderer.enabled = true;
            _BallRenderer.materials = ballMaterials;
        }

        private void SetCameraAndAnimatorState()
        {
            _ApproachTransitionParent.SetActive(true);
            _ApproachAnimator.enabled = true;
            _ApproachTransitionCam.fieldOfView = mInitialCachedCameraFov;
            _ApproachTransitionCam.gameObject.SetActive(true);

            if (OnApprochCamStarted != null)
            {
                OnApprochCamStarted();
            }
        }

        private void SetPositionAndRotation(Vector3 position)
        {
            _ApproachTransitionParent.transform.position = position;
            // Face the world origin, then keep only yaw so the rig stays upright even when the
            // ghost ball is above or below the origin's height.
            _ApproachTransitionParent.transform.LookAt(Vector3.zero);
            
            Vector3 euler = _ApproachTransitionParent.transform.localRotation.eulerAngles;
            euler.x = 0f;
            euler.z = 0f;
            _ApproachTransitionParent.transform.localRotation = Quaternion.Euler(euler);
        }

        private void SetCurrentAnimationStateForKick(PlayerState kickState)
        {
            ResetAnimationState();
            StartCoroutine(WaitTillAnimationEnds(kickState));
        }

        private IEnumerator WaitTillAnimationEnds(PlayerState kickState)
        {
            // Waiting for the end of the frame puts a frame between the reset to 0 and the new
            // KickState value.
            yield return new WaitForEndOfFrame();

            int state = (int)kickState;
            _ApproachAnimator.SetInteger("KickState", state);
            _ApproachAnimator.speed = _ApproachAnimationSpeed;

            // The layer-0 state must be named exactly like the PlayerState value or this wait
            // never ends; the loop after it stops at 99 percent of the state rather than at its
            // very end.
            yield return new WaitUntil(() => { return _ApproachAnimator.GetCurrentAnimatorStateInfo(0).IsName(kickState.ToString()); });
            while (_ApproachAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
            {
                yield return null;
            }

            OnTransitionEnded();
        }

        private void OnTransitionEnded()
        {
            // Disabling the animator before the callback stops it from moving the rig while
            // listeners take over the camera.
            _ApproachAnimator.enabled = false;
            if (OnApproachTransitionEnd != null)
            {
                OnApproachTransitionEnd(_ApproachTransitionCam, _BallRenderer.transform.rotation);
            }
        }

        private void ResetAnimationState()
        {
            _ApproachAnimator.SetInteger("KickState", 0);
        }

        private IEnumerator BeginLookAt(Transform lookAtTarget, Transform observer)
        {            
            // The anchor goes one unit above the target and _CameraToBallOffset toward negative
            // world z, e.g. target (0, 0, 20) with offset 5 gives (0, 1, 15), and a Lerp with t =
            // 1 snaps it to face the target.
            float lookDuration = _CameraLookDuration;
            Vector3 initialRotation = observer.rotation.eulerAngles;
            Vector3 initialPosition = lookAtTarget.position;
            initialPosition.y += 1;
            initialPosition.z -= _CameraToBallOffset;
            observer.position = initialPosition;
            observer.GetChild(0).transform.localPosition = Vector3.zero;
            observer.rotation = Quaternion.Lerp(observer.rotation, Quaternion.LookRotation(lookAtTarget.position - observer.position), 1f);
            
            yield return new WaitForEndOfFrame();

            while (true)
            {
                // Orbits 20 degrees per second about the target's vertical axis, so the default 2
                // seconds sweep about 40 degrees; the target is read every frame, so a moving
                // target is followed.
                observer.RotateAround(lookAtTarget.position, Vector3.up, 20 * Time.deltaTime);
                Quaternion lookRotation = Quaternion.Lerp(observer.rotation, Quaternion.LookRotation(lookAtTarget.position - observer.position), 10f * Time.deltaTime);                
                // Keeps the roll the anchor had before this coroutine moved it.
                lookRotation = Quaternion.Euler(lookRotation.eulerAngles.x, lookRotation.eulerAngles.y, initialRotation.z);
                observer.rotation = lookRotation;

                lookDuration -= Time.deltaTime;
                if (lookDuration <= 0f)
                {
                    if (OnSlowMotionTransitionEnd != null)
                    {
                        OnSlowMotionTransitionEnd();
                    }
                    yield break;
                }
                yield return null;
            }
        }
    }
}
