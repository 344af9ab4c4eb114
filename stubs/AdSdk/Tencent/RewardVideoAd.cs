// Stand-in for the Tencent GDT ad SDK (Tencent.GDT.RewardVideoAd), headless.
using UnityEngine;

namespace Tencent.GDT
{
    public interface IRewardVideoAdListener
    {
        void OnAdLoaded();

        void OnError(AdError error);

        void OnReward();

        void OnAdClosed();
    }

    /// <summary>
    /// Reward video: LoadAd, then ShowAD plays it and closes it (callbacks run inside the calls).
    /// OnReward comes only when WatchedToEnd is true.
    /// </summary>
    public sealed class RewardVideoAd
    {
        /// <summary>Whether a played video counts as watched to the end. Set only by tests; false by default.</summary>
        public static bool WatchedToEnd { get; set; }

        private readonly string placementId;
        private string userId = "";
        private string customData = "";
        private IRewardVideoAdListener listener;
        private bool loaded;

        public RewardVideoAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void SetListener(IRewardVideoAdListener listener)
        {
            this.listener = listener;
        }

        public void SetServerSideVerificationOptions(string userId, string customData)
        {
            this.userId = userId ?? "";
            this.customData = customData ?? "";
        }

        public void LoadAd()
        {
            IRewardVideoAdListener l = listener;
            // Loading succeeds here whenever Init has run and the placement id is not empty, with
            // no network request; the real SDK fetches an ad from its servers.
            AdError error = AdError.CheckLoad(placementId);
            if (error != null)
            {
                Debug.Log("[Ad] ylh reward video " + placementId + " failed: " + error);
                if (l != null) l.OnError(error);
                return;
            }
            loaded = true;
            Debug.Log("[Ad] ylh reward video " + placementId + " loaded");
            if (l != null) l.OnAdLoaded();
        }

        public void ShowAD()
        {
            IRewardVideoAdListener l = listener;
            if (!loaded)
            {
                if (l != null) l.OnError(new AdError(5002, "video not loaded or already shown"));
                return;
            }
            loaded = false;
            // Nothing is played here, only logged; the real SDK shows a full-screen video.
            Debug.Log(string.Format("[Ad] ylh reward video {0} plays for user {1} ({2})", placementId, userId, customData));
            if (WatchedToEnd)
            {
                Debug.Log("[Ad] ylh reward video " + placementId + " watched to the end");
                if (l != null) l.OnReward();
            }
            Debug.Log("[Ad] ylh reward video " + placementId + " closed");
            if (l != null) l.OnAdClosed();
        }

        public void Dispose()
        {
            loaded = false;
            listener = null;
            Debug.Log("[Ad] ylh reward video " + placementId + " disposed");
        }
    }
}
