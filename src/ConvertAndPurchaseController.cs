/*
 * Provides static entry points for the store: converting premium coins into basic coins, starting
 * in-app purchases or offer walls, and opening the purchase and convert panels. Buttons call these
 * methods, CurrencyController changes the balances, and the UI reacts through the static
 * callbacks, each invoked only when assigned. A fixed pack index selects a premium cost from
 * ConvertPack. That cost as a string is also the key into
 * CurrencyController.CurrencyRatioOfPremium for the number of coins it yields.
 */
using UnityEngine;

public class ConvertAndPurchaseController : MonoBehaviour {
	
	public static System.Action OnUpdateCurrencyData;
	public static System.Action OnNotEnoughPCoin;
	public static System.Action OnOpenIAPDialog;
	public static System.Action<string> OnOpenMsgDialog;
	
	/// <summary>
	/// Premium cost of packs 0 to 5. Each value's ToString must exist as a key in
	/// CurrencyController.CurrencyRatioOfPremium, or the conversion and its message throw.
	/// </summary>
	public static int[] ConvertPack = new int[6] { 50, 100, 200, 500, 1000, 5000 };
	public static int[] ConvertPackKindle = new int[6] { 5000, 10000, 22000, 60000, 130000, 700000 };
	
	/// <summary>
	/// Passes amount 0. Only the CustomPack branch reads amount, so fixed packs behave the same
	/// through either overload.
	/// </summary>
	public static void ConvertPCoinsToCoins( ConvertGameCoinsBtnType cgcbt, bool isConvertToPP ) {
		ConvertPCoinsToCoins( cgcbt, 0, isConvertToPP );
	}
	
	public static void ConvertPCoinsToCoins( ConvertGameCoinsBtnType cgcbt, int amount, bool isConvertToPP ) 
	{
		switch ( cgcbt ) {
		
		case ConvertGameCoinsBtnType.Pack0:
			ConvertPPToCoins( 0 );
			break;
		
		case ConvertGameCoinsBtnType.Pack1:
			ConvertPPToCoins( 1 );
			break;
		
		case ConvertGameCoinsBtnType.Pack2:
			ConvertPPToCoins( 2 );
			break;
		
		case ConvertGameCoinsBtnType.Pack3:
			ConvertPPToCoins( 3 );
			break;
		
		case ConvertGameCoinsBtnType.Pack4:
			ConvertPPToCoins( 4 );
			break;
		
		case ConvertGameCoinsBtnType.Pack5:
			ConvertPPToCoins( 5 );
			break;
		
		// custom
		case ConvertGameCoinsBtnType.CustomPack:
			// A custom conversion costs amount times the smallest pack. For example, amount 3
			// needs 150 premium coins and yields three times the yield of the "50" entry.
			if ( GameData.CurrentPlayerData.premiumCoins >= amount * ConvertPack[ 0 ] ) {
				FlurryController.LogEvent( "Convert Coins", "All", "Custom Pack" );
				CurrencyController.CustomConvertCoins( ConvertPack[ 0 ] * amount, amount, ConvertPack[ 0 ].ToString() );
				if( OnUpdateCurrencyData != null ) {
					OnUpdateCurrencyData();	
				}
			} else {
				if( OnNotEnoughPCoin != null ) {
					OnNotEnoughPCoin();
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// pack must be 0 to 5, or the ConvertPack lookup throws.
	/// </summary>
	public static void ConvertPPToCoins( int pack ) {
		if ( GameData.CurrentPlayerData.premiumCoins < ConvertPack[ pack ] ) {
			if( OnOpenIAPDialog != null ) {
				OnOpenIAPDialog();
			}
			return;
		}
		
		CurrencyController.ConvertCoins( ConvertPack[ pack ] );
		FlurryController.LogEvent( "Convert Coins", "All", ConvertPack[ pack ].ToString() );
		// The message reads the yield from the same ratio entry that ConvertCoins used, so it
		// matches the coins actually added.
		ShowRecieveBox( Language.Get( "STORE_EARNED_SOME_MONEY" ) + ":\n " + CurrencyController.CurrencyRatioOfPremium[ ConvertPack[ pack ].ToString() ].basicCoinsConvertedTo + " " + Language.Get( "COINS" ) );
		
		if( OnUpdateCurrencyData != null ) {
			OnUpdateCurrencyData();	
		}
	}
	
	/// <summary>
	/// Product0 to Product5 map to in-app product numbers 1 to 6. All three offer types open the
	/// Muneris offer wall with a delegate that credits received points.
	/// </summary>
	public static void PurchasePremiumCoins( PurchaseBtnType pbt ) {
		OptimizationUtils.UnloadResourceAssets ();
		
		switch ( pbt ) {
		case PurchaseBtnType.Product0:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			PurchaseManager.PurchaseInAppProduct( 1 );
			break;

		case PurchaseBtnType.Product1:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			PurchaseManager.PurchaseInAppProduct( 2 );
			break;

		case PurchaseBtnType.Product2:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			PurchaseManager.PurchaseInAppProduct( 3 );
			break;

		case PurchaseBtnType.Product3:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			PurchaseManager.PurchaseInAppProduct( 4 );
			break;

		case PurchaseBtnType.Product4:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			PurchaseManager.PurchaseInAppProduct( 5 );
			break;

		case PurchaseBtnType.Product5:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			PurchaseManager.PurchaseInAppProduct( 6 );
			break;
			
		case PurchaseBtnType.Tapjoy:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			Muneris.ShowOffers (new MunerisOfferDelegate());
			break;
			
		case PurchaseBtnType.Offer1:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
				Muneris.ShowOffers (new MunerisOfferDelegate());
			break;

		case PurchaseBtnType.Offer2:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
				Muneris.ShowOffers (new MunerisOfferDelegate());
			break;
		}
		
		// Fires after every branch, including a type that matches no case.
		if( OnUpdateCurrencyData != null ) {
			OnUpdateCurrencyData();
		}
	}
	
	/// <summary>
	/// Acts only while the "store" scene is loaded. In any other scene the call does nothing.
	/// </summary>
	public static void ToPurchasePage() {
		if ( Application.loadedLevelName == "store" ) {
			GameController.ShowManagePanel( GameDialogPanelType.PurchaseDialog );
		}
	}
	
	public static void ToConvertPage() {
		if ( Application.loadedLevelName == "store" ) {
			GameController.ShowManagePanel( GameDialogPanelType.ConventCoinsDialog );
		}
	}
	
	private static void ShowRecieveBox( string msg ) {
		if( OnOpenMsgDialog != null ) {
			OnOpenMsgDialog( msg );
		}
	}
}
