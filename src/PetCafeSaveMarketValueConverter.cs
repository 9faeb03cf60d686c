/*
 * Turns a finished fetch of the other app's saves into currency in this game. Awake subscribes to
 * the fetch-completed and calculation-finished events. A successful fetch calls GetPetCafeBonus,
 * which decrypts and deserializes each stored save and passes the results to
 * TotalMarketValueCalculator. The calculator's synchronous finish event lands in
 * onFinishGettingValue, which closes the loading dialog, unsubscribes, and either grants the coins
 * and marks the conversion done or shows an error.
 */
using UnityEngine;
using System;

public class PetCafeSaveMarketValueConverter : MonoBehaviour 
{
	public static event Action<bool> OnHandledMarketValueConverted;


	private void Awake()
	{
		addListener();

	}

	private void addListener()
	{
		ConvertPetCafeSaveToDinerCity.OnPetCafeVersionedSavesFetchCompleted += onPetCafeVersionedSavesFetchCompleted;
		TotalMarketValueCalculator.OnFinishGettingValue += onFinishGettingValue;
	}



	private void removeListener() 
	{
		ConvertPetCafeSaveToDinerCity.OnPetCafeVersionedSavesFetchCompleted -= onPetCafeVersionedSavesFetchCompleted;
		TotalMarketValueCalculator.OnFinishGettingValue -= onFinishGettingValue;
	}



	/// <summary>
	/// A false result means the server could not be reached, so the loading dialog is replaced by a
	/// no-connection message.
	/// </summary>
	private void onPetCafeVersionedSavesFetchCompleted(bool b)
	{
		if(b)
		{
			GetPetCafeBonus();
		}
		else
		{
			GameController.CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_TRANSFER_NO_CONNECTION"));	
		}
	}

	private void OnDestroy()
	{
		removeListener();
	}

	/// <summary>
	/// Unsubscribes after the first result, so this instance handles one calculation before passing
	/// the totals on.
	/// </summary>
	private void onFinishGettingValue(int coins, int pCoins, int exceptions)
	{
		Debug.Log("- Compute finished -");
		GameController.CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
		removeListener();
		handlePetCafeCoinConvertionResults(coins, pCoins, exceptions);
	}

	/// <summary>
	/// Each save is decrypted and deserialized only if its key exists with a non-null value; a
	/// missing file leaves its variable null, which the calculator counts against the exception
	/// total. Any exception while decrypting or parsing aborts with an error dialog before the
	/// calculation starts.
	/// </summary>
	public static void GetPetCafeBonus()
	{
		Debug.Log("- GetPetCafeBonus -");
		PlayerData playData = null;
		StoreData storeData = null;
		SerializableDictionary<string, StaffSaveData> staffSaveDatas = null;
		SerializableDictionary<string, int> inventoryStoreDatas = null;
		try
		{
			if(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves.ContainsKey("playerData_versioned.xml")
			   && ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["playerData_versioned.xml"] != null)
			{
				playData = GameSerializer.DeserializeObject2<PlayerData>(SecurityUtils.Decrypt(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["playerData_versioned.xml"].data));			
			}
			if(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves.ContainsKey("storeData_versioned.xml")
			   && ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["storeData_versioned.xml"] != null)
			{
				storeData = GameSerializer.DeserializeObject2<StoreData>(SecurityUtils.Decrypt(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["storeData_versioned.xml"].data));			
			}
			if(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves.ContainsKey("InventoryStoreDatas_versioned.xml")
			   && ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["InventoryStoreDatas_versioned.xml"] != null)
			{
				inventoryStoreDatas = GameSerializer.DeserializeObject2<SerializableDictionary<string, int>>(SecurityUtils.Decrypt(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["InventoryStoreDatas_versioned.xml"].data));			
			}
			if(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves.ContainsKey("StaffSaveDatas_versioned.xml")
			   && ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["StaffSaveDatas_versioned.xml"] != null)
			{
				staffSaveDatas = GameSerializer.DeserializeObject2<SerializableDictionary<string, StaffSaveData>>(SecurityUtils.Decrypt(ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves["StaffSaveDatas_versioned.xml"].data));			
			}



		}
		catch(System.Exception exception)
		{
			Debug.Log("Cannot deserialize pet cafe saves: " + exception.ToString());
			FlurryController.LogEvent("Pet Cafe Saving Convertion Error", "error", exception.ToString());
			GameController.CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_TRANSFER_CANT_PROCEED"));
			return;
		}
		// Runs the whole calculation now; its finish event, and so the coin grant, happens before
		// this call returns.
		TotalMarketValueCalculator.StartCalculateTotalValue(storeData, staffSaveDatas, inventoryStoreDatas, playData);

	}

	public static void handlePetCafeCoinConvertionResults(int coins, int pCoins, int exceptions)
	{
		// Abort if too many exceptions found in market item value calculation
		if(exceptions > 199 || coins < 0 || pCoins < 0)
		{
			FlurryController.LogEvent("Pet Cafe Saving Convertion Error", "Too many convertion exceptions", exceptions.ToString());
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_TRANSFER_CANT_PROCEED"));
			if(OnHandledMarketValueConverted != null)
			{
				OnHandledMarketValueConverted(false);
			}
			return;
		}

		// Amounts arrive already scaled by the calculator's multiplier.
		GameController.AddCoins(CurrencyType.BasicCoin, coins, false);
		GameController.AddCoins(CurrencyType.PremiumCoin, pCoins, true);
		
		// Set flag to save.
		GameData.GameStatisticsDatas.isSisterGameSaveConverted = true;
		GameData.GameStatisticsDatas.shouldCheckSisterGameSaveConvertion = false;
		GameData.SaveGameStatisticsData();

		if(OnHandledMarketValueConverted != null)
		{
			OnHandledMarketValueConverted(true);
		}

		GameController.ShowManagePanel(GameDialogPanelType.PetCafeBonusDialog, coins.ToString(), pCoins.ToString());

	}




}
