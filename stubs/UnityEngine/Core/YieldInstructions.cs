// Stand-in for Unity's yield instructions (Unity engine): what a coroutine may yield. EngineLoop reads them
// to decide when the coroutine resumes.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal object m_WaitOn;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntil = -1f;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // an operation that completes on a later frame (scene loads, resource loads, unloads)
    public class AsyncOperation : YieldInstruction
    {
        internal Action m_OnComplete;
        internal int m_ReadyFrame;
        private bool m_IsDone;
        private bool m_AllowSceneActivation = true;

        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Progress stays at 0.9 until the operation is done and then jumps to 1, unlike Unity,
        /// where it climbs from 0 towards 0.9 as the load runs.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0.9f; } }
        public int priority { get; set; }

        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        private Action<AsyncOperation> m_Completed;

        internal AsyncOperation(Action onComplete)
        {
            m_OnComplete = onComplete;
            // The operation is ready no earlier than the next frame, whatever it loads, unlike
            // Unity, where completion waits for the real loading work.
            m_ReadyFrame = Time.frameCount + 1;
            EngineLoop.AddAsync(this);
        }

        // called by EngineLoop at the start of each frame; true when finished
        internal bool TryComplete()
        {
            if (m_IsDone) return true;
            if (Time.frameCount < m_ReadyFrame || !m_AllowSceneActivation) return false;
            m_IsDone = true;
            try { if (m_OnComplete != null) m_OnComplete(); }
            catch (Exception e) { Debug.LogException(e); }
            Action<AsyncOperation> done = m_Completed;
            m_Completed = null;
            if (done != null)
            {
                try { done(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return true;
        }
    }
}
