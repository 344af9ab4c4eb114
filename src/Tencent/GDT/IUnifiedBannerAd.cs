/*
 * Internal banner contract: set a switch interval and listener, load and show, close, and expose
 * the Android view.
 */
using UnityEngine;

namespace Tencent.GDT
{
	internal interface IUnifiedBannerAd
	{
		void SetAutoSwitchInterval(int autoSwitchInterval);

		void SetListener(IUnifiedBannerAdListener listener);

		void LoadAndShowAd();

		void CloseAd();

		AndroidJavaObject GetAndroidNativeView();
	}
}
