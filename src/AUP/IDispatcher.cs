/*
 * Contract with one call that takes an action to run and one that runs the pending action.
 */
using System;

namespace AUP
{
    public interface IDispatcher
    {
        void InvokeAction(Action fn);
        void InvokePendingAction();
    }
}
