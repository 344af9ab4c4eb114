/*
 * Callbacks for an express ad load, reporting an error code and message or a List of loaded ads.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ByteDance.Union
{
	public interface IExpressAdListener
	{
		void OnError(int code, string message);

		void OnExpressAdLoad(System.Collections.Generic.List<ExpressAd> ads);
	}
}
