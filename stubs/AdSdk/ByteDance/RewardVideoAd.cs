// Stand-in for the ByteDance (CSJ) ad SDK (ByteDance.Union.RewardVideoAd and its listeners), headless.
using UnityEngine;

namespace ByteDance.Union
{
    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);

        void OnRewardVideoAdLoad(RewardVideoAd ad);
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();

        void OnRewardVerify(bool rewardVerify);

        void OnAdClose();
    }

    /// <summary>
    /// A loaded reward video: ShowRewardVideoAd plays it once and closes it (callbacks run inside
    /// the call). OnRewardVerify(true) comes only when WatchedToEnd is true.
    /// </summary>
    public sealed class RewardVideoAd
    {
        /// <summary>Whether a played video counts as watched to the end. Set only by tests; false by default.</summary>
        public static bool WatchedToEnd { get; set; }

        private readonly AdSlot slot;
        private IRewardAdInteractionListener interactionListener;
        private bool used;

        internal RewardVideoAd(AdSlot slot)
        {
            this.slot = slot;
        }

        public void SetRewardAdInteractionListener(IRewardAdInteractionListener listener)
        {
            interactionListener = listener;
        }

        public void ShowRewardVideoAd()
        {
            IRewardAdInteractionListener l = interactionListener;
            if (used)
            {
                Debug.LogWarning("[Ad] csj reward video " + slot.CodeId + " already shown or disposed");
                return;
            }
            used = true;
            Debug.Log(string.Format("[Ad] csj reward video {0} plays for user {1} ({2})", slot.CodeId, slot.UserId, slot.MediaExtra));
            if (l != null) l.OnAdShow();
            if (WatchedToEnd)
            {
                Debug.Log("[Ad] csj reward video " + slot.CodeId + " watched to the end");
                if (l != null) l.OnRewardVerify(true);
            }
            Debug.Log("[Ad] csj reward video " + slot.CodeId + " closed");
            if (l != null) l.OnAdClose();
        }

        public void Dispose()
        {
            used = true;
            interactionListener = null;
            Debug.Log("[Ad] csj reward video " + slot.CodeId + " disposed");
        }
    }
}
