/*
 * Checks whether another app's cloud saves exist for this device and then downloads them for
 * conversion, talking to the online save API through form posts. Awake keeps a single instance
 * and, for one bundle ID, polls the server until it answers. checkPetCafeSaveAvailable then asks
 * for the player save and raises OnPetCafeSaveConvertionAvailable. CheckToConvert later pings up
 * to three times, and GetPetCafeSaveFromServer starts one download coroutine per convertData
 * entry. Each download stores its save, or null, in PetCafeVersionedSaves and bumps a shared
 * counter. When every entry has answered, OnPetCafeVersionedSavesFetchCompleted fires with true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConvertPetCafeSaveToDinerCity : MonoBehaviour {
	/// <summary>
	/// State of the full fetch of all convertData files; InProgress stops a second fetch from
	/// starting while downloads are still outstanding.
	/// </summary>
	public enum ServerCheckStatus
	{
		NotStarted,
		InProgress,
		Completed
	}

	public string petCafeGooglePlayAppID;

	private static ConvertPetCafeSaveToDinerCity _Instance;
	/// <summary>
	/// Raised with false when three pings to the server all fail, and with true once every file in
	/// convertData has been answered, even if some answers were failures stored as null.
	/// </summary>
	public static event Action<bool> OnPetCafeVersionedSavesFetchCompleted;
	/// <summary>
	/// Raised with true when the player save can be fetched and deserialized, and with false when
	/// the server reports failure, which also turns future checks off.
	/// </summary>
	public static event Action<bool> OnPetCafeSaveConvertionAvailable;

	public static Dictionary<string, VersionedSave> LocalSaves = new Dictionary<string, VersionedSave>();
	/// <summary>
	/// Keyed by file name from convertData; a null value marks a file that failed to download, was
	/// reported missing or could not be parsed. GetPetCafeBonus reads it after the completion
	/// event.
	/// </summary>
	public static Dictionary<string, VersionedSave> PetCafeVersionedSaves = new Dictionary<string, VersionedSave>();
	private static ServerCheckStatus _PetCafeSaveFetchStatus = ServerCheckStatus.NotStarted;
	private Dictionary<string, WWW> _wwws = new Dictionary<string, WWW>();
	/// <summary>
	/// Number of convertData downloads that have finished either way; compared with
	/// convertData.Length to detect completion.
	/// </summary>
	private static int _NumPetCafeSavesFetched;


	/// <summary>
	/// Server keys fetched during conversion; the array's length sets how many answers complete a
	/// fetch, and GetPetCafeBonus looks up these same names.
	/// </summary>
	public string[] convertData = { "playerData_versioned.xml", "InventoryStoreDatas_versioned.xml", "StaffSaveDatas_versioned.xml", "storeData_versioned.xml" };
	public string serverAPI = "http://petsalon-api.example/api.php";
	/// <summary>
	/// When set to a non-empty value, getUDID sends it instead of the device identifier.
	/// </summary>
	private string testingUDID = string.Empty;

	private void Awake()
	{
		// Keeps one instance: a later copy destroys itself before touching _Instance, so the
		// static entry points keep using the first one.
		if (FindObjectsOfType(typeof(ConvertPetCafeSaveToDinerCity)).Length > 1)
		{
			DestroyImmediate(gameObject);
			return;
		}

		_Instance = this;

		// The availability check runs only for this one bundle ID; CheckToConvert applies the same
		// test.
		if(CurrentPlatformSetting.bundleID == "com.pelmevel.google.dinerCity")
		{
			StartCoroutine(startCheckIfConvertionAvailable());
		}
	}

	private IEnumerator startCheckIfConvertionAvailable()
	{
		// Nothing is polled once the stats say checking is off or the conversion already happened;
		// the failure branch below and handlePetCafeCoinConvertionResults persist these flags.
		if(GameData.GameStatisticsDatas.shouldCheckSisterGameSaveConvertion 
		   && !GameData.GameStatisticsDatas.isSisterGameSaveConverted)
		{
			// Pings the bare API URL once a second with no retry limit; the first reply without an
			// error hands over to checkPetCafeSaveAvailable and ends this coroutine.
			while (true)
			{
				// First check if server can be reached
				WWW www = new WWW(serverAPI);

				// Yielding a WWW suspends the coroutine until the request finishes, after which
				// error is null on success.
				yield return www;



				if (www.error == null)
				{
					StartCoroutine(checkPetCafeSaveAvailable());
					yield break;
				}

				Debug.Log("Cannot access online saving API, do not start save convertion availability");
				yield return new WaitForSeconds(1f);
			}
		}

	}

	private IEnumerator checkPetCafeSaveAvailable()
	{
		Debug.Log("- checkPetCafeSaveAvailable -");
		
		// Only the hosting player's shop takes part; every entry point of the conversion repeats
		// this test.
		if(!GameData.IsCurrentPlayerShop())
		{
			Debug.LogWarning("Not the hosting player. Ignore convertion mechanism.");
			yield break;
		}

		// Only the player save is probed here, as a sign that saves exist; the full set is fetched
		// later, one file at a time.
		string saveFileName = "playerData_versioned.xml";
		string UDID = getUDID();
		string appID = petCafeGooglePlayAppID;
		string ver = "999";
		
		// The request is a form post: the method field names the server action, and the data field
		// carries a hand-built JSON object with the device id, app id, version and the file name
		// as key.
		string jsonText = "{\"udid\":\"" + UDID + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + saveFileName + "\"}";
		var wwwForm = new WWWForm();
		wwwForm.AddField("method", "getvalue");
		wwwForm.AddField("data", jsonText);

		WWW www = new WWW(serverAPI, wwwForm);
		yield return www;




		// A transport error retries the whole check after one second by starting a fresh coroutine
		// and ending this one, so only one check is pending at a time.
		if(www.error != null)
		{
			Debug.Log("checkPetCafeSaveAvailable: Error calling online save API - checkPetCafeSaveAvailable - " + www.error);
			FlurryController.LogEvent("PetCafe Bonus:  checkPetCafeSaveAvailable: Error calling online save API", "error", www.error);
			
			yield return new WaitForSeconds(1f);
			StartCoroutine(checkPetCafeSaveAvailable());
			yield break;

		}

		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if(jsonDict != null)
		{
			// A failure result means there is no save for this device; the check is switched off
			// and saved so later launches skip it, and listeners hear false.
			if(jsonDict["result"] == "failure")
			{
				Debug.Log("checkPetCafeSaveAvailable - Pet Cafe save failed to be loaded - " + jsonDict["reason"]);
				FlurryController.LogEvent("PetCafe Bonus: checkPetCafeSaveAvailable: Pet Cafe save failed to be loaded", "reason", jsonDict["reason"]);
				GameData.GameStatisticsDatas.shouldCheckSisterGameSaveConvertion = false;
				GameData.SaveGameStatisticsData();
				if(OnPetCafeSaveConvertionAvailable != null)
				{
					OnPetCafeSaveConvertionAvailable(false);
				}
				yield break;
			}
			else if(jsonDict["result"] == "success")
			{
				Debug.Log("checkPetCafeSaveAvailable - Pet Cafe save successfully loaded: " + saveFileName);
				FlurryController.LogEvent("PetCafe Bonus: checkPetCafeSaveAvailable: Pet Cafe save successfully loaded");
				// The data field holds the serialized VersionedSave; a null parse result is
				// treated as a bad format and retried after five seconds rather than reported.
				string petCafeSaveText = jsonDict["data"];
				VersionedSave petCafeVersionedSave = GameSerializer.DeserializeObject2<VersionedSave>(petCafeSaveText);
				if(petCafeVersionedSave != null)
				{
					Debug.Log("checkPetCafeSaveAvailable - Pet Cafe save convertion available");
					FlurryController.LogEvent("PetCafe Bonus: checkPetCafeSaveAvailable: Pet Cafe save convertion available");
					if(OnPetCafeSaveConvertionAvailable != null)
					{
						OnPetCafeSaveConvertionAvailable(true);
					}
					yield break;
				}
				else
				{
					Debug.Log("checkPetCafeSaveAvailable - Pet Cafe SAVE IS IN WRONG FORMAT: " + saveFileName);
					FlurryController.LogEvent("PetCafe Bonus: checkPetCafeSaveAvailable: Pet Cafe save in wrong format", "details", saveFileName + " : " + petCafeSaveText);
					yield return new WaitForSeconds(5f);
					StartCoroutine(checkPetCafeSaveAvailable());
					yield break;
				}
			}
			else
			{
				// Any other result value is retried after a second.
				Debug.Log("checkPetCafeSaveAvailable - Should not be happening");
				FlurryController.LogEvent("PetCafe Bonus: checkPetCafeSaveAvailable: Pet Cafe convertion response:'result' cannot be interpreted");
				yield return new WaitForSeconds(1f);
				StartCoroutine(checkPetCafeSaveAvailable());
				yield break;
			}
			
		}
		else
		{
			// When the body is not a JSON object, the check also retries after a second.
			Debug.Log("checkPetCafeSaveAvailable - WWW returns wrong format data: " + www.text + " - " + saveFileName);
			FlurryController.LogEvent("PetCafe Bonus: checkPetCafeSaveAvailable: WWW returns wrong format data", "file", saveFileName);
			yield return new WaitForSeconds(1f);
			StartCoroutine(checkPetCafeSaveAvailable());

			yield break;
		}

	}

	/// <summary>
	/// Public entry point for the actual transfer; it goes through _Instance, so an awake instance
	/// must already exist.
	/// </summary>
	public static void CheckToConvert()
	{
		if(CurrentPlatformSetting.bundleID == "com.pelmevel.google.dinerCity")
		{
			_Instance.StartCoroutine(_Instance.checkToConvert());
		}

	}

	private IEnumerator checkToConvert()
	{
		if(!GameData.IsCurrentPlayerShop())
		{
			Debug.LogWarning("Not the hosting player. Ignore convertion mechanism.");
			yield break;
		}

		// A fetch already under way is left alone; otherwise the status is reset, so a Completed
		// state from an earlier run does not matter.
		if(_PetCafeSaveFetchStatus == ServerCheckStatus.InProgress)
		{
			Debug.Log("Cannot check and start convertion, as it is already in progerss");
			yield break;
		}

		_PetCafeSaveFetchStatus = ServerCheckStatus.NotStarted;

		// Tries three pings one second apart. On success the download starts and this coroutine
		// ends; after the third failure listeners get false. Example: three errors take about
		// three seconds before the false event.
		for(var i = 0; i < 3; i++)
		{
			// First check if server can be reached
			var www = new WWW(serverAPI);
			
			yield return www;

			if (www.error == null)
			{
				GetPetCafeSaveFromServer();
				yield break;
			}
			else
			{
				Debug.Log("Cannot access online saving API, do not start save convertion");
				yield return new WaitForSeconds(1f);
			}
		}

		FlurryController.LogEvent("PetCafe Bonus: checkToConvert: cannot connect API 3 times, declared failure");
		if(OnPetCafeVersionedSavesFetchCompleted != null)
		{
			OnPetCafeVersionedSavesFetchCompleted(false);
		}
	}

	/// <summary>
	/// Starts all downloads in parallel. The counter is zeroed and the status set to InProgress
	/// before any coroutine starts, so answers from this run count from zero and a second call
	/// returns early.
	/// </summary>
	private  static void GetPetCafeSaveFromServer()
	{
		if(!GameData.IsCurrentPlayerShop())
		{
			Debug.LogWarning("Not the hosting player. Ignore convertion mechanism.");
			return;
		}

		if(_PetCafeSaveFetchStatus == ServerCheckStatus.InProgress)
		{
			return;
		}

		_NumPetCafeSavesFetched = 0;
		_PetCafeSaveFetchStatus = ServerCheckStatus.InProgress;
		for(var i = 0; i < _Instance.convertData.Length; i++)
		{
			_Instance.StartCoroutine(_Instance.getPetCafeSaveFromServer(_Instance.convertData[i]));
		}
	}

	/// <summary>
	/// Downloads one save file and normally ends by calling advanceNumPetCafeSavesChecked. When the
	/// body isn't JSON, it instead retries the same file after a second without counting, so
	/// completion waits for that retry.
	/// </summary>
	private IEnumerator getPetCafeSaveFromServer(string saveFileName)
	{
		if(!GameData.IsCurrentPlayerShop())
		{
			Debug.LogWarning("Not the hosting player. Ignore convertion mechanism.");
			yield break;
		}

		string UDID = getUDID();
		string appID = petCafeGooglePlayAppID;
		string ver = "999";
		
		string jsonText = "{\"udid\":\"" + UDID + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + saveFileName + "\"}";
		var wwwForm = new WWWForm();
		wwwForm.AddField("method", "getvalue");
		wwwForm.AddField("data", jsonText);

		WWW www = new WWW(serverAPI, wwwForm);
		yield return www;




		if(www.error != null)
		{
			Debug.Log("Error calling online save API - getPetCafeSaveFromServer - " + saveFileName + " - "+ www.error);
			// Storing null keeps the key present, so GetPetCafeBonus can tell a failed file by its
			// null value.
			PetCafeVersionedSaves[saveFileName] = null;
			advanceNumPetCafeSavesChecked();
			yield break;

		}

		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if(jsonDict != null)
		{
			if(jsonDict["result"] == "failure")
			{
				Debug.Log("Pet Cafe save failed to be loaded- " + saveFileName + " - " + jsonDict["reason"]);
				PetCafeVersionedSaves[saveFileName] = null;
				advanceNumPetCafeSavesChecked();
				yield break;
			}
			else if(jsonDict["result"] == "success")
			{
				Debug.Log("Pet Cafe save successfully loaded: " + saveFileName);
				FlurryController.LogEvent("PetCafe Bonus: getPetCafeSaveFromServer: Pet Cafe save successfully loaded", "file", saveFileName);
				string petCafeSaveText = jsonDict["data"];
				VersionedSave petCafeVersionedSave = GameSerializer.DeserializeObject2<VersionedSave>(petCafeSaveText);
				if(petCafeVersionedSave != null)
				{
					FlurryController.LogEvent("PetCafe Bonus: getPetCafeSaveFromServer: Pet Cafe versioned save successfully deserialized", "file", saveFileName);
					// A parsed save is stored under its file name and counted; the coroutine then
					// simply ends.
					PetCafeVersionedSaves[saveFileName] = petCafeVersionedSave;
					advanceNumPetCafeSavesChecked();
				}
				else
				{
					Debug.Log("Pet Cafe SAVE IS IN WRONG FORMAT: " + saveFileName);
					FlurryController.LogEvent("PetCafe Bonus: getPetCafeSaveFromServer: Pet Cafe save in wrong format", "details", saveFileName + " : " + petCafeSaveText);
					PetCafeVersionedSaves[saveFileName] = null;
					advanceNumPetCafeSavesChecked();
					yield break;
				}
			}
			else
			{
				Debug.Log("Should not be happening");
				FlurryController.LogEvent("PetCafe Bonus: getPetCafeSaveFromServer: Pet Cafe convertion response:'result' cannot be interpreted");
				advanceNumPetCafeSavesChecked();
				yield break;
			}
			
		}
		else
		{
			Debug.Log("WWW returns wrong format data: " + www.text + " - " + saveFileName);
			FlurryController.LogEvent("PetCafe Bonus: getPetCafeSaveFromServer: WWW returns wrong format data", "file", saveFileName);
			yield return new WaitForSeconds(1f);
			StartCoroutine(getPetCafeSaveFromServer(saveFileName));

			yield break;
		}
	}

	/// <summary>
	/// Runs on the main thread like every coroutine here, so the plain increment needs no locking.
	/// Example: with four convertData entries, the fourth answer sets Completed and raises the
	/// event with true.
	/// </summary>
	private void advanceNumPetCafeSavesChecked()
	{
		_NumPetCafeSavesFetched++;
		if(_NumPetCafeSavesFetched == convertData.Length)
		{
			Debug.Log("**** Pet Cafe Saves fetched Completed ****");
			_PetCafeSaveFetchStatus = ServerCheckStatus.Completed;

			if(OnPetCafeVersionedSavesFetchCompleted != null)
			{
				OnPetCafeVersionedSavesFetchCompleted(true);
			}
		}
	}

	/// <summary>
	/// Builds the id sent as udid. It starts from the device identifier, which is encrypted with
	/// SecurityUtils on the two listed platforms, and is then replaced by testingUDID if that is
	/// set. The override comes last, so it wins on every platform.
	/// </summary>
	private string getUDID()
	{
		string d = SystemInfo.deviceUniqueIdentifier;
		
		if(CurrentPlatformSetting.currentPlatform == Platform.NORDAMAZON || CurrentPlatformSetting.currentPlatform == Platform.NORDGOOGLE )
		{
			d = SecurityUtils.Encrypt(d);
		}

		if(testingUDID != string.Empty) 
		{
			d = testingUDID;
			Debug.LogWarning("!!~~~~~~~~~~~~~~~~~~~~~ Testing UDID is used ~~~~~~~~~~~~~~~~~~~~!!");
		}

		return d;
	}

}
