// Stand-in for UnityGameFramework.Runtime's entry, log and components (base, config, localization, entity, event, procedure, resource, scene, setting, sound), headless.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityEngine;
using UnityEngine.Headless;
using Object = UnityEngine.Object;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Components register themselves with GameEntry in Awake and drop out in OnDestroy.
    /// GameEntry.GetComponent finds them by exact type first, then by assignability, and
    /// registering a second component of one type replaces the first. Config and localization fill
    /// dictionaries from tab-separated text assets loaded through Host, and settings persist as a
    /// JSON string dictionary under the persistent data path. Events sent with Fire wait for
    /// EventComponent's next Update, and ProcedureComponent builds its state machine on its first
    /// Update. Resources load synchronously, and sounds are only logged and tracked by serial id.
    /// </summary>
    public enum ShutdownType { None, Restart, Quit }

    public static class GameEntry
    {
        private static readonly List<GameFrameworkComponent> s_Components = new List<GameFrameworkComponent>();

        public static T GetComponent<T>() where T : GameFrameworkComponent => (T)GetComponent(typeof(T));

        // Exact type first, then the first registered component assignable to the type.
        public static GameFrameworkComponent GetComponent(Type type) =>
            s_Components.Find(c => c.GetType() == type) ?? s_Components.Find(c => type.IsInstanceOfType(c));

        public static void Shutdown(ShutdownType shutdownType)
        {
            Log.Info("Shutdown Game Framework ({0})...", shutdownType);
            if (shutdownType == ShutdownType.Quit) Application.Quit();
        }

        internal static void Register(GameFrameworkComponent c)
        {
            s_Components.RemoveAll(x => x.GetType() == c.GetType());
            s_Components.Add(c);
        }

        internal static void Unregister(GameFrameworkComponent c) => s_Components.Remove(c);
    }

    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        protected virtual void Awake() => GameEntry.Register(this);
        protected virtual void OnDestroy() => GameEntry.Unregister(this);
    }

    public static class Log
    {
        private static void Write(string level, object message) => UnityEngine.Debug.Log("[" + level + "] " + message);
        private static string F(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

        public static void Info(object message) => Write("Info", message);
        public static void Info(string message) => Write("Info", message);
        public static void Info(string format, params object[] args) => Write("Info", F(format, args));
        public static void Warning(string message) => Write("Warning", message);
        public static void Warning(string format, params object[] args) => Write("Warning", F(format, args));
        public static void Error(string message) => Write("Error", message);
        public static void Error(string format, params object[] args) => Write("Error", F(format, args));
    }

    public static class UnityExtension
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T c = gameObject.GetComponent<T>();
            return c != null ? c : gameObject.AddComponent<T>();
        }
    }

    public sealed class BaseComponent : GameFrameworkComponent
    {
        [SerializeField] private bool m_EditorResourceMode = false;
        private float m_GameSpeedBeforePause = 1f;

        public bool EditorResourceMode { get => m_EditorResourceMode; set => m_EditorResourceMode = value; }
        public float GameSpeed { get => Time.timeScale; set => Time.timeScale = Math.Max(0f, value); }
        public bool IsGamePaused => GameSpeed <= 0f;

        public void PauseGame()
        {
            if (IsGamePaused) return;
            m_GameSpeedBeforePause = GameSpeed;
            GameSpeed = 0f;
        }

        public void ResumeGame()
        {
            if (IsGamePaused) GameSpeed = m_GameSpeedBeforePause;
        }
    }

    // Reads "key<TAB>value" text assets ('#' and empty lines skipped) for Config and Localization.
    internal static class KeyValueText
    {
        public static void Read(string assetName, Dictionary<string, string> into)
        {
            TextAsset asset = Host.LoadAsset(assetName, typeof(TextAsset)) as TextAsset;
            if (asset == null) { Log.Warning("Can not load '{0}'.", assetName); return; }
            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith('#')) continue;
                int tab = line.IndexOf('\t');
                string key = tab < 0 ? null : line.Substring(0, tab).Trim();
                if (string.IsNullOrEmpty(key)) { Log.Warning("Bad line '{0}' in '{1}'.", line, assetName); continue; }
                if (!into.TryAdd(key, line.Substring(tab + 1).Trim())) Log.Warning("Duplicate key '{0}' in '{1}'.", key, assetName);
            }
        }
    }

    public sealed class ConfigComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, string> m_Configs = new Dictionary<string, string>();

        public void ReadData(string configAssetName) => KeyValueText.Read(configAssetName, m_Configs);

        public float GetFloat(string configName) => Values.Float(Get(configName), 0f);
        public string GetString(string configName) => Get(configName);

        // Value or null; a missing key logs a warning as the framework does.
        private string Get(string configName)
        {
            if (m_Configs.TryGetValue(configName, out string v)) return v;
            Log.Warning("Config '{0}' is not exist.", configName);
            return null;
        }
    }

    public sealed class LocalizationComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();

        public void ReadData(string dictionaryAssetName) => KeyValueText.Read(dictionaryAssetName, m_Strings);
        public string GetString(string key) => m_Strings.TryGetValue(key, out string v) ? v : "<NoKey>" + key;
    }

    public sealed class EntityComponent : GameFrameworkComponent { }

    public class Entity : MonoBehaviour
    {
        public int Id { get; set; }
    }

    public abstract class EntityLogic : MonoBehaviour
    {
        public Entity Entity => GetComponent<Entity>();
        public string Name { get => gameObject.name; set => gameObject.name = value; }
        public Transform CachedTransform => transform;

        protected internal virtual void OnShow(object userData)
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
        }
    }

    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private Queue<(object, GameEventArgs)> m_Queue = new Queue<(object, GameEventArgs)>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handler == null) throw new GameFrameworkException("Event handler is invalid.");
            if (!m_Handlers.TryGetValue(id, out var list)) m_Handlers[id] = list = new List<EventHandler<GameEventArgs>>();
            list.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!m_Handlers.TryGetValue(id, out var list) || !list.Remove(handler)) Log.Warning("Event '{0}' not exists specified handler.", id);
        }

        public void Fire(object sender, GameEventArgs e)
        {
            if (e == null) throw new GameFrameworkException("Event is invalid.");
            m_Queue.Enqueue((sender, e));
        }

        public void FireNow(object sender, GameEventArgs e)
        {
            if (e == null) throw new GameFrameworkException("Event is invalid.");
            if (!m_Handlers.TryGetValue(e.Id, out var list)) return;
            foreach (var h in list.ToArray())
                if (list.Contains(h)) h(sender, e);
        }

        // Delivers what was queued before this Update; events fired meanwhile wait for the next one.
        private void Update()
        {
            if (m_Queue.Count == 0) return;
            var now = m_Queue;
            m_Queue = new Queue<(object, GameEventArgs)>();
            foreach (var (sender, e) in now)
            {
                try { FireNow(sender, e); }
                catch (Exception ex) { UnityEngine.Debug.LogError(ex.ToString()); }
            }
        }
    }

    public sealed class ProcedureComponent : GameFrameworkComponent, IProcedureManager
    {
        [SerializeField] private string[] m_AvailableProcedureTypeNames = new string[0];
        [SerializeField] private string m_EntranceProcedureTypeName = null;
        private Fsm<IProcedureManager> m_Fsm;

        public ProcedureBase CurrentProcedure => (ProcedureBase)m_Fsm?.CurrentState;

        // The first Update (after every Start of that frame) enters the entrance; later ones update it.
        private void Update()
        {
            if (m_Fsm == null) { StartProcedures(); return; }
            m_Fsm.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void StartProcedures()
        {
            var procedures = new List<FsmState<IProcedureManager>>();
            foreach (string name in m_AvailableProcedureTypeNames)
            {
                Type t = FindType(name);
                if (t == null || !typeof(ProcedureBase).IsAssignableFrom(t) || t.IsAbstract) { Log.Error("Can not find procedure type '{0}'.", name); continue; }
                procedures.Add((ProcedureBase)Activator.CreateInstance(t));
            }
            m_Fsm = new Fsm<IProcedureManager>("Procedure", this, procedures);
            Type entrance = FindType(m_EntranceProcedureTypeName);
            if (entrance == null || m_Fsm.GetState(entrance) == null) { Log.Error("Entrance procedure '{0}' is invalid.", m_EntranceProcedureTypeName); return; }
            m_Fsm.Start(entrance);
        }

        internal static Type FindType(string fullName) => string.IsNullOrEmpty(fullName) ? null :
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_Fsm?.Shutdown();
        }
    }

    public sealed class ResourceComponent : GameFrameworkComponent
    {
        public void LoadAsset(string assetName, Type assetType, LoadAssetCallbacks loadAssetCallbacks, object userData = null)
        {
            if (string.IsNullOrEmpty(assetName) || loadAssetCallbacks == null) throw new GameFrameworkException("Asset name or callbacks are invalid.");
            // In this stub the callback runs before LoadAsset returns, with a duration of 0. Game
            // Framework loads assets asynchronously and calls back once loading completes.
            Object asset = Host.LoadAsset(assetName, assetType);
            if (asset != null) { loadAssetCallbacks.LoadAssetSuccessCallback(assetName, asset, 0f, userData); return; }
            string msg = "Can not load asset '" + assetName + "'.";
            if (loadAssetCallbacks.LoadAssetFailureCallback != null) loadAssetCallbacks.LoadAssetFailureCallback(assetName, LoadResourceStatus.NotExist, msg, userData);
            else Log.Warning(msg);
        }
    }

    public sealed class SceneComponent : GameFrameworkComponent
    {
        private readonly List<(string Name, GameObject Root)> m_Scenes = new List<(string, GameObject)>();

        public bool SceneIsLoaded(string sceneAssetName) => m_Scenes.Exists(s => s.Name == sceneAssetName);
        public string[] GetLoadedSceneAssetNames() => m_Scenes.Select(s => s.Name).ToArray();

        // A scene with a view file is that view instantiated; any other is an empty root named after it.
        public void LoadScene(string sceneAssetName, object userData = null)
        {
            if (SceneIsLoaded(sceneAssetName)) { Log.Warning("Scene '{0}' is already loaded.", sceneAssetName); return; }
            // No Unity scene is loaded and no scene events are fired in this stub. The root object
            // exists as soon as the call returns. Game Framework loads the scene asynchronously
            // and reports success or failure through events.
            GameObject root = Host.LoadAsset(sceneAssetName, typeof(GameObject)) != null
                ? Host.Load(sceneAssetName)
                : new GameObject(Path.GetFileNameWithoutExtension(sceneAssetName));
            m_Scenes.Add((sceneAssetName, root));
        }

        public void UnloadScene(string sceneAssetName)
        {
            int i = m_Scenes.FindIndex(s => s.Name == sceneAssetName);
            if (i < 0) { Log.Warning("Scene '{0}' is not loaded.", sceneAssetName); return; }
            if (m_Scenes[i].Root != null) Object.Destroy(m_Scenes[i].Root);
            m_Scenes.RemoveAt(i);
        }
    }

    // Shared value parsing for settings and config (invariant culture; a bad value gives the default).
    internal static class Values
    {
        public static bool Bool(string s, bool d) => s == null ? d : bool.TryParse(s, out bool b) ? b : int.TryParse(s, out int i) ? i != 0 : d;
        public static int Int(string s, int d) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : d;
        public static float Float(string s, float d) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : d;
    }

    public sealed class SettingComponent : GameFrameworkComponent
    {
        private Dictionary<string, string> m_Settings = new Dictionary<string, string>();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "GameFrameworkSetting.dat");

        protected override void Awake()
        {
            base.Awake();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try { m_Settings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>(); }
            catch (Exception e) { Log.Warning("Can not read settings '{0}': {1}", path, e.Message); m_Settings = new Dictionary<string, string>(); }
        }

        public void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(m_Settings));
        }

        public bool HasSetting(string settingName) => m_Settings.ContainsKey(settingName);
        public void RemoveSetting(string settingName) => m_Settings.Remove(settingName);

        public bool GetBool(string settingName) => GetBool(settingName, false);
        public bool GetBool(string settingName, bool defaultValue) => Values.Bool(m_Settings.GetValueOrDefault(settingName), defaultValue);
        public void SetBool(string settingName, bool value) => m_Settings[settingName] = value ? "true" : "false";
        public int GetInt(string settingName, int defaultValue) => Values.Int(m_Settings.GetValueOrDefault(settingName), defaultValue);
        public void SetInt(string settingName, int value) => m_Settings[settingName] = value.ToString(CultureInfo.InvariantCulture);
        public string GetString(string settingName) => GetString(settingName, string.Empty);
        public string GetString(string settingName, string defaultValue) => m_Settings.GetValueOrDefault(settingName, defaultValue);
        public void SetString(string settingName, string value) => m_Settings[settingName] = value;
    }

    public interface ISoundGroup
    {
        bool Mute { get; set; }
    }

    public sealed class PlaySoundParams
    {
        public bool Loop { get; set; }
    }

    public sealed class SoundComponent : GameFrameworkComponent
    {
        private sealed class SoundGroup : ISoundGroup
        {
            public string Name { get; set; }
            public bool Mute { get; set; }
        }

        [SerializeField] private string[] m_SoundGroups = new string[0];
        private readonly Dictionary<string, SoundGroup> m_Groups = new Dictionary<string, SoundGroup>();
        private readonly Dictionary<int, string> m_Playing = new Dictionary<int, string>();
        private int m_Serial;

        protected override void Awake()
        {
            base.Awake();
            foreach (string g in m_SoundGroups) m_Groups[g] = new SoundGroup { Name = g };
        }

        public ISoundGroup GetSoundGroup(string soundGroupName) => m_Groups.GetValueOrDefault(soundGroupName);
        public bool StopSound(int serialId) => m_Playing.Remove(serialId);
        public void StopAllLoadedSounds() => m_Playing.Clear();

        // Returns the serial id; only a looping sound stays "playing" (until StopSound).
        public int PlaySound(string soundAssetName, string soundGroupName, int priority = 0, PlaySoundParams playSoundParams = null, object userData = null)
        {
            // No audio plays in this stub. The call only logs and, for a looping sound, records
            // the serial id. Game Framework loads the sound asset and plays it through an agent of
            // the group.
            int serialId = ++m_Serial;
            if (!m_Groups.TryGetValue(soundGroupName ?? string.Empty, out SoundGroup group))
            {
                Log.Warning("Sound group '{0}' is not exist.", soundGroupName);
                return serialId;
            }
            Log.Info("[Sound] play " + soundAssetName + " in " + soundGroupName + (group.Mute ? " (muted)" : string.Empty));
            if (playSoundParams != null && playSoundParams.Loop) m_Playing[serialId] = soundAssetName;
            return serialId;
        }
    }
}
