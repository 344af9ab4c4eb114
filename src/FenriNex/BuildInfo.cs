using System;

namespace FenriNex
{
    /// <summary>
    /// 构建信息。
    /// </summary>
    [Serializable]
    public class BuildInfo
    {
        /// <summary>
        /// 获取或设置游戏版本号。
        /// </summary>
        public string GameVersion
        {
            // All members are auto-properties. Unity's own serializer skips properties, so filling
            // this needs one that writes public properties, such as LitJson.
            get;
            set;
        }

        /// <summary>
        /// 获取或设置应用程序内部游戏版本号。
        /// </summary>
        public int InternalGameVersion
        {
            // Integer build number, kept separate from the display string GameVersion.
            get;
            set;
        }

        /// <summary>
        /// API 地址。
        /// </summary>
        public string ApiUrl { get; set; }

        /// <summary>
        /// Windows 应用程序地址。
        /// </summary>
        public string WindowsAppUrl { get; set; }

        /// <summary>
        /// MacOS 应用程序地址。
        /// </summary>
        public string MacOSAppUrl { get; set; }

        /// <summary>
        /// iOS 应用程序地址。
        /// </summary>
        public string IOSAppUrl { get; set; }

        /// <summary>
        /// Android 应用程序地址。
        /// </summary>
        public string AndroidAppUrl { get; set; }

        /// <summary>
        /// UMengApp Key。
        /// </summary>
        public string UmentAppKey { get; set; }
    }
}
