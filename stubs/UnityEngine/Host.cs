// Stand-in for the Unity engine (the player loop and scene; UnityEngine.Headless.Host drives it), headless.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    // The scene and the frame loop: one static, lazily initialised engine state.
    static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float due)> timedDestroy = new List<(Object, float)>();

        internal sealed class PendingInvoke { public MonoBehaviour owner; public string method; public float due; }

        internal static void AddRoot(GameObject go) { if (!go.template && !go.destroyed && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static GameObject[] Roots() => roots.ToArray();
        internal static int RootIndex(GameObject go) => roots.IndexOf(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!roots.Remove(go)) return;
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
        }

        // Depth-first pre-order; with activeOnly, inactive objects and their subtrees are skipped.
        internal static IEnumerable<GameObject> PreOrder(GameObject go, bool activeOnly = false)
        {
            if (activeOnly && !go.activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(go.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    var c = t.GetChild(i);
                    if (!activeOnly || c.gameObject.activeSelf) stack.Push(c);
                }
            }
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Camera cam) cameras.Add(cam);
        }

        // Brings every MonoBehaviour under go in line with its active state (Awake, OnEnable, OnDisable).
        internal static void Refresh(GameObject go)
        {
            if (go.template || go.destroyed) return;
            var list = new List<MonoBehaviour>();
            foreach (var g in PreOrder(go))
                foreach (var c in g.components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (var mb in list) Sync(mb);
        }

        internal static void Sync(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (mb.destroyed || go is null || go.template || go.destroyed) return;
            if (!mb.awoken && go.activeInHierarchy) { mb.awoken = true; Messages.Send(mb, "Awake"); }
            bool want = !mb.destroyed && go.activeInHierarchy && mb.enabled;
            if (want && !mb.enabledActive) { mb.enabledActive = true; Messages.Send(mb, "OnEnable"); }
            else if (!want && mb.enabledActive) { mb.enabledActive = false; Messages.Send(mb, "OnDisable"); }
            if (!go.activeInHierarchy) StopCoroutines(c => c.owner == mb);
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines) if (match(c)) c.done = true;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0) timedDestroy.Add((obj, Time.time + t));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead."); return; }
            if (obj is GameObject g)
            {
                var all = PreOrder(g).ToList();
                var mbs = all.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in mbs) if (mb.enabledActive) { mb.enabledActive = false; Messages.Send(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
                foreach (var o in all) { o.destroyed = true; foreach (var c in o.components) c.destroyed = true; }
                g.transform.DetachFromParent();
                RemoveRoot(g);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledActive) { mb.enabledActive = false; Messages.Send(mb, "OnDisable"); }
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
            StopCoroutines(co => co.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        /// <summary>
        /// No FixedUpdate message is ever sent and there is no physics step, unlike Unity, which
        /// calls FixedUpdate on a fixed timestep before Update.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            for (int i = 0; i < behaviours.Count; i++)   // also starts components added by a Start
            {
                var mb = behaviours[i];
                if (!mb.destroyed && mb.enabledActive && !mb.started) { mb.started = true; Messages.Send(mb, "Start"); }
            }
            RunUpdate("Update");
            RunCoroutines();
            RunInvokes();
            RunUpdate("LateUpdate");
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        static void RunUpdate(string message)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = behaviours[i];
                if (!mb.destroyed && mb.started && mb.enabledActive) Messages.Send(mb, message);
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.lastFrame != Time.frameCount && co.Ready) co.MoveNext();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (Time.time + 1e-4f < inv.due || !invokes.Remove(inv) || inv.owner.destroyed) continue;
                var m = Messages.Find(inv.owner.GetType(), inv.method);
                if (m != null) Messages.Call(inv.owner, m);
                else Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        static void ProcessDestroyQueue()
        {
            for (int i = timedDestroy.Count - 1; i >= 0; i--)
                if (Time.time + 1e-4f >= timedDestroy[i].due) { QueueDestroy(timedDestroy[i].obj, 0); timedDestroy.RemoveAt(i); }
            for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)  // OnDestroy may destroy more
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            cameras.RemoveAll(c => c.destroyed);
        }

        internal static void Reset()
        {
            foreach (var root in Roots()) DestroyNow(root);
            roots.Clear(); behaviours.Clear(); cameras.Clear(); coroutines.Clear(); invokes.Clear();
            destroyQueue.Clear(); timedDestroy.Clear();
        }
    }
}

