// Stand-in for the Tencent GDT ad SDK (Tencent.GDT.GDTSDKManager, AdError), headless.
using UnityEngine;

namespace Tencent.GDT
{
    public static class GDTSDKManager
    {
        /// <summary>Set by Init; ads load only after it.</summary>
        public static bool IsInited { get; private set; }

        public static void Init(string appId)
        {
            IsInited = true;
            Debug.Log("[Ad] ylh sdk init " + appId);
        }
    }

    public sealed class AdError
    {
        private readonly int code;
        private readonly string message;

        public AdError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public int GetErrorCode() { return code; }

        public string GetErrorMsg() { return message; }

        public override string ToString() { return code + " " + message; }

        /// <summary>The error an ad load gets before Init or without a placement id; null if it may load.</summary>
        internal static AdError CheckLoad(string placementId)
        {
            if (!GDTSDKManager.IsInited) return new AdError(2003, "sdk not initialized");
            if (string.IsNullOrEmpty(placementId)) return new AdError(4001, "empty placement id");
            return null;
        }
    }
}
