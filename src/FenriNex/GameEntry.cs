/*
 * Gives the rest of the game static access to the framework components, the game's own pool and
 * platform components, and the build info. Start looks each component up once through the
 * framework's own GameEntry and stores it in a static property. Until that Start has run, every
 * one of these properties is null, so code that reads them earlier gets null. BuildInfo is the
 * only property not filled here. It has a public setter and stays null until the launch
 * procedure's build-info load assigns it.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 游戏入口。
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        /// <summary>
        /// 获取游戏基础组件。
        /// </summary>
        public static BaseComponent Base { get; private set; }

        /// <summary>
        /// 获取配置组件。
        /// </summary>
        public static ConfigComponent Config { get; private set; }

        /// <summary>
        /// 获取数据表组件。
        /// </summary>
        public static DataTableComponent DataTable { get; private set; }

        /// <summary>
        /// 获取实体组件。
        /// </summary>
        public static EntityComponent Entity { get; private set; }

        /// <summary>
        /// 获取事件组件。
        /// </summary>
        public static EventComponent Event { get; private set; }

        /// <summary>
        /// 获取本地化组件。
        /// </summary>
        public static LocalizationComponent Localization { get; private set; }

        /// <summary>
        /// 获取流程组件。
        /// </summary>
        public static ProcedureComponent Procedure { get; private set; }

        /// <summary>
        /// 获取资源组件。
        /// </summary>
        public static ResourceComponent Resource { get; private set; }

        /// <summary>
        /// 获取场景组件。
        /// </summary>
        public static SceneComponent Scene { get; private set; }

        /// <summary>
        /// 获取设置组件。
        /// </summary>
        public static SettingComponent Setting { get; private set; }

        /// <summary>
        /// 获取声音组件。
        /// </summary>
        public static SoundComponent Sound { get; private set; }

        /// <summary>
        /// 获取界面组件。
        /// </summary>
        public static UIComponent UI { get; private set; }

        /// <summary>
        /// 获取网络请求组件。
        /// </summary>
        public static WebRequestComponent WebRequest { get; private set; }

        /// <summary>
        /// 获取对象池组件。
        /// </summary>
        public static MyObjectPool MyObjectPool { get; private set; }

        /// <summary>
        /// 获取界面对象池组件。
        /// </summary>
        public static UIObjectPool UIObjectPool { get; private set; }

        /// <summary>
        /// 获取平台调用组件。
        /// </summary>
        public static PlatformCall PlatformCall { get; private set; }

        /// <summary>
        /// 获取或设置构建信息（由启动流程读取）。
        /// </summary>
        public static BuildInfo BuildInfo { get; set; }

        /// <summary>
        /// Unity calls Start after the Awake calls of objects already active in the scene, so
        /// components that set themselves up in Awake can be found here.
        /// </summary>
        private void Start()
        {
            // Each lookup is by component type, so the named type must be registered with the
            // framework for its property to be filled.
            Base = UnityGameFramework.Runtime.GameEntry.GetComponent<BaseComponent>();
            Config = UnityGameFramework.Runtime.GameEntry.GetComponent<ConfigComponent>();
            DataTable = UnityGameFramework.Runtime.GameEntry.GetComponent<DataTableComponent>();
            Entity = UnityGameFramework.Runtime.GameEntry.GetComponent<EntityComponent>();
            Event = UnityGameFramework.Runtime.GameEntry.GetComponent<EventComponent>();
            Localization = UnityGameFramework.Runtime.GameEntry.GetComponent<LocalizationComponent>();
            Procedure = UnityGameFramework.Runtime.GameEntry.GetComponent<ProcedureComponent>();
            Resource = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceComponent>();
            Scene = UnityGameFramework.Runtime.GameEntry.GetComponent<SceneComponent>();
            Setting = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>();
            Sound = UnityGameFramework.Runtime.GameEntry.GetComponent<SoundComponent>();
            UI = UnityGameFramework.Runtime.GameEntry.GetComponent<UIComponent>();
            WebRequest = UnityGameFramework.Runtime.GameEntry.GetComponent<WebRequestComponent>();
            // MyObjectPool and PlatformCall are this game's own GameFrameworkComponent subclasses,
            // looked up the same way as the built-in ones.
            MyObjectPool = UnityGameFramework.Runtime.GameEntry.GetComponent<MyObjectPool>();
            UIObjectPool = UnityGameFramework.Runtime.GameEntry.GetComponent<UIObjectPool>();
            PlatformCall = UnityGameFramework.Runtime.GameEntry.GetComponent<PlatformCall>();
        }
    }
}
