/*
 * Takes message batches from the Muneris listener and passes each credit message's amount as an
 * int to the method named _func on _go. Failures and other message types are only logged.
 */
using UnityEngine;
using static Muneris;

internal class MunerisMessageDelegate: Muneris.MessageListener {
 
	private GameObject _go;
	private string _func;
	
	public MunerisMessageDelegate(GameObject go,string func)
	{
		_go = go;
		_func = func;
	}
	public void OnMessagesFailed(string error) {
		Debug.LogError("Failed to receive messages: " + error);
	}
	
	/// <summary>
	/// Only credit messages are forwarded, as int, through SendMessage to _func on _go.
	/// </summary>
	public void OnMessagesReceived(Message[] messages) {
		Debug.Log ("- OnMessagesReceived: " + messages.Length);
		
		if (messages.Length == 0) {
			Debug.Log("No messages...");
			return;
		}
		foreach (var message in messages) {
			Debug.Log ("- Message Type: " + message.getMessageType ());
				if (message.getMessageType() == MessageType.CreditsType) {
					Debug.Log ("You have received " + message.GetCredits () + " points!");
					// Unity's SendMessage calls the method named _func on every script attached to
					// _go.
					_go.SendMessage (_func, (int)message.GetCredits ());
					FlurryController.LogEvent ("Get Muneris Points");
				}
		}
	}
}
