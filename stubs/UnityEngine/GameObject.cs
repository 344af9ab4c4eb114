// Stand-in for the Unity engine (GameObject, Component, Behaviour), headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Marks components that turn the object's Transform into a RectTransform, as Unity's UI does.
    internal interface INeedsRect { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool template;        // a view template: not in the scene, gets no messages
        internal bool activeSelfField = true;
        internal bool dontDestroy;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { Engine.AddRoot(this); }
        internal GameObject(string name, bool template, bool rect)
        {
            this.name = name; this.template = template;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is kept and null becomes "Untagged"; Unity throws when the tag is not defined
        /// in its tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        /// <summary>
        /// Any int is kept here, while Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => m_Tag == t;

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            activeSelfField = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var go in Engine.PreOrder(this, !includeInactive))
                foreach (var c in go.components) if (c is T t) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (var go in Engine.PreOrder(this, !includeInactive))
                foreach (var c in go.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) EnsureRect();
                return transform;
            }
            if (typeof(INeedsRect).IsAssignableFrom(type)) EnsureRect();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) Engine.Sync(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!template) Engine.Register(c);
        }

        internal void EnsureRect()
        {
            if (transform is RectTransform) return;
            var rt = new RectTransform();
            Transform.Replace(transform, rt);
            rt.go = this; components[0] = rt; transform = rt;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Engine.Sync(mb); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
    }
}
