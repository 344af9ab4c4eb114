/*
 * Holds shared global values and lazily cached lookups: a persistent user id, a platform name,
 * network reachability, a local IPv4 address, the camera's world-space view size, and a player
 * scale read from config. It also holds fixed gameplay distances and sizes. Each cached value is
 * computed on first read and kept in a static field. An empty string or a zero means the value has
 * not been computed yet.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;
using GameFramework;

namespace FenriNex
{
    public static class Globe
    {
        /// <summary>
        /// Boss
        /// </summary>
        public static int BossId = 0;//Boss的Id
    
        static string m_UserId;
        public static string UserId
        {
            get
            {
                // The first read loads the saved id. If none is saved, the device identifier is
                // used and saved, so later sessions get the same id.
                if (string.IsNullOrEmpty(m_UserId))
                {
                    m_UserId = SettingUtility.GetUserId();
                    if (string.IsNullOrEmpty(m_UserId))
                    {
                        m_UserId = SystemInfo.deviceUniqueIdentifier;
                        SettingUtility.SetUserId(m_UserId);
                    }
                }
                return m_UserId;
            }
        }

        public static string PlatformType
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.WindowsPlayer: return "Windows";

                    case RuntimePlatform.IPhonePlayer:
                    // Mac editor and Mac player builds report "IOS" along with iPhone.
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.OSXPlayer: return "IOS";

                    case RuntimePlatform.Android: return "Android";
                    default: return "Unknow";
                }
            }
        }

        /// <summary>
        /// Unity's NetworkReachability as an int: 0 means not reachable, 1 means a carrier data
        /// network, and 2 means a local area network.
        /// </summary>
        public static int NetState { get { return (int)Application.internetReachability; } }

        static string _ip;
        public static string IP
        {
            get
            {
                if (string.IsNullOrEmpty(_ip))
                {

                    // Every IPv4 address found overwrites the last, so the last one scanned is
                    // kept. If none is found, the scan runs again on the next read.
                    foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (nic.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            UnicastIPAddressInformationCollection ips = nic.GetIPProperties().UnicastAddresses;
                            if (ips.Count > 0)
                            {
                                foreach (UnicastIPAddressInformation iaI in ips)
                                {
                                    if (iaI.Address.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        _ip = iaI.Address.ToString();
                                    }
                                }
                            }
                        }
                    }

                }
                return _ip;
            }
            set { _ip = value; }
        }

        public static string DeviceString;

        #region CAMERA RESIZE for ALL

        public static float GameBg_Width = 13.66f;

        public static float CameraSize = 5.68f;

        static float m_WorldWidth = 0f;
        static float m_WorldHeight = 0f;

        public static float WorldWidth
        {
            get
            {
                // Computed once from the main camera and not updated when the screen is resized.
                // For example, an orthographic camera of size 5.68 gives a height of 11.36.
                if (m_WorldWidth == 0)
                {
                    GetWorldScreenSize();
                }
                return m_WorldWidth;
            }
        }

        public static float WorldHeight
        {
            get
            {
                if (m_WorldHeight == 0)
                {
                    GetWorldScreenSize();
                }
                return m_WorldHeight;
            }
        }

        static void GetWorldScreenSize()
        {
            // The depth argument is the camera's distance to the z = 0 plane, so for a perspective
            // camera the size is measured at that plane.
            Vector3 leftBtm = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, -Camera.main.transform.position.z));
            Vector3 rightTop = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, -Camera.main.transform.position.z));
            m_WorldWidth = rightTop.x - leftBtm.x;
            m_WorldHeight = rightTop.y - leftBtm.y;
        }

        #endregion

        static float m_PlayerScale = 0f;
        public static float PlayerScale
        {
            get
            {
                // Read from config on first use. A value of 0 is read again on every access.
                if (m_PlayerScale == 0)
                {
                    m_PlayerScale = GameEntry.Config.GetFloat("PlayerScale");
                }
                return m_PlayerScale;
            }
        }
        /// <summary>
        /// For example, a scale of 1.5 gives a player size of 0.9 by 2.1.
        /// </summary>
        public static float PlayerSizeX { get { return 0.6f * PlayerScale; } }
        public static float PlayerSizeY { get { return 1.4f * PlayerScale; } }

        public static float DistancePlayerAttack = 3.2f;
        public static float DistanceEnemyAttack = 0.6f;
        public static float DistanceAnimAttack = 0.6f;

        public static float posY_Floor = -0.45f;

        /// <summary>
        /// 跳跃时头部到顶部的最大距离
        /// </summary>
        public static float PlayerHeadSizeH = 1.8F;


        public static float StayAirTime = 0.5F;
        public const int CanvasWidth = 640; 
        public const int CanvasHeight = 1136;

        public const string GameKey = "YOUR_GAME_KEY";

        public static class ConstDefine
        {
            /// <summary>
            /// 玩家初始血量
            /// </summary>
            public const int InitPlayerHP = 5;
        }

    }
}
