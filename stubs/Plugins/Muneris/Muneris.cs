// Stands in for the Muneris SDK (offer wall, takeover ads, messages, in-app billing). The game calls
// it both as a class (Muneris.RequestPurchase(...)) and as a namespace (Muneris.MessageListener), so it
// is one static class holding the SDK's types; the delegates reach them with `using static Muneris;`.
// It answers as a service that has nothing for this player: no messages, no credits, no takeover, and
// every purchase unpaid. Only a test's own call to PayNextPurchase makes the next purchase succeed.
using UnityEngine;

public static class Muneris
{
	public enum MessageType
	{
		CreditsType
	}

	public class Message
	{
		private MessageType _type;
		private long _credits;

		public MessageType getMessageType()
		{
			return _type;
		}

		public long GetCredits()
		{
			return _credits;
		}
	}

	public interface MessageListener
	{
		void OnMessagesFailed(string error);
		void OnMessagesReceived(Message[] messages);
	}

	public interface OfferListener
	{
		void OnMessagesFailed(string error);
		void OnMessagesReceived(Message[] messages);
	}

	public interface TakeoverListener
	{
		void DidFailedToLoadTakeover();
		void DidFinishedLoadingTakeover();
		void OnDismissTakeover();
		bool ShouldShowTakeover();
	}

	private static bool _payNextPurchase;

	/// <summary>
	/// For tests only: the next RequestPurchase is answered as paid. Nothing in the game or the start
	/// calls it.
	/// </summary>
	public static void PayNextPurchase()
	{
		_payNextPurchase = true;
	}

	public static void CheckMessages(MessageType[] types, MessageListener listener)
	{
		ServiceAnswers.NextFrame(() => listener.OnMessagesReceived(new Message[0]));
	}

	public static void ShowOffers(OfferListener listener)
	{
		ServiceAnswers.NextFrame(() => listener.OnMessagesReceived(new Message[0]));
	}

	public static void LoadTakeover(string zone, TakeoverListener listener)
	{
		ServiceAnswers.NextFrame(() => listener.DidFailedToLoadTakeover());
	}

	public static void CompleteAction(string action)
	{
		Debug.Log("Muneris: action completed: " + action);
	}

	public static void ShowCustomerSupport()
	{
		Debug.Log("Muneris: customer support");
	}

	/// <summary>
	/// Billing: the item comes back by name to PurchaseManager's failure handler, unpaid, unless a test
	/// called PayNextPurchase.
	/// </summary>
	public static void RequestPurchase(string item)
	{
		string handler = _payNextPurchase ? "onPurchaseSucceeded" : "onPurchaseFaileded";
		_payNextPurchase = false;
		Debug.Log("Muneris: purchase " + item + " answered by " + handler);
		ServiceAnswers.NextFrame(() =>
		{
			Component receiver = UnityEngine.Object.FindObjectOfType(typeof(PurchaseManager)) as Component;
			if (receiver != null)
			{
				receiver.SendMessage(handler, item);
			}
		});
	}
}
