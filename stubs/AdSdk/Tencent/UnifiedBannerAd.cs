// Stand-in for the Tencent GDT ad SDK (Tencent.GDT.UnifiedBannerAd), headless.
using UnityEngine;

namespace Tencent.GDT
{
    public interface IUnifiedBannerAdListener
    {
        void OnAdLoaded();

        void OnError(AdError error);

        void OnAdExposured();

        void OnAdClosed();
    }

    /// <summary>
    /// Banner: LoadAndShowAd loads and shows it at once (callbacks run inside the call).
    /// A width or height of 0 or less takes the default 640 x 100.
    /// </summary>
    public sealed class UnifiedBannerAd
    {
        private readonly string placementId;
        private readonly int width;
        private readonly int height;
        private IUnifiedBannerAdListener listener;
        private bool showing;

        public UnifiedBannerAd(string placementId, int width, int height)
        {
            this.placementId = placementId;
            this.width = width > 0 ? width : 640;
            this.height = height > 0 ? height : 100;
        }

        public void SetListener(IUnifiedBannerAdListener listener)
        {
            this.listener = listener;
        }

        public void LoadAndShowAd()
        {
            IUnifiedBannerAdListener l = listener;
            AdError error = AdError.CheckLoad(placementId);
            if (error != null)
            {
                Debug.Log("[Ad] ylh banner " + placementId + " failed: " + error);
                if (l != null) l.OnError(error);
                return;
            }
            // Nothing is fetched or drawn here, only logged; the real SDK requests an ad over the
            // network and shows it in a banner view.
            showing = true;
            if (l != null) l.OnAdLoaded();
            Debug.Log(string.Format("[Ad] ylh banner {0} shown {1}x{2}", placementId, width, height));
            if (l != null) l.OnAdExposured();
        }

        public void CloseAd()
        {
            if (!showing) return;
            showing = false;
            Debug.Log("[Ad] ylh banner " + placementId + " closed");
            if (listener != null) listener.OnAdClosed();
        }
    }
}
