/*
 * Forwards each Animator state machine callback this behaviour receives to a matching static
 * event. Code outside the animator can then react to state enters, exits, moves and updates
 * without holding the behaviour instance.
 */
using UnityEngine;
using System;

public class CGStateMachineBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// These events are static and shared by all instances, so a subscriber hears callbacks from
    /// every animator and layer using this behaviour. It must filter by the animator or layer index
    /// it is given.
    /// </summary>
    public static Action<Animator, AnimatorStateInfo, int> OnStateEnterEvent;
    public static Action<Animator, AnimatorStateInfo, int> OnStateExitEvent;
    public static Action<Animator, int> OnStateMachineEnterEvent;
    public static Action<Animator, int> OnStateMachineExitEvent;
    public static Action<Animator, AnimatorStateInfo, int> OnStateMoveEvent;
    public static Action<Animator, AnimatorStateInfo, int> OnStateUpdateEvent;

    /// <summary>
    /// Each override runs the base method first and then raises its event only when it has a
    /// subscriber, which avoids calling a null delegate.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (OnStateEnterEvent != null)
        {
            OnStateEnterEvent(animator, stateInfo, layerIndex);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if (OnStateExitEvent != null)
        {
            OnStateExitEvent(animator, stateInfo, layerIndex);
        }
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineEnter(animator, stateMachinePathHash);

        if (OnStateMachineEnterEvent != null)
        {
            OnStateMachineEnterEvent(animator, stateMachinePathHash);
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineExit(animator, stateMachinePathHash);

        if (OnStateMachineExitEvent != null)
        {
            OnStateMachineExitEvent(animator, stateMachinePathHash);
        }
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateMove(animator, stateInfo, layerIndex);

        if (OnStateMoveEvent != null)
        {
            OnStateMoveEvent(animator, stateInfo, layerIndex);
        }
    }

    /// <summary>
    /// This fires on each frame the state is active, so its subscribers run per frame for every
    /// animator using this behaviour.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        if (OnStateUpdateEvent != null)
        {
            OnStateUpdateEvent(animator, stateInfo, layerIndex);
        }
    }

}
