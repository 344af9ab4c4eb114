/*
 * Callbacks for a splash ad load, reporting an error code and message or the BUSplashAd.
 */
namespace ByteDance.Union
{
	public interface ISplashAdListener
	{
		void OnError(int code, string message);

		void OnSplashAdLoad(BUSplashAd ad);
	}
}
