/*
 * Internal contract for an express ad view: render, close, read ECPM level, get Android view.
 */
using UnityEngine;

namespace Tencent.GDT
{
	internal interface INativeExpressAdView
	{
		void Render();

		void CloseAd();

		string GetECPMLevel();

		AndroidJavaObject GetAndroidNativeView();
	}
}
