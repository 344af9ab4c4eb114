/*
 * Callbacks for a native ad load, passing the Android list object alongside the NativeAd, or an
 * error.
 */
using UnityEngine;

namespace ByteDance.Union
{
	public interface INativeAdListener
	{
		void OnError(int code, string message);

		void OnNativeAdLoad(AndroidJavaObject list, NativeAd ad);
	}
}
