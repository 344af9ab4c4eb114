/*
 * Holds the two provider keys that are compared with the server's AdBoss value, and initialises
 * the GDT SDK with a fixed app id.
 */
using UnityEngine;
using GameFramework.Event;
using GameFramework;

namespace FenriNex
{
    public static class AdManager
    {
        public const string ADBOSS_YLH = "ylh";
        public const string ADBOSS_CSJ = "csj";

        private const string AD_YLH_APPID = "YOUR_GDT_APP_ID";

        public static void initAd()
        {
            Tencent.GDT.GDTSDKManager.Init(AD_YLH_APPID);
        }

    }
}
