/*
 * Applies a constant wind acceleration to the kicked ball and shows the wind on a panel.
 * SetWindDirectionAndForce stores the angle and a clamped force in metres per second, and Init
 * supplies the ball's rigidbody. On kick impact, StartWindEffect turns the angle into a world
 * direction relative to the camera and enables the component. FixedUpdate then adds the same
 * velocity step each physics tick until the scenario completes. Scenario and transition events
 * show or hide the panel, which stays hidden while the force is zero.
 */
using System;
using UnityEngine;
using TalmeVia.GamePlay.AimControlSystem;

/*
 * Sets wind direction and force when queried at startup, listens to
 * the ball's kick input to trigger wind effect.
 */
public class WindManager : MonoBehaviour 
{
    [Header("scenario logic")]
    [SerializeField] private ScenarioLogic mScenarioLogic;

    [Header("UI")]
    [SerializeField] private GameObject mPanelWind;
    [SerializeField] private UILabel mLblWindSpeed;
    [SerializeField] private Transform mTransforWindDirection;
    [SerializeField] private Transform mlblWindSpeedBackground;
    [SerializeField] private Camera mWind3DArrowCamera;

    [SerializeField] private Transform mlblWindIphoneXPos;
    [SerializeField] private Transform mWind3DArrowCameraIphoneXPos;

    // Mph to mps conversion value.
    public const float pMinWind = 0f;
	public const float pMaxWind = 36f; // in mph
    public const float pMpsToMph = 2.23694f;

    /// <summary>
    /// The inspector range for mWindForce is in mph, but SetWindDirectionAndForce stores it
    /// converted to metres per second.
    /// </summary>
    [Header("Private variables")]
    [SerializeField, Range(pMinWind, pMaxWind)] 
    private float mWindForce = 0.25f;
    private const float mDefaultSpriteRotation = 90f;

    private static WindManager mInstance;
    private Vector3    mWindDirection;
    private Vector3    mVelocityToApply;
    private Transform  mMainCam;
    private float      mLastWindAngle;

    Rigidbody mBallRigidBody;

    #region Getters
    public static WindManager Instance
    {
        get { return mInstance;  }
    }
    public ScenarioLogic pScenarioLogic
    { get { return mScenarioLogic; } }

    public float pWindForce
    { get { return mWindForce; } }

    public Transform pMainCam
    {  get { return mMainCam; } }
    
    public float pLastWindAngle
    {  get { return mLastWindAngle; } }
    #endregion

    private void Awake() 
    {
        // The first instance becomes the shared Instance; a later one destroys only its own
        // component.
        if (mInstance == null) 
        {
            mInstance = this;
        } 
        else 
        {
            Destroy(this);
        }

        if(MobileUtilities.IsIPhoneX())
        {
            mWind3DArrowCamera.transform.position = mWind3DArrowCameraIphoneXPos.position;
            mlblWindSpeedBackground.position = mLblWindSpeed.transform.position = mlblWindIphoneXPos.position;
        }

        PrototypePlayer.OnKickImpactTrigger += StartWindEffect;
        mScenarioLogic.OnScenarioComplete += StopWindEffect;
        ScenarioLogic.OnScenarioStart += OnScenarioStart;
        UITurnbased.OnTransitionOutComplete += OnTransitionOutComplete;
        UITurnbased.OnTransitionInStart += OnTransitionInStart;

        mPanelWind.SetActive(false);
        // Starting disabled keeps FixedUpdate from applying wind until StartWindEffect enables the
        // component.
        this.enabled = false;
    }

