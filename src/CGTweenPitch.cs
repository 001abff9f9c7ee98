/*
 * Plays a named sound on a chosen pool through the audio controller. After _StartDelay, it ramps
 * the sound's pitch toward _AudioScale over _TransitionTime and can stop the source when finished.
 */
using SelneRa;
using UnityEngine;
using System.Collections;

public class CGTweenPitch : MonoBehaviour
{
    public string _SoundName;
    public string _Category = "SFX";
    public bool _StopWhenDone;
    public float _StartDelay;
    public float _TransitionTime;

    [Range(-3f, 3f)]
    /// <summary>
    /// Audio pitch to tween to
    /// </summary>
    public float _AudioScale;
    public Direction _Direction;
    public Pool _AudioPool;

    AudioSource mSource;

    public enum Pool { SFX = 0, Music, VO };

    public enum Direction { Up, Down };

    /// <summary>
    /// Any pool value other than Music or SFX falls through to the VO play call.
    /// </summary>
    public void PlayAndTween(bool loop)
    {
        if( _AudioPool == Pool.Music )
        {
            Tween(AudioController.PlayMusic(_SoundName, _Category, loop));
        }
        else if( _AudioPool == Pool.SFX )
        {
            Tween(AudioController.PlaySFX(_SoundName, loop, _Category));
        }
        else
        {
            Tween(AudioController.PlayVO( _SoundName, loop, _Category ));
        }
        
    }

    public void Tween(AudioSource source)
    {
        mSource = source;

        if (mSource != null)
        {
            StartCoroutine("AudioPitchScale");
        }
    }

    IEnumerator AudioPitchScale()
    {
        float deltaPitch = 0f;
        float currentPitch = mSource.pitch;
        if (_Direction == Direction.Down)
        {
            // The step is the pitch difference divided by the number of fixed-timestep intervals
            // in the transition. For example, pitch 1, target 0.5, 1 second and a 0.02 fixed step
            // give -0.01 per step over 50 steps.
            deltaPitch = ((currentPitch - _AudioScale) / (_TransitionTime / Time.fixedDeltaTime)) * -1f;
        }

        if (_Direction == Direction.Up)
        {
            deltaPitch = ((_AudioScale - currentPitch) / (_TransitionTime / Time.fixedDeltaTime));
        }

        yield return new WaitForSeconds(_StartDelay);
        {
            int count = (int)(_TransitionTime / Time.fixedDeltaTime);
            while (count > 0)
            {
                currentPitch = currentPitch + deltaPitch;
                mSource.pitch = currentPitch;
                // Each step waits one rendered frame, while the step count comes from the fixed
                // timestep.
                yield return 0;
                count--;
            }
        }
        // Setting the target directly afterwards removes any rounding left by the repeated
        // additions.
        currentPitch = _AudioScale;
        mSource.pitch = currentPitch;

        if (_StopWhenDone)
        {
            AudioController.Stop(mSource);
        }
    }
}
