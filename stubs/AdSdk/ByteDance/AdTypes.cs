// Stand-in for the ByteDance (CSJ) ad SDK (ByteDance.Union ad types the listeners name), headless.
namespace ByteDance.Union
{
    // Named by the listener interfaces in src/ByteDance/Union; the game loads none of them.
    public sealed class BUSplashAd { }

    public sealed class DrawFeedAd { }

    public sealed class ExpressAd { }

    public sealed class FeedAd { }

    public sealed class NativeAd { }

    public sealed class InteractionAd { }
}
