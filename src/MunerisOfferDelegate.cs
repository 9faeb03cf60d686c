/*
 * Listener passed to Muneris.ShowOffers. It logs takeover events and credits rewards from offer
 * messages.
 */
using UnityEngine;
using static Muneris;


internal class MunerisOfferDelegate : TakeoverListener, OfferListener {
	public MunerisOfferDelegate(){
	}
    // TakeoverListener
    public void DidFailedToLoadTakeover() {
        Debug.LogError ("Takeover load has failed");
    }		

    public void DidFinishedLoadingTakeover() {
		Debug.Log ("Takeover has finished loading");
    }

    public void OnDismissTakeover() {
		Debug.Log ("Takeover has been dismissed");
		// After dismissal in the "ChallengeGame" scene, ChallengeGameController is notified. In
		// other scenes dismissal is only logged.
		if (Application.loadedLevelName == "ChallengeGame") {
			ChallengeGameController.GetMunerisMsg();
		}
    }

    /// <summary>
    /// Always lets the takeover show.
    /// </summary>
    public bool ShouldShowTakeover() {
        return true;
    }

    // OfferListener
    public void OnMessagesFailed(string error) {
        Debug.LogError(error);
    }

    public void OnMessagesReceived(Message[] msg) {
            
        // Each message's credits are cast to int and credited one message at a time.
        foreach (Message message in msg) {
            Debug.Log("Offer Listener - Got credits: " + message.GetCredits());
            GameController.GetInstance().getVenderPoints((int)message.GetCredits());
        }
    }
}
