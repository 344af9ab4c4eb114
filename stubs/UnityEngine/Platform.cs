// Stand-in for the Unity engine (Time, Input, Screen, Application, SystemInfo, LayerMask, Android bridge), headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Headless;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float deltaTime { get; internal set; } = Host.FrameTime;
        public static float unscaledDeltaTime { get; internal set; } = Host.FrameTime;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

        /// <summary>
        /// Every frame advances by the fixed Host.FrameTime, so time does not follow the wall clock
        /// as it does in Unity.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Host.FrameTime;
            deltaTime = Host.FrameTime * scale;
            time += deltaTime;
            unscaledTime += Host.FrameTime;
        }
        internal static void Reset()
        {
            scale = 1f; time = unscaledTime = 0; frameCount = 0;
            deltaTime = unscaledDeltaTime = Host.FrameTime;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        internal static readonly Vector3 DefaultMouse = new Vector3(320, 568, 0);

        public static Vector3 mousePosition { get; internal set; } = DefaultMouse;
        /// <summary>
        /// Keys register only through QueueDown and QueueUp and count for a single frame, and this
        /// stub has no held-key state like Unity's GetKey.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void QueueDown(KeyCode key) => pendingDown.Add(key);
        internal static void QueueUp(KeyCode key) => pendingUp.Add(key);
        internal static void BeginFrame()
        {
            foreach (var k in pendingDown) down.Add(k);
            foreach (var k in pendingUp) up.Add(k);
            pendingDown.Clear(); pendingUp.Clear();
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset()
        {
            EndFrame(); pendingDown.Clear(); pendingUp.Clear();
            mousePosition = DefaultMouse;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 640 by 1136 here, where Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width => 640;
        public static int height => 1136;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string productName => (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Name;
        /// <summary>
        /// Unity's persistentDataPath is read-only, but this stub lets it be set and otherwise
        /// reads the PERSISTENT_DATA_PATH environment variable.
        /// </summary>
        public static string persistentDataPath
        {
            get => dataPath ?? (Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is { Length: > 0 } env ? env
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", productName));
            set => dataPath = value;
        }
        public static void Quit() => Host.IsQuit = true;
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier => id ??= string.Concat(
            SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }

    // The device bridge: every call is logged, nothing is returned.
    public class AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) => Log(methodName, args);
        void Log(string method, object[] args) =>
            Debug.Log("[Device] " + className + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
    }
}
