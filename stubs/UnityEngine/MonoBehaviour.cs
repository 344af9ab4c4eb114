// Stand-in for the Unity engine (MonoBehaviour, coroutines, Invoke), headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal int lastFrame = -1;
        internal object waitingFor;
        internal float resumeAt;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
        }

        // Runs one step; false when finished.
        internal void MoveNext()
        {
            lastFrame = Time.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) { done = true; return; }
            waitingFor = routine.Current;
            if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (waitingFor is IEnumerator nested) waitingFor = owner.StartCoroutine(nested);
        }

        internal bool Ready => waitingFor switch
        {
            WaitForSeconds _ => Time.time + 1e-4f >= resumeAt,
            Coroutine c => c.done,
            _ => true,
        };
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledActive;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            if (!CanStart()) return null;
            var routine = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            return routine == null ? null : Begin(routine, methodName);
        }
        bool CanStart()
        {
            if (gameObject.activeInHierarchy && !destroyed) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return false;
        }
        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null || !CanStart()) return null;
            var co = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(co);
            co.MoveNext();
            return co;
        }

        /// <summary>
        /// Only the enumerator overload exists in this stub, while Unity's MonoBehaviour can also
        /// stop a coroutine by its Coroutine handle or by method name, and has StopAllCoroutines.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.owner == this && c.routine == routine);

        /// <summary>
        /// This stub has no repeating invoke or cancel by name, which Unity's MonoBehaviour offers
        /// as InvokeRepeating and CancelInvoke(string).
        /// </summary>
        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    // Finds and calls messages by name, any access, most derived declaration first (called virtually).
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo Find(Type type, string name, int paramCount = 0)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name, paramCount), out var m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(Flags))
                        if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
                return cache[(type, name, paramCount)] = m;
            }
        }

        internal static void Send(MonoBehaviour target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m != null) Call(target, m);
        }

        internal static void Call(object target, MethodInfo m)
        {
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogError(e); }
        }
    }
}
