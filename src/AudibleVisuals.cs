/*
 * Shows the rain and dust effects for audible cards and attaches the deflate particle effect to a
 * ghost ball. The rain and dust pivots follow the main camera while the local player has the turn,
 * and the observer camera otherwise. Each activation subscribes HandleTurnBegins to OnTurnDecided,
 * so the next turn decision hides the effects and removes that subscription. DeInit and
 * HandleTurnBegins share ImplDeInit, which treats a non-null pivot target as the sign that the
 * pivot is showing.
 */
using UnityEngine;
using SelneRa;
using SelneRa.Gameplay;

using TalmeVia.GamePlay.TurnBased;

public class AudibleVisuals : MonoBehaviour
{
    [ SerializeField ] private FollowTransform mRainPivot;
    [ SerializeField ] private FollowTransform mDustPivot;

    private enum WindDirection
    {
        Forward,
        Left,
        Right,
        Back
    }

    [ SerializeField ] private ParticleSystem mDeflateEffect;
    [ SerializeField ] private Transform mMainCamera;
    [ SerializeField ] private Transform mObserverCamera;

    public void DeInit()
    {
        ImplDeInit();
    }
    
    // this will handle the trigerring of the visual stuff when the rain audible card was used.
    public void RainVisuals()
    {
        Player player = PlayerManager.GetLocalPlayer<Player>();
        mRainPivot.gameObject.SetActive( true );
        mRainPivot._Target = player.pIsCurrentTurn ? mMainCamera : mObserverCamera;

        TurnbasedPunListener.OnTurnDecided += HandleTurnBegins;
    }

    public void StrongWindVisuals()
    {
        Player player = PlayerManager.GetLocalPlayer<Player>();
        mDustPivot.gameObject.SetActive( true );
        mDustPivot._Target = player.pIsCurrentTurn ? mMainCamera : mObserverCamera;

        Animator anim = mDustPivot.GetComponent<Animator>();
        if( anim != null )
        {
            // The trigger name is mirrored for the player who is not on turn. For example, wind
            // classed as Right fires "Right" for the current player and "Left" for the other one.
            WindDirection windDir = GetGeneratWindDirection();
            if( windDir == WindDirection.Back )
            {
                anim.SetTrigger( player.pIsCurrentTurn ? "Back" : "Forward" );
            }
            else if( windDir == WindDirection.Forward )
            {
                anim.SetTrigger( player.pIsCurrentTurn ? "Forward" : "Back" );
            }
            else if( windDir == WindDirection.Right )
            {
                anim.SetTrigger( player.pIsCurrentTurn ? "Right" : "Left" );
            }
            else if( windDir == WindDirection.Left )
            {
                anim.SetTrigger( player.pIsCurrentTurn ? "Left" : "Right" );
            }
        }
        
        // As with the rain, the dust stays visible until the next turn decision, when
        // HandleTurnBegins hides it.
        TurnbasedPunListener.OnTurnDecided += HandleTurnBegins;
    }

    public void OnDeflateActivated( Transform ghostBallTransform )
    {
        if( mDeflateEffect != null )
        {
            // The effect's grandparent is re-parented, so the whole rig above the particle system
            // moves with the ghost ball. This needs the effect to have at least two ancestors.
            // Zeroing localPosition then centres the rig on the ball.
            mDeflateEffect.transform.parent.transform.parent.SetParent( ghostBallTransform );
            mDeflateEffect.transform.parent.transform.parent.transform.localPosition = Vector3.zero;
            mDeflateEffect.gameObject.SetActive( true );
            mDeflateEffect.Play();
        }
    }
    
    
    private void HandleTurnBegins( bool isMyTurn )
    {
        ImplDeInit();
        TurnbasedPunListener.OnTurnDecided -= HandleTurnBegins;
    }

    /// <summary>
    /// A pivot is switched off only if its target is set, and its target is cleared at the same
    /// time. The deflate effect is deactivated but stays parented to the ghost ball.
    /// </summary>
    private void ImplDeInit()
    {
        if( mRainPivot._Target != null )
        {
            mRainPivot._Target = null;
            mRainPivot.gameObject.SetActive( false );
        }

        if( mDustPivot._Target != null )
        {
            mDustPivot._Target = null;
            mDustPivot.gameObject.SetActive( false );
        }

        if( mDeflateEffect != null )
        {
            mDeflateEffect.gameObject.SetActive( false );
        }
    }


    /// <summary>
    /// Buckets the last wind angle into four sectors. 315 to 360 and 0 to 45 give Right, above 45
    /// up to 135 gives Forward, above 135 up to 225 gives Left, and the rest gives Back. For
    /// example, 100 gives Forward, 270 gives Back and -10 gives Right through the &lt;= 45 test.
    /// </summary>
    private WindDirection GetGeneratWindDirection()
    {
        float windAngle = WindManager.Instance.pLastWindAngle;

        if( windAngle >= 315  || windAngle <= 45 )
        {
            return WindDirection.Right;
        }    
        else if( ( windAngle <= 90 && windAngle > 45 ) || ( windAngle >= 90 && windAngle <= 135 ) )
        {
            return WindDirection.Forward;
        }
        else if( ( windAngle <= 225 && windAngle > 135 ) )
        {
            return WindDirection.Left;
        }

        return WindDirection.Back;
    }

    private void HandleAudibleSelected( AudibleManager.AudibleType? type )
    {
        mRainPivot._Target = mMainCamera;
        AudibleManager.Instance.OnAudibleCardSelected -= HandleAudibleSelected;
    }
}
