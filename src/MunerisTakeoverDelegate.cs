/*
 * Takeover-only listener that logs load and dismiss events and always allows showing. Unlike the
 * offer delegate, it credits nothing and calls no game code.
 */
using UnityEngine;
using static Muneris;


internal class MunerisTakeoverDelegate: TakeoverListener {

	public MunerisTakeoverDelegate(){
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
    }

    public bool ShouldShowTakeover() {
        return true;
    }
}
