/*
 * Callbacks for a draw feed load, reporting an error code and message or the loaded ads.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ByteDance.Union
{
	public interface IDrawFeedAdListener
	{
		void OnError(int code, string message);

		void OnDrawFeedAdLoad(System.Collections.Generic.IList<DrawFeedAd> ads);
	}
}