    /// <summary>
    /// Removes every subscription made in Awake so static events stop calling into a destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        PrototypePlayer.OnKickImpactTrigger -= StartWindEffect;
        mScenarioLogic.OnScenarioComplete -= StopWindEffect;
        ScenarioLogic.OnScenarioStart -= OnScenarioStart;
        UITurnbased.OnTransitionOutComplete -= OnTransitionOutComplete;
        UITurnbased.OnTransitionInStart -= OnTransitionInStart;
    }

    private void OnTransitionOutComplete(bool obj)
    {
        if(mWindForce != 0)
            mPanelWind.SetActive(true);
    }

    private void OnTransitionInStart(bool obj)
    {
        mPanelWind.SetActive(false);
    }

    private void FixedUpdate() 
    {
        // Wind is skipped while AeroDynamic is active, or while Teleport is active and the ball is
        // not rendered.
        if (PowerupManager.PowerupIsActive(PowerupType.AeroDynamic))
            return;
        if (PowerupManager.PowerupIsActive(PowerupType.Teleport) && !PowerupManager.Instance._MatchLogic.scenarioLogic.player._BallRenderer.enabled)
            return;
        if (mBallRigidBody)
        {
            // Adding mWindForce * fixedDeltaTime each tick gives a constant acceleration of
            // mWindForce m/s²; 36 mph is about 16.09 m/s, so with a 0.02 s step the ball gains
            // about 0.32 m/s per tick.
            mBallRigidBody.velocity += mVelocityToApply;
        }

        // The zero check means the reticle-to-ball distance and the speed change since the kick
        // are recorded once per kick, when the ball first passes z = 0.
        if (mBallRigidBody.transform.position.z > 0 && _DistanceAffected == 0)
        {
            _DistanceAffected = Vector3.Distance(AimControlManager.Instance._Reticle3d.transform.position, mBallRigidBody.transform.position);
            _SpeedAffected = Mathf.Abs(_InitialVelocity.magnitude - mBallRigidBody.velocity.magnitude);
        }
    }

    #region Public functions
    
    public void Init(Rigidbody ballRigidBody) 
    {
        mBallRigidBody = ballRigidBody;
    }

    public void SetWindDirectionAndForce(float windForce, float windAngle, Transform mCam) 
    {
        mMainCam = mCam;
        mLastWindAngle = windAngle;

        // The label shows the value as passed, before clamping.
        mLblWindSpeed.text = windForce.ToString("0.##mph");
        // Offsets by the sprite's 90-degree rest rotation: an angle of 90 gives 360 (no turn), and
        // 0 gives 450, which is a 90-degree turn.
        mTransforWindDirection.rotation = Quaternion.Euler(new Vector3(0, 360 - (mLastWindAngle - mDefaultSpriteRotation), 0));
        // For example, 10 mph is stored as about 4.47 m/s.
        mWindForce = Mathf.Clamp(windForce, pMinWind, pMaxWind) / pMpsToMph;
    }

    public void SetWindPanelState(bool state)
    {
        if(mWindForce != 0)
            mPanelWind.SetActive(state);
    }
    #endregion

    #region Private functions
    private void StopWindEffect(ScenarioLogic inLogic, bool inBonusShot, bool isGoal) 
    {
        this.enabled = false;
    }
    void OnScenarioStart(string inStr, bool inBool) 
    {
        // The panel is shown at scenario start only in turn-based matches.
        if (StageManager.CurrentMatchType == MatchType.TurnBased && mWindForce != 0)
        mPanelWind.SetActive (true);
    }
    private void StartWindEffect() 
    {
        // Vector3.Angle is unsigned (0 to 180), so the camera's x position picks the side; 30
        // becomes 330 when the camera is at positive x.
        float lAngle = Vector3.Angle(mMainCam.transform.forward, Vector3.forward);

        if(mMainCam.transform.position.x > 0)
        {
            lAngle = 360 - lAngle;
        }
        // The result overwrites mLastWindAngle in radians, so pLastWindAngle reads radians after a
        // kick until SetWindDirectionAndForce runs again.
        mLastWindAngle -= lAngle;

        mLastWindAngle *= Mathf.Deg2Rad;

        // 0 points along +x and 90 degrees along +z; wind at 90 with the camera facing +z at x = 0
        // gives (0, 0, 1).
        mWindDirection = new Vector3(Mathf.Cos(mLastWindAngle), 0.0f, Mathf.Sin(mLastWindAngle)).normalized;
        mVelocityToApply = mWindForce * mWindDirection * Time.fixedDeltaTime;

        this.enabled = true;
        // Resetting the distance lets FixedUpdate record it again for this kick, and the saved
        // velocity is the baseline for _SpeedAffected.
        _DistanceAffected = 0;
        _InitialVelocity = mBallRigidBody.velocity;
	}
    #endregion

    public Vector3 _InitialVelocity = Vector3.zero;
    public float _SpeedAffected = 0, _DistanceAffected = 0;
}
