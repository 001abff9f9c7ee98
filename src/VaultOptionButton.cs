/*
 * Fades the button's alpha from 0 to 1 each time it is enabled and turns its particle effect on
 * only when the fade finishes. The particles are switched off again on disable.
 */
using UnityEngine;

[RequireComponent(typeof(TweenAlpha))]
public class VaultOptionButton : MonoBehaviour
{
    public GameObject _ParticleSystem;
    private TweenAlpha _tweenAlpha;

    void Awake()
    {
        _tweenAlpha = GetComponent<TweenAlpha>();
        _tweenAlpha.enabled = false;
        _tweenAlpha.eventReceiver = gameObject;
        // The tween calls this method by its name on eventReceiver when it finishes, so renaming
        // EnableParticles breaks that link.
        _tweenAlpha.callWhenFinished = "EnableParticles";
        _tweenAlpha.from = 0f;
        _tweenAlpha.to = 1f;

        if (_ParticleSystem != null)
        {
            _ParticleSystem.SetActive(false);
        }
        else
        {
            Debug.LogError("Please assign _ParticleSystem under : " + name);
        }
    }

    void OnEnable()
    {
        // Restarting from the start value makes every enable replay the full fade before the
        // particles appear.
        _tweenAlpha.ResetTween();
        _tweenAlpha.enabled = true;
    }

    void OnDisable()
    {
        // Hiding the particles here means the next enable shows them again only after the fade
        // completes.
        if (_ParticleSystem != null)
        {
            _ParticleSystem.SetActive(false);
        }
    }

    void EnableParticles()
    {
        if (_ParticleSystem != null)
        {
            _ParticleSystem.SetActive(true);
        }
    }
}
