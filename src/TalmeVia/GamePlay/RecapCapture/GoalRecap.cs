/*
 * Records the ball's path near the goal after a kick and replays it in slow motion on a separate
 * ball renderer. StartRecording resets and arms recording. Update samples the live ball's position
 * and rotation every frame once it comes within range of the goal line. Static goal and goal-post
 * events decide when sampling stops. StartRecap then plays the samples back, raising
 * OnGoalOrMissEvent as the ball crosses or meets the post.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeVia.GamePlay.RecapCapture {
    public class GoalRecap : MonoBehaviour {
        public Action OnGoalOrMissEvent = null;
        /// <summary>
        /// Sampling begins when the ball's z is this close to the goal's bottom centre. With 0.5, a
        /// ball at z 10.3 and a goal at z 10 differ by 0.3, so recording starts.
        /// </summary>
        public float _RecapDetectRange = 0.5f;
        public ScenarioLogic _ScenarioLogic;
        public Renderer _Ball;
        private bool mBallKicked = false;
        private bool mStopRecording = false;
        private List<Vector3> mBallPositions;
        private List<Quaternion> mBallRotations;
        private bool mCanReplay;
        private bool mRecord;
        private Rigidbody mBallRigidbody;
        /// <summary>
        /// Position of the object the ball struck, not of the ball; PlayRecap compares each sample
        /// with it.
        /// </summary>
        private Vector3? mBallPositionOnGoalPostHit = null;
        private Coroutine mStopRecordingCoroutine = null;
        [SerializeField]
        private float mSlowMoSpeed = 0.3f;
        [SerializeField]
        private float mGoalCrossDistance = 0.2f;

        public bool pCanReplay {
            get { return mCanReplay; }
        }

        /// <summary>
        /// _Ball has to be assigned before Awake, since it is hidden and its Rigidbody cached here.
        /// </summary>
        void Awake()
    {
      // Static events are subscribed here and removed in OnDestroy.
      ScenarioLogic.OnGoal += OnGoal;

      Goal.OnGoalPostCollision += OnGoalPostCollision;

      mBallPositions = new List<Vector3>();
      mBallRotations = new List<Quaternion>();
      _Ball.gameObject.SetActive(false);
      mBallRigidbody = _Ball.GetComponent<Rigidbody>();
    }

    void OnDestroy()
    {
      ScenarioLogic.OnGoal -= OnGoal;
      Goal.OnGoalPostCollision -= OnGoalPostCollision;
    }

    private void OnGoal (ScenarioLogic scenarioLogic, float multiplier, Vector2 realtiveBallPos, int scoringIndex) {
      // Scoring index 3 stops sampling after the delayed stop and sets pCanReplay. Any other index
      // stops sampling at once and leaves pCanReplay unchanged.
      if(scoringIndex == 3){StopRecording();}
      else{ mStopRecording = true; }
    }

    private void OnGoalPostCollision (GameObject collidedObject) {
      mBallPositionOnGoalPostHit = collidedObject.transform.position;
      StopRecording();
    }

    /// <summary>
    /// Restarting the coroutine pushes the stop to three seconds after the latest hit or goal.
    /// </summary>
    private void StopRecording () {
      if (mStopRecordingCoroutine != null) {
        StopCoroutine (mStopRecordingCoroutine);
      }

      mStopRecordingCoroutine = StartCoroutine (WaitAndStopRecording (3f));
    }

    private IEnumerator WaitAndStopRecording (float waitDelay) {
      mCanReplay = true;
      // Real-time wait, so slow motion from Time.timeScale doesn't lengthen it.
      yield return new WaitForSecondsRealtime(waitDelay);
      mStopRecording = true;
    }

    void Update()
    {
      if (_ScenarioLogic != null && mBallKicked && !mStopRecording) {
        if (Mathf.Abs (_ScenarioLogic.player.ballRigidbody.transform.position.z - _ScenarioLogic.goal.bottomCenter.position.z) <= _RecapDetectRange && !mRecord) {
          // Latched until a reset, so sampling continues even after the ball leaves the range.
          mRecord = true;
        }

        if (mRecord) {
          mBallPositions.Add (_ScenarioLogic.player.ballRigidbody.transform.position);
          mBallRotations.Add (_ScenarioLogic.player._BallRenderer.transform.rotation);
        }
      }
    }

    public void StartRecording () {
      Reset();
      mBallKicked = true;
    }

    public void StartRecap () {
      ImplStartRecap();
    }

    public void Reset () {
      ImplReset();
      // Stopping by name works because PlayRecap is only ever started by name.
      StopCoroutine ("PlayRecap");

      if (mStopRecordingCoroutine != null) {
        StopCoroutine (mStopRecordingCoroutine);
      }
    }

    private void ImplStartRecap () {
      if (mBallPositions.Count > 0) {
        StopCoroutine ("PlayRecap");
        StartCoroutine ("PlayRecap");
      }
    }

    private IEnumerator PlayRecap () {
      _Ball.gameObject.SetActive(true);
      SetBallMaterials(_ScenarioLogic.player._BallRenderer.materials);
      // Sample 0 is the start pose, so easing begins toward sample 1; each step eases from the
      // last reached sample to the next.
      int index = 1;
      float factor = 0f;
      mBallRigidbody.transform.position = mBallPositions[0];
      mBallRigidbody.isKinematic = true;
      Vector3 initialPos = mBallPositions[0];
      Quaternion initialRot = mBallRotations[0];

      while (index < mBallPositions.Count) {
        // Uses scaled time. With mSlowMoSpeed 0.3, factor reaches 1 after about 3.3 s, so every
        // recorded step is stretched over that span.
        factor += Time.deltaTime * mSlowMoSpeed;
        mBallRigidbody.transform.position = Vector3.Lerp (initialPos, mBallPositions[index], factor);
        mBallRigidbody.transform.rotation = Quaternion.Lerp (initialRot, mBallRotations[index], factor);

        // Fires on every frame the condition holds, not once. The z test compares world position
        // with mGoalCrossDistance.
        if (mBallRigidbody.transform.position.z >= mGoalCrossDistance ||
            (mBallPositionOnGoalPostHit != null &&
             mBallPositions[index] == mBallPositionOnGoalPostHit)) {

          if (OnGoalOrMissEvent != null) {
            OnGoalOrMissEvent();
          }
        }

        if (factor >= 1f) {
          factor = 0f;
          initialPos = mBallPositions[index];
          initialRot = mBallRotations[index];
          mBallRigidbody.transform.position = initialPos;
          mBallRigidbody.transform.rotation = initialRot;
          index++;
        }

        yield return null;
      }

      yield return new WaitForEndOfFrame();

      // Clearing the samples means a recording plays only once; the replay ball stays visible
      // until ImplReset.
      mBallPositions.Clear();
      mBallRotations.Clear();
    }

    private void ImplReset () {
      mBallPositionOnGoalPostHit = null;
      mRecord = false;
      mBallKicked = false;
      mCanReplay = false;
      mStopRecording = false;
      mBallRigidbody.isKinematic = true;
      mBallPositions.Clear();
      mBallRotations.Clear();
      _Ball.gameObject.SetActive(false);
    }

    public void SetBallMaterials (Material[] materials) {
      _Ball.materials = materials;
    }
  }
}