namespace UnityEngine.Headless
{
    // The host's side of the engine: load views, run frames, press keys, click, print the screen.
    public static class Host
    {
        public const float FrameTime = 1f / 30f;
        public static string AssetRoot { get; set; } = AppContext.BaseDirectory;
        public static bool IsQuit { get; internal set; }
        public static Vector3 MousePosition { get => Input.mousePosition; set => Input.mousePosition = value; }

        public static void Reset()
        {
            Engine.Reset();
            Views.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            IsQuit = false;
        }

        public static GameObject Load(string assetName)
        {
            var template = Views.Template(assetName);
            if (template == null) { Debug.LogError("Host.Load: no view at " + assetName); return null; }
            var go = Object.Instantiate(template);
            go.name = template.name;
            return go;
        }

        public static Object LoadAsset(string assetName, Type type) => Views.LoadAsset(assetName, type);

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static void Wait(float seconds) => Step((int)Math.Ceiling(seconds / (double)FrameTime - 1e-4));

        public static void Key(KeyCode key)
        {
            Input.QueueDown(key); Step();
            Input.QueueUp(key); Step();
        }

        // Active scene roots carrying a Canvas, in scene order.
        static IEnumerable<GameObject> UIRoots() =>
            Engine.Roots().Where(r => r.activeInHierarchy && r.GetComponent<Canvas>() != null);

        static string Plain(string name) => name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;

        public static string Show()
        {
            var sb = new StringBuilder();
            void Print(Transform t, int depth)
            {
                foreach (Transform c in t)
                {
                    if (!c.gameObject.activeSelf) continue;
                    if (c.GetComponent<Canvas>() != null) { Print(c, depth); continue; }
                    sb.Append(' ', depth * 2).Append(Plain(c.gameObject.name));
                    var text = c.GetComponent<Text>();
                    if (text != null && !string.IsNullOrEmpty(text.text))
                        sb.Append(" \"").Append(text.text.Replace("\r", "\\r").Replace("\n", "\\n")).Append('"');
                    sb.Append('\n');
                    Print(c, depth + 1);
                }
            }
            foreach (var root in UIRoots()) Print(root.transform, 0);
            // Then the game world: each drawn object (a renderer or a TextMesh) with its x position,
            // indented under the drawn object it is part of, and the UI on a world-space canvas; the
            // background is left out.
            void World(Transform t, int depth)
            {
                if (!t.gameObject.activeSelf || t.name == "bg") return;
                var mesh = t.GetComponent<TextMesh>();
                bool canvas = t.GetComponent<Canvas>() != null, drawn = canvas || mesh != null || t.GetComponent<Renderer>() != null;
                if (drawn)
                {
                    sb.Append(' ', depth * 2).Append(Plain(t.name)).Append(' ').Append(t.position.x.ToString("0.0", CultureInfo.InvariantCulture));
                    if (mesh != null) sb.Append(" \"").Append(mesh.text).Append('"');
                    sb.Append('\n');
                }
                if (canvas) Print(t, depth + 1);
                else foreach (Transform c in t) World(c, drawn ? depth + 1 : depth);
            }
            foreach (var root in Engine.Roots().Where(r => r.GetComponent<Canvas>() == null)) World(root.transform, 0);
            return sb.ToString();
        }

        // The active node at PATH, which starts with the name of an open form.
        static Transform Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            Transform found = null;
            foreach (var root in UIRoots())
                foreach (var go in Engine.PreOrder(root, true))
                    if (go != root && Plain(go.name) == first) found = go.transform;
            if (found != null && slash >= 0) found = found.Find(path.Substring(slash + 1));
            return found != null && found.gameObject.activeInHierarchy ? found : null;
        }

        public static bool Click(string path)
        {
            var found = Find(path);
            if (found == null) return false;
            try
            {
                var button = found.GetComponent<Button>();
                if (button != null && button.IsInteractable()) { button.onClick.Invoke(); return true; }
                var toggle = found.GetComponent<Toggle>();
                if (toggle != null && toggle.IsInteractable()) { toggle.isOn = !toggle.isOn; return true; }
            }
            catch (Exception e) { Debug.LogError(e); return true; }
            return false;
        }

        // Sets the vertical position of the ScrollRect at PATH (0 is the bottom).
        public static bool Scroll(string path, float y)
        {
            var scroll = Find(path)?.GetComponent<ScrollRect>();
            if (scroll == null) return false;
            scroll.verticalNormalizedPosition = y;
            return true;
        }
    }
}
