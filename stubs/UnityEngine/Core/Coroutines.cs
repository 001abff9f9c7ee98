// Part of the Unity engine stand-in: the coroutine scheduler, Invoke/InvokeRepeating and message lookup
// by name (like Unity, private methods count).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { None, Frame, Seconds, FixedUpdate, EndOfFrame, Custom, Coroutine, Async }

        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if ((object)owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Root = routine;
            c.m_MethodName = methodName;
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_All.ToArray())
                if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && match(c)) Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_All.Remove(c);
        }

        // runs the coroutine until it yields something that waits, or ends
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return; // stopped from inside
                if (!moved) { c.m_Stack.Pop(); continue; }

                object y = top.Current;
                c.m_WaitOn = null;
                if (y == null) { WaitFrame(c); return; }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null)
                {
                    c.m_Wait = Wait.Seconds;
                    c.m_ResumeTime = Time.time + ws.m_Seconds;
                    c.m_ResumeFrame = Time.frameCount + 1;
                    return;
                }
                if (y is WaitForFixedUpdate) { c.m_Wait = Wait.FixedUpdate; return; }
                if (y is WaitForEndOfFrame) { c.m_Wait = Wait.EndOfFrame; return; }
                CustomYieldInstruction cy = y as CustomYieldInstruction;
                if (cy != null)
                {
                    if (!KeepWaiting(c, cy)) continue;
                    c.m_Wait = Wait.Custom; c.m_WaitOn = cy; return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done) continue;
                    c.m_Wait = Wait.Coroutine; c.m_WaitOn = other; return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    if (op.isDone) continue;
                    c.m_Wait = Wait.Async; c.m_WaitOn = op; return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { c.m_Stack.Push(nested); continue; }
                WaitFrame(c);
                return;
            }
        }

        private static bool KeepWaiting(Coroutine c, CustomYieldInstruction cy)
        {
            try { return cy.keepWaiting; }
            catch (Exception e)
            {
                Debug.LogException(e, c.m_Owner);
                Finish(c);
                return true;
            }
        }

        private static void WaitFrame(Coroutine c)
        {
            c.m_Wait = Wait.Frame;
            c.m_ResumeFrame = Time.frameCount + 1;
        }

        private static bool Due(Coroutine c, Wait phase)
        {
            switch (c.m_Wait)
            {
                case Wait.Frame: return phase == Wait.Frame && Time.frameCount >= c.m_ResumeFrame;
                case Wait.Seconds: return phase == Wait.Frame && Time.frameCount >= c.m_ResumeFrame && Time.time >= c.m_ResumeTime;
                case Wait.FixedUpdate: return phase == Wait.FixedUpdate;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
                case Wait.Custom: return phase == Wait.Frame && !KeepWaiting(c, (CustomYieldInstruction)c.m_WaitOn);
                case Wait.Coroutine: return phase == Wait.Frame && ((Coroutine)c.m_WaitOn).m_Done;
                case Wait.Async: return phase == Wait.Frame && ((AsyncOperation)c.m_WaitOn).isDone;
            }
            return false;
        }

        // resumes every coroutine whose wait ends in this phase (Frame = after Update)
        internal static void Resume(Wait phase)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (!Due(c, phase)) continue;
                if (c.m_Done) continue;
                c.m_Wait = Wait.None;
                Advance(c);
            }
        }

        internal static void Clear() { s_All.Clear(); }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Rate;
        }

        private static readonly List<Entry> s_All = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            if (rate != -1f && rate <= 0f)
            {
                Debug.LogError("InvokeRepeating: " + rate + " is not a valid repeat rate");
                return;
            }
            s_All.Add(new Entry { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, time), Rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            s_All.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_All.Exists(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in s_All.ToArray())
            {
                if (!s_All.Contains(e)) continue;
                if (!e.Owner) { s_All.Remove(e); continue; }
                if (Time.time < e.Due) continue;
                if (e.Rate > 0f) e.Due += e.Rate;
                else s_All.Remove(e);
                // With no value, FindMethod also takes a method with one reference-type parameter,
                // and prefers it to a parameterless method of the same class, so Invoke here can
                // call such a method with null; Unity's Invoke calls only methods that take no
                // parameters.
                MethodInfo m = Messages.FindMethod(e.Owner.GetType(), e.Method, null);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Messages.Call(e.Owner, m, null);
            }
        }

        internal static void Clear() { s_All.Clear(); }
    }

    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_NoArg = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // a parameterless instance method of that name, searched from the most derived type up (cached)
        internal static MethodInfo FindNoArg(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_NoArg.TryGetValue(type, out byName)) s_NoArg[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (byName.TryGetValue(name, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (found != null && !found.IsGenericMethodDefinition) break;
                found = null;
            }
            byName[name] = found;
            return found;
        }

        // a method of that name taking no argument or one argument that can take the value
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo noArg = null;
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                    if (ps.Length == 1 && value == null && !ps[0].ParameterType.IsValueType) return m;
                    if (ps.Length == 0) noArg = m;
                }
                if (noArg != null) return noArg;
            }
            return null;
        }

        // calls the method, logging an exception as Unity does; an IEnumerator result starts a coroutine
        internal static object Call(MonoBehaviour target, MethodInfo m, object value)
        {
            object result = null;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
            IEnumerator routine = result as IEnumerator;
            // Any method called here that returns an IEnumerator starts a coroutine, Update
            // included, which then starts a new one each frame; Unity does not run Update as a
            // coroutine and logs an error instead.
            if (routine != null && target && target.gameObject.activeInHierarchy) Coroutines.Start(target, routine, m.Name);
            return result;
        }

        // a life-cycle message (Awake, Update...) if the script has it
        internal static void CallMessage(MonoBehaviour target, string name)
        {
            MethodInfo m = FindNoArg(target.GetType(), name);
            if (m != null) Call(target, m, null);
        }

        internal static bool HasMessage(MonoBehaviour target, string name)
        {
            return FindNoArg(target.GetType(), name) != null;
        }

        // SendMessage on one object: every MonoBehaviour with the method gets it; true if any had it
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!mb) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                Call(mb, m, value);
            }
            return received;
        }
    }
}
