/*
 * Keeps a single purchase manager alive across scenes, which starts in-app purchases through
 * Muneris, raises a loading event first, and logs each request to Flurry. Results go to
 * GameController, where failure and cancellation both report the same failure.
 */
using System;
using UnityEngine;

public class PurchaseManager : MonoBehaviour {
	public static event Action OnPurchaseLoading;

	private static PurchaseManager _Instance;

	public static PurchaseManager GetInstance() {
		return _Instance;
	}

    private void Awake() {
		// The count includes this object, so a second copy destroys itself at once and the first
		// copy, kept across scene loads below, stays the one GetInstance returns.
		if (FindObjectsOfType(typeof(PurchaseManager)).Length > 1) {
			Debug.LogWarning ("More than 1 PurchaseManager Manager");
			DestroyImmediate (gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		_Instance = this;
	}

	public void purchaseProduct(int index)
	{
		Debug.Log ("PurchaseManager: request purchase: " + index);
		// Subscribers hear of the purchase before it is sent, and the null check skips the call
		// when there are no handlers.
		if(OnPurchaseLoading != null) {
			OnPurchaseLoading();
		}
		// The same index is sent as a string here and also picks the
		// CurrentPlatformSetting.productIds entry named in the log below.
		Muneris.RequestPurchase (index.ToString());

		FlurryController.LogEvent ("In App Purchase", "Step", "Enter in App Purchase");
		FlurryController.LogEvent (GetPurchaseFlurryEventSuffix() + CurrentPlatformSetting.productIds[index] + "\" selected");
	}
	
	private void onPurchaseSucceeded (String itemName)
	{
		Debug.Log ("PurchaseManager: onPurchaseSucceeded: " + itemName);
		GameController.OnPurchaseProductDone (itemName);
	}
	
	private void onPurchaseFaileded (String itemName)
	{

		Debug.Log ("PurchaseManager: onPurchaseFaileded: " + itemName);
		GameController.OnPurchaseProductFail ();
	}
	
	private void onPurchaseCancelled (String itemName)
	{
		Debug.Log ("PurchaseManager: onPurchaseCancelled: " + itemName);
		GameController.OnPurchaseProductFail ();
	}

	public static void PurchaseInAppProduct(int index) {
		// This throws if no PurchaseManager has run Awake, since _Instance is still null.
		_Instance.purchaseProduct (index);
	}

	/// <summary>
	/// Each prefix ends with an opening quote that the caller closes after the product id; on
	/// Android the configured platform picks between the two store prefixes.
	/// </summary>
	public static string GetPurchaseFlurryEventSuffix()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (CurrentPlatformSetting.currentPlatform == Platform.Amazon) {
				return "amazoniap: package \"";
			} else {
				return "googleiap: package \"";
			}
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return "itunesiap: package \"";
		} else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
				return "editoriap: package \"";
		} else {
			return "iap: package \"";
		}
	}
}
