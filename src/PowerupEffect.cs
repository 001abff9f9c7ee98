using UnityEngine;

/// <summary>
/// Base of the power-up effects (fire ball, multi ball, slacken, teleport...): the object
/// PowerupManager creates when a power-up is activated. It follows the ball it was set on, hears
/// of the kick, goal, miss and end of the scenario, and removes itself (and its visual effect)
/// when cleaned up.
/// </summary>
public class PowerupEffect : MonoBehaviour
{
    public PowerupType type = PowerupType.Undefined;
    /// <summary>
    /// The visual effect; it rides on the ball until the kick.
    /// </summary>
    public GameObject vfxObject;
    public ParticleSystem[] initializationParticles = new ParticleSystem[0];
    /// <summary>
    /// Seconds before the visual effect and the effect itself are destroyed at cleanup.
    /// </summary>
    public float vfxDestroyDelay = 1f;
    public float selfDestroyDelay = 1f;

    protected PowerupAudioController powerupAudio;
    /// <summary>
    /// The ball the effect was set on, and its rigidbody.
    /// </summary>
    protected Transform ballTarget;
    protected Rigidbody ballRigidbody;
    protected Transform footTarget;
    protected Vector3 goalPoint;
    protected bool kicked;
    protected bool initialized;
    protected bool flaggedForCleanup;

    public virtual void Initialize(Transform ball, Transform foot, Vector3 goalPoint)
    {
        ballTarget = ball;
        ballRigidbody = ball != null ? ball.GetComponent<Rigidbody>() : null;
        footTarget = foot;
        this.goalPoint = goalPoint;
        powerupAudio = PowerupManager.Instance != null ? PowerupManager.Instance.powerupAudio : null;
        kicked = false;
        flaggedForCleanup = false;
        initialized = true;
    }

    protected virtual void Update()
    {
        if (initialized && !kicked && vfxObject != null && ballTarget != null)
        {
            vfxObject.transform.position = ballTarget.position;
        }
    }

    public virtual void HandleOnKick()
    {
        kicked = true;
    }

    public virtual void HandleOnGoal()
    {
    }

    public virtual void HandleOnMiss()
    {
    }

    /// <summary>
    /// The scenario is over: the effect cleans itself up (once).
    /// </summary>
    public virtual void HandleEndScenario()
    {
        if (!initialized)
            return;

        initialized = false;
        Cleanup(vfxDestroyDelay, selfDestroyDelay);
    }

    public void Cleanup()
    {
        Cleanup(vfxDestroyDelay, selfDestroyDelay);
    }

    /// <summary>
    /// Removes the listeners and destroys the visual effect after vfx seconds and the effect after
    /// self seconds; a second call does nothing.
    /// </summary>
    public virtual void Cleanup(float vfx, float self)
    {
        if (flaggedForCleanup)
            return;
        flaggedForCleanup = true;
        RemoveListeners();

        if (vfxObject != null)
        {
            Destroy(vfxObject, vfx);
        }
        Destroy(gameObject, self);
    }

    protected virtual void RemoveListeners()
    {
    }
}
