/*
 * Lists the ad slot kinds as integer-coded enum values, numbered zero through seven.
 */
namespace ByteDance.Union
{
    public enum AdSlotType
    {
        Banner = 0,
        InteractionAd = 1,
        Splash = 2,
        CachedSplash = 3,
        Feed = 4,
        RewardVideo = 5,
        FullScreenVideo = 6,
        DrawFeed = 7
    }
}
