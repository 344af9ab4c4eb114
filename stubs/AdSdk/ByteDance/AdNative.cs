// Stand-in for the ByteDance (CSJ) ad SDK (ByteDance.Union.SDK, AdNative, AdSlot), headless.
using UnityEngine;

namespace ByteDance.Union
{
    public static class SDK
    {
        public static AdNative CreateAdNative()
        {
            return new AdNative();
        }
    }

    /// <summary>Loads ads; the callbacks run inside the load call.</summary>
    public sealed class AdNative
    {
        public void LoadBannerAd(AdSlot adSlot, IBannerAdListener listener)
        {
            // Nothing is requested over a network in this stub, so any non-empty code id loads.
            // The real SDK fetches an ad and can fail for other reasons.
            if (string.IsNullOrEmpty(adSlot.CodeId))
            {
                Debug.Log("[Ad] csj banner failed: empty code id");
                listener.OnError(40004, "empty code id");
                return;
            }
            Debug.Log("[Ad] csj banner " + adSlot.CodeId + " loaded");
            listener.OnBannerAdLoad(new BannerAd(adSlot));
        }

        public void LoadRewardVideoAd(AdSlot adSlot, IRewardVideoAdListener listener)
        {
            if (string.IsNullOrEmpty(adSlot.CodeId))
            {
                Debug.Log("[Ad] csj reward video failed: empty code id");
                listener.OnError(40004, "empty code id");
                return;
            }
            Debug.Log("[Ad] csj reward video " + adSlot.CodeId + " loaded");
            listener.OnRewardVideoAdLoad(new RewardVideoAd(adSlot));
        }
    }

    public sealed class AdSlot
    {
        internal string CodeId = "", UserId = "", MediaExtra = "";
        internal int Width = 640, Height = 100;

        public sealed class Builder
        {
            private readonly AdSlot slot = new AdSlot();

            public Builder SetCodeId(string codeId) { slot.CodeId = codeId ?? ""; return this; }

            /// <summary>A width or height of 0 or less keeps the default 640 x 100.</summary>
            public Builder SetImageAcceptedSize(int width, int height)
            {
                if (width > 0) slot.Width = width;
                if (height > 0) slot.Height = height;
                return this;
            }

            public Builder SetUserID(string userId) { slot.UserId = userId ?? ""; return this; }

            public Builder SetMediaExtra(string mediaExtra) { slot.MediaExtra = mediaExtra ?? ""; return this; }

            public AdSlot Build() { return slot; }
        }
    }
}
