// Stand-in for the Unity engine (UnityEngine.Object, Instantiate, Destroy, Debug), headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.name : m_Name;
            set { if (this is Component c) c.gameObject.name = value; else m_Name = value ?? ""; }
        }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null ? !Alive(b) : b is null && !Alive(a));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o is null && destroyed;
        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null || obj.destroyed) return;
            Engine.QueueDestroy(obj, t);
        }
        /// <summary>
        /// DontDestroyOnLoad marks only a GameObject here, so a Component passed in is ignored;
        /// Unity applies the call to the component's root GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { if (target is GameObject g) g.dontDestroy = true; }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                // Objects that are neither GameObjects nor Components get a shallow
                // MemberwiseClone here, so their reference-type fields, such as lists, stay shared
                // with the original; Unity copies their serialized data instead.
                var copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.m_Name + "(Clone)";
                copy.instanceId = ++nextId;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, map, pairs);
            foreach (var (s, d) in pairs) Serialization.CopyFields(s, d, s.GetType(), map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParentNoRefresh(parent, false);
            else Engine.AddRoot(root);
            Engine.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false, src.transform is RectTransform);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelf;
            Transform st = src.transform, dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)dt).sizeDelta = sr.sizeDelta;
            map[src] = go; map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n; pairs.Add((c, n));
            }
            foreach (Transform child in st)
                CloneTree(child.gameObject, map, pairs).transform.SetParentNoRefresh(dt, false);
            return go;
        }
    }

    // Which fields Unity serializes, and how Instantiate copies them.
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsInitOnly && IsSerializable(f.FieldType) &&
                            (f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), true)))
                            list.Add(f);
                return cache[type] = list.ToArray();
            }
        }

        internal static bool IsSerializable(Type t)
        {
            // Every struct counts as serializable here, while Unity serializes a custom struct
            // only if it carries [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            // The recursive checks here accept nested collections such as int[][] or
            // List<List<int>>, which Unity does not serialize.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            return IsPlainSerializableClass(t);
        }

        static bool IsPlainSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(type)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.CloneRemapped(map);
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in l) nl.Add(CopyValue(item, map));
                    return nl;
            }
            if (v.GetType().IsValueType) return v;
            if (IsPlainSerializableClass(v.GetType()))
            {
                var n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, v.GetType(), map);
                return n;
            }
            return v;
        }
    }

    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            string text = message is Exception e ? Describe(e) : message?.ToString() ?? "Null";
            Console.Out.WriteLine(prefix + text);
        }
        // One line per exception: type, message and the innermost frame.
        static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string frame = e.StackTrace?.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0);
            return e.GetType().FullName + ": " + e.Message + (frame != null ? " " + frame : "");
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
    }
}
