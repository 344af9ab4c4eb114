/*
 * Two callback contracts for interaction ads: one reports the load result or an error, the other
 * reports click, show and dismiss events.
 */
using UnityEngine;

namespace ByteDance.Union
{
	public interface IInteractionAdListener
	{
		void OnError(int code, string message);

		void OnInteractionAdLoad(InteractionAd ad);
	}

	public interface IInteractionAdInteractionListener
	{
		void OnAdClicked();

		void OnAdShow();

		void OnAdDismiss();
	}
}
