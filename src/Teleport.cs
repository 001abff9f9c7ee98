/*
 * Lets the ball pass through defenders and appear past the aim reticle. Initialize plays the
 * particle and turns off physics collisions between the ball layer and the defender layer. Before
 * the kick, the particle follows the reticle. After the kick, the ball's mesh and trail are hidden
 * until its z passes the reticle's z. The ball then reappears and the collisions come back on, and
 * OnDestroy turns them back on as well.
 */
using TalmeVia.GamePlay.AimControlSystem;
using System;
using UnityEngine;

public class Teleport : PowerupEffect
{
    private bool mIsTeleported;
    [SerializeField]
    private LayerMask mBallLayer;
    [SerializeField]
    private LayerMask mDefenderLayer;
    private int mBallLayerNum;
    private int mDefenderLayerNum;

    [SerializeField]
    private ParticleSystem mTeleportParticle;

    private MeshRenderer mBallRenderer;
    private Rigidbody mBallRigidBody;
    private TrailRenderer mBallTrailRenderer;

    public override void Initialize(UnityEngine.Transform ball, UnityEngine.Transform foot, UnityEngine.Vector3 goalPoint)
    {
        base.Initialize(ball, foot, goalPoint);

        mTeleportParticle.Play(); 

        // A mask with one bit set maps to its layer index through log base 2; a mask value of 256
        // gives layer 8.
        mBallLayerNum = Convert.ToInt32(Mathf.Log(mBallLayer.value, 2));
        mDefenderLayerNum = Convert.ToInt32(Mathf.Log(mDefenderLayer.value, 2));
        Physics.IgnoreLayerCollision(mBallLayerNum, mDefenderLayerNum, true);
        mIsTeleported = false;

        mBallRigidBody = PowerupManager.Instance._MatchLogic.scenarioLogic.player.ballRigidbody;
        mBallRenderer = PowerupManager.Instance._MatchLogic.scenarioLogic.player._BallRenderer;
        mBallTrailRenderer = mBallRigidBody.GetComponent<TrailRenderer>();

        if (powerupAudio != null)
        {
            powerupAudio.AddPower("Fireball");
        }
    }

    public override void Cleanup(float vfx, float self)
    {
        base.Cleanup(vfx, self);
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (!kicked)
        {
            mTeleportParticle.transform.position = AimControlManager.Instance._Reticle3d.position;
        }

         if (kicked && !mIsTeleported)
        {
            // This runs every frame after the kick until the ball passes the reticle, so the ball
            // stays hidden the whole time.
            mBallRenderer.enabled = false;
            mBallTrailRenderer.enabled = false;

            if (mBallRigidBody.transform.position.z > AimControlManager.Instance._Reticle3d.position.z)
            {
                mIsTeleported = true;
                mBallRenderer.enabled = true;
                mBallTrailRenderer.enabled = true;
                Physics.IgnoreLayerCollision(mBallLayerNum, mDefenderLayerNum, false);
            }
        }
        base.Update();
    }

    private void OnDestroy()
    {
        // Turns the layer collisions back on in case the object is destroyed before the ball
        // passed the reticle.
        Physics.IgnoreLayerCollision(mBallLayerNum, mDefenderLayerNum, false);
    }

}
