/*
 * Callbacks raised when a banner ad is clicked or shown, each given an integer ad type.
 */
namespace ByteDance.Union
{
	public interface IBannerAdInteractionListener
	{
		void OnAdClicked(int adType);

		void OnAdShow(int adType);
	}
}
