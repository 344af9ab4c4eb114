// Stand-in for the ByteDance (CSJ) ad SDK (ByteDance.Union.BannerAd), headless.
using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>A loaded banner: Show puts it on screen, Dispose takes it away.</summary>
    public sealed class BannerAd
    {
        private readonly AdSlot slot;
        private bool showing;
        private bool disposed;

        internal BannerAd(AdSlot slot)
        {
            this.slot = slot;
        }

        public void Show()
        {
            if (disposed || showing) return;
            showing = true;
            Debug.Log(string.Format("[Ad] csj banner {0} shown {1}x{2}", slot.CodeId, slot.Width, slot.Height));
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (showing) Debug.Log("[Ad] csj banner " + slot.CodeId + " closed");
            showing = false;
        }
    }
}
