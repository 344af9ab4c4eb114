// Stand-in for the Unity engine (prefabs and scenes as JSON views, and asset loading), headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.Headless;

namespace UnityEngine
{
    static class Views
    {
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool assembliesLoaded;

        internal static void Clear() { templates.Clear(); placeholders.Clear(); }

        static string FilePath(string assetName) => Path.Combine(Host.AssetRoot, assetName);

        internal static Object LoadAsset(string assetName, Type type)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            if (type == null || type == typeof(Object)) type = ByExtension(assetName);
            // Prefabs and scenes are read here as JSON files under Host.AssetRoot rather than as
            // Unity's serialized assets.
            if (type == typeof(GameObject)) return Template(assetName);
            if (typeof(Component).IsAssignableFrom(type)) return Template(assetName)?.GetComponent(type);
            if (type == typeof(TextAsset))
            {
                string path = FilePath(assetName);
                return File.Exists(path) ? new TextAsset(File.ReadAllBytes(path)) { name = Path.GetFileNameWithoutExtension(assetName) } : null;
            }
            // Other asset types are never read from disk: each name and type pair gets one blank
            // placeholder, created even when no such file exists, where Unity would load the
            // asset's data or give null.
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (!placeholders.TryGetValue((assetName, type), out var asset) || asset == null)
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileNameWithoutExtension(assetName);
                placeholders[(assetName, type)] = asset;
            }
            return asset;
        }

        static Type ByExtension(string assetName) => Path.GetExtension(assetName).ToLowerInvariant() switch
        {
            ".prefab" or ".unity" => typeof(GameObject),
            ".txt" or ".json" or ".bytes" or ".csv" => typeof(TextAsset),
            ".mat" => typeof(Material),
            ".wav" or ".mp3" or ".ogg" => typeof(AudioClip),
            _ => typeof(Sprite),
        };

        internal static GameObject Template(string assetName)
        {
            if (templates.TryGetValue(assetName, out var cached) && cached != null) return cached;
            string path = FilePath(assetName);
            if (!File.Exists(path)) return null;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(path),
                    new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                var binds = new List<(object, JsonElement)>();
                var root = Node(doc.RootElement, null, binds, assetName);
                templates[assetName] = root;   // before binding, so a view may name itself
                foreach (var (target, fields) in binds) Bind(target, fields, root, assetName);
                return root;
            }
            catch (JsonException e)
            {
                Debug.LogError("View " + assetName + " is not valid JSON: " + e.Message);
                return null;
            }
        }

        static GameObject Node(JsonElement el, GameObject parent, List<(object, JsonElement)> binds, string asset)
        {
            var go = new GameObject(Str(el, "name") ?? "GameObject", true, true);
            var rt = (RectTransform)go.transform;
            if (parent is not null) rt.SetParentNoRefresh(parent.transform, false);
            if (el.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False) go.activeSelfField = false;
            if (Str(el, "tag") is string tag) go.tag = tag;
            if (el.TryGetProperty("position", out var p)) rt.localPosition = Vec(p, 0);
            if (el.TryGetProperty("scale", out var s)) rt.localScale = Vec(s, 1);
            bool hasSize = el.TryGetProperty("size", out var sz);
            if (hasSize) rt.sizeDelta = Vec(sz, 0);
            if (el.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateObject())
                {
                    var type = FindType(c.Name);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    { Debug.LogError("View " + asset + ": unknown component type " + c.Name); continue; }
                    Component comp = rt;
                    if (!typeof(Transform).IsAssignableFrom(type))
                    {
                        comp = (Component)Activator.CreateInstance(type, true);
                        go.Attach(comp);
                    }
                    if (comp is Renderer r && hasSize) r.size = rt.sizeDelta;
                    binds.Add((comp, c.Value));
                }
            if (el.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Node(child, go, binds, asset);
            return go;
        }

        static string Str(JsonElement el, string key) =>
            el.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static Vector3 Vec(JsonElement el, float z)
        {
            var f = el.EnumerateArray().Select(e => e.GetSingle()).ToArray();
            return new Vector3(f.Length > 0 ? f[0] : 0, f.Length > 1 ? f[1] : 0, f.Length > 2 ? f[2] : z);
        }

        internal static Type FindType(string fullName)
        {
            if (types.TryGetValue(fullName, out var t)) return t;
            t = Search(fullName);
            if (t == null && !assembliesLoaded)
            {
                // The game's assembly may not be loaded yet: load those next to the program.
                assembliesLoaded = true;
                var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetName().Name));
                foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    if (!loaded.Contains(Path.GetFileNameWithoutExtension(dll)))
                        try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
                t = Search(fullName);
            }
            if (t != null) types[fullName] = t;
            return t;
        }

        static Type Search(string fullName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(fullName, false);
                if (t != null) return t;
            }
            return null;
        }

        // Sets each key of the field map: a serialized field, else a writable property.
        static void Bind(object target, JsonElement fields, GameObject root, string asset)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;
            foreach (var prop in fields.EnumerateObject())
            {
                var (type, set) = Member(target.GetType(), prop.Name, target);
                if (type == null) { Debug.LogWarning("View " + asset + ": " + target.GetType().FullName + " has no field " + prop.Name); continue; }
                try { set(Value(prop.Value, type, root, asset)); }
                catch (Exception e) when (e is not OutOfMemoryException)
                { Debug.LogWarning("View " + asset + ": cannot set " + target.GetType().Name + "." + prop.Name + ": " + e.Message); }
            }
        }

        static (Type, Action<object>) Member(Type type, string name, object target)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, flags);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    return (f.FieldType, v => f.SetValue(target, v));
            }
            // Unity's serializer writes only fields, but this stub also accepts a public settable
            // property.
            var p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.SetMethod != null && p.SetMethod.IsPublic) return (p.PropertyType, v => p.SetValue(target, v));
            return (null, null);
        }

        static object Value(JsonElement el, Type t, GameObject root, string asset)
        {
            if (el.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (var call in el.EnumerateArray())
                {
                    var parts = call.EnumerateArray().ToArray();
                    var target = Node(root, parts[0].GetString());
                    if (target == null) { Debug.LogWarning("View " + asset + ": no node " + parts[0].GetString()); continue; }
                    object arg = null; Object argObject = null;
                    if (parts.Length > 2)
                    {
                        var a = parts[2];
                        arg = a.ValueKind switch
                        {
                            JsonValueKind.Number => a.GetDouble(),
                            JsonValueKind.String => a.GetString(),
                            JsonValueKind.True => true,
                            JsonValueKind.False => false,
                            _ => null,
                        };
                        if (arg is string s) argObject = Node(root, s);
                    }
                    ev.AddPersistentCall(target, parts[1].GetString(), parts.Length > 2, arg, argObject);
                }
                return ev;
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                string s = el.GetString();
                var go = s.StartsWith("Assets/") ? Template(s) : Node(root, s);
                if (go == null) { Debug.LogWarning("View " + asset + ": no node or view " + s); return null; }
                if (t == typeof(GameObject)) return go;
                var c = go.GetComponent(t);
                if (c == null) Debug.LogWarning("View " + asset + ": " + s + " has no " + t.Name);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(t)) return LoadAsset(el.GetString(), t);
            if (t.IsArray)
            {
                var items = el.EnumerateArray().ToArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Value(items[i], t.GetElementType(), root, asset), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in el.EnumerateArray()) list.Add(Value(item, t.GetGenericArguments()[0], root, asset));
                return list;
            }
            if (t == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
            if (t == typeof(bool)) return el.ValueKind == JsonValueKind.Number ? el.GetDouble() != 0 : el.GetBoolean();
            if (t.IsEnum) return el.ValueKind == JsonValueKind.String ? Enum.Parse(t, el.GetString(), true) : Enum.ToObject(t, el.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(el.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Quaternion))
            {
                var f = el.EnumerateArray().Select(e => e.GetSingle()).Concat(new[] { 0f, 0f, 0f, 0f }).ToArray();
                if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
                // A quaternion is given as three Euler angles rather than Unity's four serialized
                // components.
                if (t == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
                return new Color(f[0], f[1], f[2], el.GetArrayLength() > 3 ? f[3] : 1f);
            }
            if (el.ValueKind == JsonValueKind.Object && !t.IsAbstract)
            {
                var obj = Activator.CreateInstance(t, true);
                Bind(obj, el, root, asset);
                return obj;
            }
            throw new NotSupportedException("unsupported value for " + t.Name);
        }

        static GameObject Node(GameObject root, string path) =>
            path == "." ? root : root.transform.Find(path)?.gameObject;
    }
}
