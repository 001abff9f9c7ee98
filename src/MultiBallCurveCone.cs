/*
 * Fires a cone of extra balls taken from the children of _BallRoot. Awake collects every
 * CollisionAnnouncer under it, including inactive ones, makes each one kinematic, moves it under
 * the content parent and gives it the current ball's material. Before the kick, Update pins the
 * first two balls to their targets at a small size. ApplyKick activates the first
 * _numberOfBallsToShoot balls and launches them from the ghost ball with random offsets, and
 * ApplyCurl adds the same curl to each. Static events announce Initialize and Cleanup, and
 * OnDestroy removes the balls, which are no longer children of this object.
 */
using TalmeVia.GamePlay.AimControlSystem;
using SelneRa;
using UnityEngine;

public class MultiBallCurveCone : PowerupEffect
{

	[Header("Ball Root")]
	public Transform _BallRoot;

	[Header("Number of balls must < number of child in _BallRoot")]
	public int _numberOfBallsToShoot = 5;
	public float _XAxisVariation = 4f;
	public float _YAxisVariation = 2f;

	//Clamp to this value if x&y value are too close to 0
	public float _XYAxisMinimumVariation = 1f;

	public MultiBallCurveConeNetworkHandler _MultiBallCurveConeNetworkHandler;

    private CollisionAnnouncer[] mExtraBalls;
	public CollisionAnnouncer[] _ExtraBalls
	{
		get { return mExtraBalls; }
	}
	public Transform ballATarget;
	public Transform ballBTarget;

	private CollisionAnnouncer ballCollisionAnnouncer;

	public static event System.Action OnInitialize;

	public override void Initialize(Transform ball, Transform foot, Vector3 goalPoint)
	{
		base.Initialize(ball, foot, goalPoint);
		// The goal counts the shot balls plus the main ball; with the default of 5 it expects 6.
		Goal._NumberOfBallsForMultiBallPowerUp = _numberOfBallsToShoot + 1;

		if (OnInitialize != null)
			OnInitialize();
	}

    public static event System.Action OnCleanup;
    public override void Cleanup(float vfx, float self)
	{
		if (OnCleanup != null)
			OnCleanup();
		base.Cleanup(vfx, self);
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Only the first two balls are pinned before the kick; all balls are resized in ApplyKick.
		if (!kicked)
		{
			// We're not kicked yet, we need to be synched with the target
			if (mExtraBalls[0] != null && mExtraBalls[1] != null)
			{
				mExtraBalls[0].transform.position = ballATarget.position;
				mExtraBalls[1].transform.position = ballBTarget.position;
				mExtraBalls[1].transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
				mExtraBalls[0].transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			}
		}

		base.Update();
	}

	public void ApplyKick(Vector3 velocity)
	{
        for(int i = 0; i < mExtraBalls.Length; i++)
        {
            // Balls past _numberOfBallsToShoot are turned off, so they stay out of the shot.
            if(i < _numberOfBallsToShoot)
            {
                mExtraBalls[i].gameObject.SetActive(true);

                //Randomize all balls V3 direction
                mExtraBalls[i].transform.position = PowerupManager.Instance._MatchLogic.scenarioLogic.player.ghostBall.transform.position;
                mExtraBalls[i].transform.localScale = PowerupManager.Instance._MatchLogic.scenarioLogic.ball.transform.localScale;
                mExtraBalls[i].rigidbody.isKinematic = false;
                // More curve gives less spread, with a floor of _XYAxisMinimumVariation. With the
                // defaults and pCurvePercentage 0.5, newX = 4 * 0.5 = 2 and newY = 2 * 0.5 = 1. At
                // 0.9 both fall below 1 and are raised to 1.
                float newX = _XAxisVariation * (1 - AimControlManager.Instance.pCurvePercentage);
                float newY = _YAxisVariation * (1 - AimControlManager.Instance.pCurvePercentage);

                if(newX < _XYAxisMinimumVariation)
                {
                    newX = _XYAxisMinimumVariation;
                }

                if(newY < _XYAxisMinimumVariation)
                {
                    newY = _XYAxisMinimumVariation;
                }

                // Both X and Y vary randomly within their symmetric ranges.
                mExtraBalls[i].rigidbody.velocity = velocity + new Vector3(Random.Range(-newX, newX), Random.Range(-newY, newY), 0);
            }
            else
            {
                mExtraBalls[i].gameObject.SetActive(false);
            }
        }
        
    }

	public void ApplyCurl(Vector3 vel)
	{
        for(int i = 0; i < _numberOfBallsToShoot; i++)
        {
            // If more balls are requested than exist, the extras are skipped and a warning is
            // logged for each one.
            if (i < mExtraBalls.Length)
            {
                if (mExtraBalls[i] != null && mExtraBalls[i].rigidbody != null)
                {
                    mExtraBalls[i].rigidbody.velocity += vel;
                }
            }
            else
            {
                SelneRa.CGDebug.LogWarningFormat(SelneRa.CGDebug.Mask.Gameplay, "You are shooting too many balls on curve, make sure you at least have {0} % curve amount to shoot {1} balls", _numberOfBallsToShoot, _numberOfBallsToShoot);
            }
        }
	}

    public void ChangeMaterialToMatchCurrentBall()
    {
		for (int i = 0; i < mExtraBalls.Length; ++i)
        {
			mExtraBalls[i].gameObject.GetComponent<MeshRenderer>().material = PowerupManager.Instance._MatchLogic.scenarioLogic.player._BallRenderer.material;
		}
	}

	public void SendOpponentsMessageToInstantiateMe()
    {
		_MultiBallCurveConeNetworkHandler.SendOpponentsMessageToInstantiateMe();
	}

	private void Awake()
    {
        // Passing true also finds inactive children, so balls disabled in the prefab are included.
        mExtraBalls = _BallRoot.GetComponentsInChildren<CollisionAnnouncer>(true);

        for (int i = 0; i < mExtraBalls.Length; i++)
        {
            mExtraBalls[i].rigidbody.isKinematic = true;
            mExtraBalls[i].transform.parent = ContentLoader.Instance.contentParent;
        }

		ChangeMaterialToMatchCurrentBall();
	}

    private void OnDestroy()
    {
        // Needed because Awake moved the balls out from under this object, so destroying it
        // doesn't destroy them.
        for (int i = mExtraBalls.Length - 1; i >= 0; i--)
        {
            if (mExtraBalls[i] != null)
            {
                Destroy(mExtraBalls[i].gameObject);
            }
        }
    }
}
