// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction. Listeners added in code are
// called by Invoke in the order added; persistent (inspector-set) calls are kept as target/method-name
// pairs, none unless the object was set up with some (a prefab file names the target by its object: the
// method is called on the script of that object that has it).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal sealed class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private readonly List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return index >= 0 && index < m_PersistentCalls.Count ? m_PersistentCalls[index].target : null; }
        public string GetPersistentMethodName(int index) { return index >= 0 && index < m_PersistentCalls.Count ? m_PersistentCalls[index].methodName : null; }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        protected void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(d); }
        protected void RemoveDelegate(Delegate d) { if (d != null) m_Listeners.Remove(d); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!call.target || string.IsNullOrEmpty(call.methodName)) continue;
                GameObject go = call.target as GameObject;
                MonoBehaviour[] scripts = go != null ? go.GetComponents<MonoBehaviour>() : new[] { call.target as MonoBehaviour };
                foreach (MonoBehaviour mb in scripts)
                {
                    System.Reflection.MethodInfo m = mb ? FindCall(mb.GetType(), call.methodName, args) : null;
                    if (m == null) continue;
                    object[] taken = new object[m.GetParameters().Length];
                    Array.Copy(args, taken, taken.Length);
                    try { m.Invoke(mb, taken); }
                    catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
            // DynamicInvoke wraps a listener's exception in TargetInvocationException, and the
            // listeners after it in the list are not called; in Unity the listener's own exception
            // type is what the caller sees.
            foreach (Delegate d in m_Listeners.ToArray()) d.DynamicInvoke(args);
        }

        // the method of that name taking the most of the event's arguments (leading ones, by type)
        static System.Reflection.MethodInfo FindCall(Type type, string name, object[] args)
        {
            System.Reflection.MethodInfo best = null;
            foreach (System.Reflection.MethodInfo m in type.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (m.Name != name) continue;
                System.Reflection.ParameterInfo[] ps = m.GetParameters();
                if (ps.Length > args.Length || (best != null && ps.Length <= best.GetParameters().Length)) continue;
                bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (fits) best = m;
            }
            return best;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }
}
