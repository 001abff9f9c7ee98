// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of game scripts. Its messages (Awake,
// Start, Update...) are found by name and called by EngineLoop; coroutines and Invoke run on the
// stand-in clock.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // life-cycle bookkeeping (EngineLoop)
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        // ---------------------------------------------------------------- coroutines
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Given a null routine, this stub logs an error and returns null, while Unity throws a
            // NullReferenceException instead.
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => ReferenceEquals(c.m_Root, routine)); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => ReferenceEquals(c, routine)); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_MethodName == methodName); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        // ---------------------------------------------------------------- Invoke
        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        /// <summary>
        /// Unity throws a UnityException for a repeat rate at or below 0.00001 that is not zero,
        /// but this stub checks no rate and only maps -1 to 0.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate == -1f ? 0f : repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
        public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
    }
}
