using UnityEngine;

/// <summary>
/// Sets animator triggers on request (a tutorial step plays a highlighted object's animation).
/// </summary>
public class AnimatorEvents : MonoBehaviour
{
    public Animator _Animator;
    public string[] _Triggers = new string[0];

    /// <summary>
    /// Sets each trigger of _Triggers on the animator (this object's when none is set).
    /// </summary>
    public void TriggerEvents()
    {
        Animator animator = _Animator != null ? _Animator : GetComponent<Animator>();
        if (animator == null || _Triggers == null)
            return;

        foreach (string trigger in _Triggers)
        {
            if (!string.IsNullOrEmpty(trigger))
                animator.SetTrigger(trigger);
        }
    }
}
