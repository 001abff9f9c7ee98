/*
 * Extends the transform observer so that a remote strafing defender keeps sliding sideways when
 * network updates are late. After the base interpolation runs, once more time than
 * allowedDelayBeforeSimulateMotion has passed without a packet, the defender moves along its right
 * axis. Reading a packet restarts that wait.
 */
using SelneRa;
using SelneRa.Gameplay;
using TalmeVia.GamePlay.ViewObserver;
using UnityEngine;

public class CGDefenderObserver : CGPhotonTransformObserver
{
    [ SerializeField ] private Defender defender;
    [ SerializeField ] private Animator animator;
    private float currentDelay = 0;
    
    private float lastReceivedDataAt;

    [ SerializeField ] private float allowedDelayBeforeSimulateMotion = 0.1f;

    /// <summary>
    /// Seconds, in Photon network time, since the timestamp of the last packet received.
    /// </summary>
    private float pLap
    {
        get { return ( float ) ( PhotonNetwork.time - lastReceivedDataAt ); }
    }
    
    protected override void ObserverUpdate()
    {
        base.ObserverUpdate();
        if ( !pView.isMine && defender.pType == ObstacleType.StrafingDefender )
        {
            currentDelay += Time.deltaTime;
            if ( currentDelay > allowedDelayBeforeSimulateMotion )
            {
                // The step grows with the packet's age. With Direction -1 and pLap 0.5, the
                // defender moves 0.5 units per second to its left.
                transform.localPosition += transform.right * animator.GetInteger( "Direction" ) * pLap * Time.deltaTime;
            }
        }
        else
        {
            currentDelay = 0;
        }
    }

    public override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
    {
        base.OnPhotonSerializeView( stream, info );
        
        if ( stream.isReading )
        {
            lastReceivedDataAt = ( float ) info.timestamp;
            currentDelay = 0;
        }
    }
}
