// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent with persistent calls), headless.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call set by a view: a method (by name) of the target's components, with at most one argument.
    internal sealed class PersistentCall
    {
        public GameObject target;
        public string method;
        public bool hasArg;
        public object arg;          // double, string or bool from the view
        public Object argObject;    // the node the argument names, when it is a path in the view
    }

    public abstract class UnityEventBase
    {
        internal readonly List<PersistentCall> persistent = new List<PersistentCall>();

        internal void AddPersistentCall(GameObject target, string method, bool hasArg, object arg, Object argObject) =>
            persistent.Add(new PersistentCall { target = target, method = method, hasArg = hasArg, arg = arg, argObject = argObject });

        internal UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in persistent)
                e.persistent.Add(new PersistentCall
                {
                    target = p.target is not null && map.TryGetValue(p.target, out var t) ? (GameObject)t : p.target,
                    method = p.method, hasArg = p.hasArg, arg = p.arg,
                    argObject = p.argObject is not null && map.TryGetValue(p.argObject, out var a) ? a : p.argObject,
                });
            return e;
        }

        private protected void InvokePersistent(Type eventArgType, object eventArg)
        {
            foreach (var p in persistent.ToArray())
            {
                if (p.target == null) continue;
                bool called = false;
                // Every component of the target is searched, then the object itself, and the first
                // public method of that name whose arguments fit is used; Unity instead binds each
                // call to one target object and the method signature stored with it.
                foreach (object obj in p.target.components.ToArray().Cast<object>().Append(p.target))
                {
                    var methods = obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                        .Where(m => m.Name == p.method && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        .OrderBy(m => (m.GetParameters().Length == 1) == (p.hasArg || eventArgType != null) ? 0 : 1);
                    foreach (var m in methods)
                        if (TryArgs(m, p, eventArgType, eventArg, out var args)) { Call(m, obj, args); called = true; break; }
                    if (called) break;
                }
                if (!called) Debug.LogWarning("Persistent call " + p.target.name + "." + p.method + " found no matching method");
            }
        }

        static void Call(MethodInfo m, object obj, object[] args)
        {
            try { m.Invoke(obj, args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static bool TryArgs(MethodInfo m, PersistentCall p, Type eventArgType, object eventArg, out object[] args)
        {
            var ps = m.GetParameters();
            args = ps.Length == 0 ? null : new object[1];
            if (p.hasArg)
                return ps.Length == 1 && Convert(p, ps[0].ParameterType, out args[0]);
            if (ps.Length == 0) return true;
            Type pt = ps[0].ParameterType;
            if (eventArgType != null && pt.IsAssignableFrom(eventArgType)) { args[0] = eventArg; return true; }
            // An optional parameter is filled with its default here, whereas Unity binds a call
            // with no argument only to a method without parameters.
            if (ps[0].HasDefaultValue) { args[0] = ps[0].DefaultValue; return true; }
            return false;
        }

        static bool Convert(PersistentCall p, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(GameObject)) { value = (p.argObject as GameObject) ?? (p.argObject as Component)?.gameObject; return value != null; }
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var go = (p.argObject as GameObject) ?? (p.argObject as Component)?.gameObject;
                    value = go?.GetComponent(type);
                    return value != null;
                }
                if (p.arg == null) return !type.IsValueType;
                if (type == typeof(string)) { value = p.arg as string ?? System.Convert.ToString(p.arg, System.Globalization.CultureInfo.InvariantCulture); return true; }
                if (type.IsEnum) { value = p.arg is string s ? Enum.Parse(type, s) : Enum.ToObject(type, System.Convert.ToInt64(p.arg)); return true; }
                if (type == typeof(object)) { value = p.arg; return true; }
                if (type.IsPrimitive) { value = System.Convert.ChangeType(p.arg, type, System.Globalization.CultureInfo.InvariantCulture); return true; }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { }
            return false;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }
        public void Invoke()
        {
            InvokePersistent(null, null);
            foreach (var c in calls.ToArray()) c();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { if (call != null) calls.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(typeof(T0), arg0);
            foreach (var c in calls.ToArray()) c(arg0);
        }
    }
}
