/*
 * Callbacks for a banner load: an error code with message, or the loaded BannerAd.
 */
namespace ByteDance.Union
{
	public interface IBannerAdListener
	{
		void OnError(int code, string message);

		void OnBannerAdLoad(BannerAd ad);
	}
}
