/*
 * Keeps a set of versioned XML save files in step with an online key-value API, and fetches other
 * players' saves so their shop can be visited. A start-up pass pings the API, then runs one
 * coroutine per file in syncDatas. Each coroutine fetches the online copy, compares its version
 * with the local file, and then uploads the local copy, overwrites the local file with the online
 * text, or leaves both alone. A shared counter marks the pass Completed once every file has
 * reported, and until then ordinary uploads and neighbour loads are refused. Once the player,
 * staff and store files are known to be online, the device id is written into a random neighbour
 * slot; other clients read random slots to find a shop, then fetch that shop's neighbourDatas
 * files. All state lives in static fields, reached through the single instance kept in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ServerSyncController : MonoBehaviour {
	/// <summary>
	/// In-memory copy of each local versioned save, keyed by file name. Entries are added when a
	/// local file parses, when new data is versioned, or when a file is marked dirty.
	/// </summary>
	public static Dictionary<string, VersionedSave> LocalSaves = new Dictionary<string, VersionedSave>();
	/// <summary>
	/// Online copy of each save as last fetched or uploaded, keyed by file name. A failed or
	/// malformed fetch stores a fresh VersionedSave so later version comparisons still find an
	/// entry.
	/// </summary>
	public static Dictionary<string, VersionedSave> OnlineSaves = new Dictionary<string, VersionedSave>();
	/// <summary>
	/// Saves of the shop being visited, keyed by file name. A null entry means that file could not
	/// be fetched, and the completion event then reports false.
	/// </summary>
	public static Dictionary<string, VersionedSave> NeighbourSaves = new Dictionary<string, VersionedSave>();
	/// <summary>
	/// File names confirmed to exist online, either fetched successfully or uploaded successfully.
	/// Neighbour-slot registration waits until three specific names are in this list.
	/// </summary>
	public static List<string> FilesSavedOnline = new List<string>();
	public static bool IsUDIDRegistratedToServer = false;
	/// <summary>
	/// Slot this device wrote its id into. LoadRandomNeighbour steers away from it so a player is
	/// not sent to their own shop.
	/// </summary>
	public static int AssignedNeighbourIndex;
	
	private static ServerSyncController _Instance;
	private static int _NumInitialSaveChecksDone;
	/// <summary>
	/// Highest slot index used. Random.Range with int arguments excludes its maximum, so the +1 in
	/// callers gives 71 possible slots, 0 through 70.
	/// </summary>
	private static int _NumNeighbourSlots = 70;
	/// <summary>
	/// Set while a registration request is in flight, so that several files reaching the server in
	/// quick succession do not register twice.
	/// </summary>
	private static bool _IsRegisteringUDID = false;
	private static ServerCheckStatus _GetNeighbourUDIDStatus = ServerCheckStatus.NotStarted;
	
	/// <summary>
	/// Drives the start-up pass. Uploads and neighbour loads need Completed, and stopSync forces
	/// Completed so that in-flight coroutines exit and the counter stops advancing.
	/// </summary>
	private static ServerCheckStatus _InitialSaveCheckStatus = ServerCheckStatus.NotStarted;
	public static event System.Action OnCheckToStartSyncCompleted;
	public static event System.Action OnOnlineSavesCheckCompleted;
	
	private static ServerCheckStatus _NeighbourLoadSaveStatus = ServerCheckStatus.NotStarted;
	public static float TotalNeighbourProgress;
	/// <summary>
	/// Counts neighbour files that have finished, whether they succeeded or failed. It is reset to
	/// zero each time a neighbour load starts.
	/// </summary>
	private static int _NumNeighbourSaveChecksDone;
	
	/// <summary>
	/// Live requests for neighbour files, keyed by file name. updateTotalNeighbourProgress reads
	/// these to compute overall progress.
	/// </summary>
	private Dictionary<string, WWW> _wwws = new Dictionary<string, WWW>();
	
	public static event System.Action<bool> OnNeigbourSavesFetchCompleted;
	public static event System.Action<bool> OnNeighbourUDIDFetchCompleted;
	
	/// <summary>
	/// Number of fetch attempts per file in the current start-up pass. The count is raised at the
	/// start of each attempt and read by isUnfetchedFileSkippable.
	/// </summary>
	private static Dictionary<string, int> _SaveFileFetchRetries = new Dictionary<string, int>();
	
	public enum ServerCheckStatus {
		NotStarted,
		InProgress,
		Completed
	}
	
	/// <summary>
	/// Files covered by the start-up pass. Its length is the target for _NumInitialSaveChecksDone,
	/// so each entry must report exactly once for the pass to complete.
	/// </summary>
	public string[] syncDatas = 		{
		"GameStatisticsData_versioned.xml",
		"interactiveEvent_versioned.xml",
		"InventoryStoreDatas_versioned.xml",
		"OptionsData_versioned.xml",
		"OwnExpansionDatas_versioned.xml",
		"playerData_versioned.xml",
		"ProductDrill_versioned.xml",
		"StaffSaveDatas_versioned.xml",
		"storeData_versioned.xml",
		"TutorSaveData_versioned.xml",
		"TutorTipsSaveData_versioned.xml",
		"VIPSave_versioned.xml"
	};
	
	/// <summary>
	/// Subset of saves fetched when visiting a neighbour. Its length is the completion target and
	/// the progress divisor.
	/// </summary>
	public string[] neighbourDatas = {
		"interactiveEvent_versioned.xml",
		"playerData_versioned.xml",
		"StaffSaveDatas_versioned.xml",
		"storeData_versioned.xml"
	};
	
	public string serverAPI = "http://petsalon-api.example/api.php";
	public string additionalNeighbourAPPID = "com.example.petCafe_android";
	
	/// <summary>
	/// When not empty, replaces the platform device id in getUDID.
	/// </summary>
	private string testingUDID = string.Empty;
	
	/// <summary>
	/// Keeps a single persistent instance across scenes. A later duplicate destroys itself before
	/// it can overwrite _Instance. Every static entry point dereferences _Instance, so Awake must
	/// have run first.
	/// </summary>
	void Awake() {
		Debug.Log(getUDID());
		if (FindObjectsOfType(typeof(ServerSyncController)).Length > 1) {
			DestroyImmediate(gameObject);
			return;
		}
		
		DontDestroyOnLoad(this);
		
		_Instance = this;
	}
	
	/// <summary>
	/// Starts a forced upload of every synced file, bypassing all the guards in uploadSaveData.
	/// </summary>
	void forceUploadAll() {
		for (int i = 0; i < syncDatas.Length; i++)
			StartCoroutine(uploadSaveData(syncDatas[i], true));
	}
	
	public static void StopSync() {
		Debug.Log("- Stop Sync -");
		_Instance.stopSync();
	}
	
	/// <summary>
	/// The coroutines are stopped by name. Unity only stops coroutines by name if they were started
	/// with the string overload, which is why checkToStartSync and compareVersionWithServer are
	/// always started that way.
	/// </summary>
	void stopSync() {
		_InitialSaveCheckStatus = ServerCheckStatus.Completed;
		StopCoroutine("compareVersionWithServer");
		StopCoroutine("checkToStartSync");
	}
	
	public static void CheckToStartSync() {
		_Instance.checkStartSync();
	}
	
	void checkStartSync() {
		StartCoroutine("checkToStartSync");
	}
	
	/// <summary>
	/// Waits until the API answers a plain GET before starting the per-file comparison, retrying
	/// once a second. The loop ends only when the status leaves NotStarted, normally because
	/// CompareVersionWithServer set it to InProgress.
	/// </summary>
	IEnumerator checkToStartSync() {
		
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			yield break;
		}
		
		// A pass already running is left alone. A Completed pass is reset so that it can run
		// again.
		if (_InitialSaveCheckStatus == ServerCheckStatus.InProgress) {
			Debug.Log("Cannot check online saves, as it is already in progerss");
			yield break;
		}
		
		_InitialSaveCheckStatus = ServerCheckStatus.NotStarted;
		while (_InitialSaveCheckStatus == ServerCheckStatus.NotStarted) {
			WWW www = new WWW(serverAPI);
			yield return www;
			if (www.error == null) {
				// This sets the status to InProgress, which ends the while loop after the
				// completion event fires.
				CompareVersionWithServer();
				if (OnCheckToStartSyncCompleted != null)
					OnCheckToStartSyncCompleted();
			} else {
				Debug.Log("Cannot access online saving API, do not start online sync");
				yield return new WaitForSeconds(1f);
			}
		}
	}
	
	/// <summary>
	/// Resets the counter and starts one comparison coroutine per file, each with a fresh retry
	/// count. Calling it again while a pass is in progress does nothing, so files are never counted
	/// twice within one pass.
	/// </summary>
	public static void CompareVersionWithServer() {
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return;
		}
		
		if (_InitialSaveCheckStatus != ServerCheckStatus.InProgress) {
			_NumInitialSaveChecksDone = 0;
			_InitialSaveCheckStatus = ServerCheckStatus.InProgress;
			for (int i = 0; i < _Instance.syncDatas.Length; i++) {
				_SaveFileFetchRetries[_Instance.syncDatas[i]] = 0;
				_Instance.compareVersion(_Instance.syncDatas[i]);
			}
		}
	}
	
	void compareVersion(string saveFileName) {
		StartCoroutine("compareVersionWithServer", saveFileName);
	}
	
	/// <summary>
	/// Decides whether a file that could not be fetched may be counted as done instead of retried.
	/// Once a returning player has made three or more attempts on a file, it is never skippable, so
	/// the caller keeps retrying every second. Otherwise it is skippable when critical data is not
	/// flagged as corrupted, when there is no local copy, or when the local version is above zero.
	/// For example, a first-time player with corrupted data and a local version of 0 keeps
	/// retrying.
	/// </summary>
	bool isUnfetchedFileSkippable(string saveFileName) {
		if (!Initialization.IsFirstTimePlayer && _SaveFileFetchRetries[saveFileName] >= 3)
			return false;
		
		return !GameData.IsCriticalDataCorrupted 
				|| !LocalSaves.ContainsKey(saveFileName)
				|| LocalSaves[saveFileName].version > 0;
	}
	
	/// <summary>
	/// Fetches the online copy of one file and reconciles it with the local file. Every branch
	/// either counts the file as done through advanceNumInitialSavesChecked or schedules another
	/// attempt one second later, so the pass cannot finish while a file is still retrying.
	/// </summary>
	IEnumerator compareVersionWithServer(string saveFileName) {
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			yield break;
		}
		
		_SaveFileFetchRetries[saveFileName]++;
		
		string UDID = getUDID();
		string appID = CurrentPlatformSetting.bundleID;
		string ver = CurrentPlatformSetting.version;
		
		// Server keys are scoped by device id, app bundle id and version; the file name is the
		// key.
		string jsonText = "{\"udid\":\"" + UDID + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + saveFileName + "\"}";
		WWWForm form = new WWWForm();	
		form.AddField("method", "getvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		
		yield return www;
		
		// The pass may have been stopped, or completed elsewhere, while the request was pending.
		// The result is then dropped without touching any state.
		if (_InitialSaveCheckStatus == ServerCheckStatus.Completed) {
			yield break;
		}
		
		if (www.error != null) {
			Debug.Log("Error calling online save API - compareVersionWithServer - " + saveFileName + " - " + www.error);
			if (isUnfetchedFileSkippable(saveFileName))
				advanceNumInitialSavesChecked();
			else {
				yield return new WaitForSeconds(1f);
				StartCoroutine("compareVersionWithServer", saveFileName);
			}
		} else {
			Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
			if (jsonDict != null) {
				if (jsonDict["result"] == "failure") {
					Debug.Log("Online save failed to be loaded- " + saveFileName + " - " + jsonDict["reason"]);
					// A server-reported failure stores an empty online record and counts the file
					// as done, so later uploads see an OnlineSave entry to compare against.
					OnlineSaves[saveFileName] = new VersionedSave();
					advanceNumInitialSavesChecked();
				} else if (jsonDict["result"] == "success") {
					Debug.Log("Online save successfully loaded: " + saveFileName);
					string localFilePath = CrossPlatformManager.DocumentRoot() + saveFileName;
					
					string onlineSaveText;
					if (jsonDict.ContainsKey("data")) {
						onlineSaveText = jsonDict["data"];
						VersionedSave onlineSave = GameSerializer.DeserializeObject2<VersionedSave>(onlineSaveText);
						if (onlineSave != null) {
							OnlineSaves[saveFileName] = onlineSave;
							// Recording the file as online may trigger neighbour-slot
							// registration.
							registerSavedOnlineFile(saveFileName);
						} else {
							Debug.Log("ONLINE SAVE IS IN WRONG FORMAT: " + saveFileName);
							FlurryController.LogEvent("Sync: Online save is in wrong format", "details", saveFileName + " : " + onlineSaveText);
							OnlineSaves[saveFileName] = new VersionedSave();
							advanceNumInitialSavesChecked();
							yield break;
						}
					} else {
						Debug.LogWarning("=SERVER RESPOSNE IS IN WRONG FORMAT: " + saveFileName + "=");
						FlurryController.LogEvent("Sync: Server response is in wrong format", "details", saveFileName);
						if (isUnfetchedFileSkippable(saveFileName)) {
							advanceNumInitialSavesChecked();
						} else {
							yield return new WaitForSeconds(1f);
							StartCoroutine("compareVersionWithServer", saveFileName);
						}
						yield break;
					}
					
					// From here on the online save has parsed, and its version decides the
					// direction of sync. For example, local version 7 against online 5 uploads, 5
					// against 5 does nothing, and 3 against 5 overwrites the local file.
					if (File.Exists(localFilePath)) {
						VersionedSave save_versioned = GameSerializer.DeserializeObject<VersionedSave>(localFilePath);
						
						if (save_versioned != null) {
							LocalSaves[saveFileName] = save_versioned;
							
							if (save_versioned.version > OnlineSaves[saveFileName].version) {
								Debug.Log("Local save version (" + save_versioned.version + ") > Online save version (" 
									+ OnlineSaves[saveFileName].version + ") - " + saveFileName + "......Sync TO server now");
								FlurryController.LogEvent("Sync: Local save version > Online save version", "Decryption Status", "Success");
								// The local copy is uploaded only if its data decrypts to
								// non-empty text. Either way the file counts as done.
								if (SecurityUtils.Decrypt(save_versioned.data) != string.Empty) {
									// forceSend is used because the pass has not completed yet,
									// and a normal upload would be refused by that guard.
									UploadSaveData(saveFileName, true);
									advanceNumInitialSavesChecked();
								} else {
									Debug.Log("Local save: " + saveFileName + " 's data cannot be decrypted. Abandon upload.");
									FlurryController.LogEvent("Sync: Local save version > Online save version", "Decryption Status", "Failure");
									advanceNumInitialSavesChecked();
								}
							} else if (save_versioned.version == OnlineSaves[saveFileName].version) {
								Debug.Log("Local save version (" + save_versioned.version + ") = Online save version (" 
									+ OnlineSaves[saveFileName].version + ") - " + saveFileName);
								FlurryController.LogEvent("Sync: Local save version = Online save version");
								advanceNumInitialSavesChecked();
							} else {
								Debug.Log("Local save version (" + save_versioned.version + ") < Online save version (" 
									+ OnlineSaves[saveFileName].version + ") - " + saveFileName + ".....Sync FROM server now");
								FlurryController.LogEvent("Sync: Local save version < Online save version", "file", saveFileName);
								// The raw online text is written over the local file. LocalSaves
								// keeps the older local record until the file is read again.
								syncOnlineDataToLocalSave(localFilePath, onlineSaveText);
								advanceNumInitialSavesChecked();
							}
						} else {
							Debug.Log("Local save file (new format) cannot be deserialized: " + saveFileName);
							FlurryController.LogEvent("Sync: Can't deserialize local save at syncing state", "file", saveFileName);
							// An unreadable local file is replaced by the online copy without any
							// version check.
							syncOnlineDataToLocalSave(localFilePath, onlineSaveText);
							advanceNumInitialSavesChecked();
						}
					} else {
						Debug.Log("Do not have save file in new format: " + saveFileName + ".....Sync FROM server now");
						FlurryController.LogEvent("Sync: Do not have local save file in versioned format", "file", saveFileName);
						syncOnlineDataToLocalSave(localFilePath, onlineSaveText);
						advanceNumInitialSavesChecked();
					}
				} else {
					Debug.Log("Should not be happening");
					FlurryController.LogEvent("Sync: Online saving response:'result' cannot be interpreted");
					advanceNumInitialSavesChecked();
				}
			} else {
				Debug.Log("WWW returns wrong format data: " + www.text + " - " + saveFileName);
				FlurryController.LogEvent("Sync: WWW returns wrong format data", "file", saveFileName);
				if (isUnfetchedFileSkippable(saveFileName)) {
					advanceNumInitialSavesChecked();
				} else {
					yield return new WaitForSeconds(1f);
					StartCoroutine("compareVersionWithServer", saveFileName);
				}
			}
		}
	}
	
	/// <summary>
	/// Counts a finished file and, when the count reaches syncDatas.Length, marks the pass
	/// Completed and raises OnOnlineSavesCheckCompleted. After completion, further calls do
	/// nothing, so late or duplicate reports cannot raise the event again.
	/// </summary>
	void advanceNumInitialSavesChecked() {
		if (_InitialSaveCheckStatus != ServerCheckStatus.Completed) {
			_NumInitialSaveChecksDone++;
			if (_NumInitialSaveChecksDone == syncDatas.Length) {
				Debug.Log("**** Online Saves Checking Completed ****");
				_InitialSaveCheckStatus = ServerCheckStatus.Completed;
				if (OnOnlineSavesCheckCompleted != null)
					OnOnlineSavesCheckCompleted();
			}
		}
	}
	
	/// <summary>
	/// Overwrites the local file with the given text as UTF-8. A write error is logged but not
	/// rethrown, and the caller still counts the file as done.
	/// </summary>
	void syncOnlineDataToLocalSave(string localFilePath, string onlineSaveText) {
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return;
		}
		
		try {
			using (StreamWriter sr = new StreamWriter(localFilePath, false, System.Text.Encoding.UTF8)) {
				sr.WriteLine(onlineSaveText);
			}
		} catch (System.Exception error) {
			Debug.Log("Error syncing online save to local save: " + error);
			FlurryController.LogEvent("Sync: Error syncing online save to local save", "file", localFilePath);
		}
	}
	
	public static void UploadSaveData(string saveFileName) {
		UploadSaveData(saveFileName, false);
	}
	
	public static void UploadSaveData(string saveFileName, bool forceSend) {
		_Instance.StartCoroutine(_Instance.uploadSaveData(saveFileName, forceSend));
	}
	
	/// <summary>
	/// Sends the local file's raw contents to the server. Without forceSend, the upload is skipped
	/// unless data is not corrupted, the start-up pass is complete, both local and online records
	/// exist, and the local version is not lower than the online one. An equal version is still
	/// uploaded.
	/// </summary>
	IEnumerator uploadSaveData(string saveFileName, bool forceSend) {
		
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			yield break;
		}
		
		if (!forceSend) {
			if (GameData.IsCriticalDataCorrupted) {
				Debug.Log("Critical data corrupted, stop uploading: " + saveFileName);
				yield break;
			}
			
			if (_InitialSaveCheckStatus != ServerCheckStatus.Completed) {
				Debug.Log("Initial online save checking is not done. Ignore uploadSaveData request: " + saveFileName);
				yield break;
			}
			
			if (!LocalSaves.ContainsKey(saveFileName)) {
				Debug.Log("LocalSave not present, do NOT upload: " + saveFileName);
				yield break;
			}
			
			if (!OnlineSaves.ContainsKey(saveFileName)) {
				Debug.Log("OnlineSave not present, do NOT upload: " + saveFileName);
				yield break;
			}
			
			if (LocalSaves[saveFileName].version < OnlineSaves[saveFileName].version) {
				Debug.Log("Ignore uploadSaveData: Local save version (" + LocalSaves[saveFileName].version + ") <= Online save version (" 
					+ OnlineSaves[saveFileName].version + ") - " + saveFileName);
				yield break;
			}
		}
		
		string UDID = getUDID();
		string appID = CurrentPlatformSetting.bundleID;
		string ver = CurrentPlatformSetting.version;
		string fileContent = string.Empty;
		
		try {
			using (StreamReader rdr = File.OpenText(CrossPlatformManager.DocumentRoot() + saveFileName)) {   
				fileContent = rdr.ReadToEnd();
				// An empty file is not uploaded.
				if (fileContent == string.Empty) {
					Debug.Log("Null text from reading versioned save file");
					FlurryController.LogEvent("Sync: Null text read from versioned save file", "file", CrossPlatformManager.DocumentRoot() + saveFileName);
					yield break;
				}
			}
		} catch (System.Exception e) {
			Debug.Log("Error at Uploading versioned Save: " + e.Message);
			FlurryController.LogEvent("Sync: Error at uploading versioned save", "message", e.Message);
			yield break;
		}
		
		// The file text is embedded directly as the JSON value, and line feeds are stripped from
		// the whole payload before sending.
		string jsonText = "{\"udid\":\"" + UDID + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + saveFileName + "\",\"value\":\"" + fileContent + "\"}";
		jsonText = jsonText.Replace('\n'.ToString(), string.Empty);
		WWWForm form = new WWWForm();	
		form.AddField("method", "setvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		
		yield return www;
		
		if (www.error != null) {
			Debug.Log("Error calling online save API - uploadSaveData - " + saveFileName + " - " + www.error);
		} else {
			Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
			if (jsonDict != null) {
				if (jsonDict["result"] == "failure") {
					Debug.Log("Upload save failed- " + saveFileName + " - " + jsonDict["reason"]);
					FlurryController.LogEvent("Sync: Upload save failed", "details", saveFileName + " : " + jsonDict["reason"]);
				}
				
				// On success the online record is updated to mirror the local version and data, so
				// the next non-forced upload compares against what the server now holds.
				if (jsonDict["result"] == "success") {
					Debug.Log("Save Uploaded: " + saveFileName + " (" + LocalSaves[saveFileName].version + ")");
					OnlineSaves[saveFileName].version = LocalSaves[saveFileName].version;
					OnlineSaves[saveFileName].data = LocalSaves[saveFileName].data;
					registerSavedOnlineFile(saveFileName);
				} else Debug.Log("'result' from server unintrepretable");
			} else {
				Debug.Log("Invalid server response at save upload: " + saveFileName + " - " + www.text);
				FlurryController.LogEvent("Sync: Invalid server response at save upload", "file", saveFileName);
			}
		}
	}
	
	/// <summary>
	/// Records new encrypted data for a file and bumps its version. A file with no entry starts at
	/// -1, so its first update yields version 0; an existing version 4 becomes 5. While critical
	/// data is flagged as corrupted, the data is still replaced but the version is left unchanged,
	/// so the change does not outrank the online copy. Returns the updated record, or null for a
	/// non-host player.
	/// </summary>
	public static VersionedSave UpdateVersionedSaveWithNewData(string fileName, string encryptedSerializedObject) {
		
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return null;
		}
		
		if (!LocalSaves.ContainsKey(fileName)) {
			LocalSaves[fileName] = new VersionedSave();
			LocalSaves[fileName].version = -1;
		}
		LocalSaves[fileName].data = encryptedSerializedObject;
		
		if (GameData.IsCriticalDataCorrupted) {
			Debug.Log("Critical data corrupted, stop updating version: " + fileName);
		} else {
			LocalSaves[fileName].version++;
		}
		return LocalSaves[fileName];
	}
	
	/// <summary>
	/// Reads a versioned save file, decrypts its data and deserializes it into T. Only a successful
	/// result is cached in LocalSaves. A missing file, a null result or any exception gives
	/// default(T).
	/// </summary>
	public static T GetInstanceFromVersionedSave<T>(string fileName) {
		VersionedSave save = GameSerializer.DeserializeObject<VersionedSave>(CrossPlatformManager.DocumentRoot() + fileName, false, true);
		if (save != null) {
			try {
				T saveInstance = GameSerializer.DeserializeObject2<T>(SecurityUtils.Decrypt(save.data));
				if (saveInstance == null) {
					Debug.Log("Error getting instance from versioned save: " + fileName);
					FlurryController.LogEvent("Sync: Null instance deserialized from versioned save", "file", fileName);
					return default(T);
				}
				LocalSaves[fileName] = save;
				return saveInstance;
			} catch (System.Exception error) {
				Debug.Log("Error getting instance from versioned save: " + error);
				FlurryController.LogEvent("Sync: Error getting instance from versioned save", "details", fileName + " : " + error);
				return default(T);
			}
		} else {
			return default(T);
		}
	}
	
	/// <summary>
	/// Sets both the in-memory and the on-disk version to -100, so that any online copy with a
	/// higher version wins the next comparison. Non-forced uploads and the skippable check also
	/// treat the file as stale. The in-memory entry is changed even when the file cannot be read,
	/// in which case the disk is left as is.
	/// </summary>
	public static void MarkVersionedSaveAsDirty(string fileName) {
		if (!GameData.IsCurrentPlayerShop()) {
			Debug.LogWarning("Not the hosting player. Ignore online-saving mechanism.");
			return;
		}
		
		if (!LocalSaves.ContainsKey(fileName))
			LocalSaves[fileName] = new VersionedSave();
		LocalSaves[fileName].version = -100;
		
		string actualFilePath = CrossPlatformManager.DocumentRoot() + fileName;
		VersionedSave save = GameSerializer.DeserializeObject<VersionedSave>(actualFilePath);
		if (save == null) {
			Debug.Log("Cannot mark versioned save file as empty, as it doesn't exist: " + fileName);
			return;
		}
		
		save.version = -100;
		
		try {
			// The save is rewritten without an XML declaration or namespace attributes.
			System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
			namespaces.Add(string.Empty, string.Empty);
			System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(VersionedSave));
			
			System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings();
			xmlWriterSettings.OmitXmlDeclaration = true;
			
			using (StreamWriter streamWriter = new StreamWriter(actualFilePath)) {
				using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(streamWriter, xmlWriterSettings)) {
					xmlSerializer.Serialize(xmlWriter, save, namespaces);
				}
			}
		} catch (System.Exception error) {
			Debug.Log("Error at serializing versioned save: " + error.Message);
			FlurryController.LogEvent("Error at marking versioned save dirty", "message", error.Message);
		}
	}
	
	public static void UploadNeighbourLike(string neighbourUDID, int numLikes) {
		_Instance.StartCoroutine(_Instance.uploadNeighbourLike(neighbourUDID, numLikes));
	}
	
	/// <summary>
	/// Stores a like count under the neighbour's own device id, using the neighbour app id rather
	/// than this app's bundle id.
	/// </summary>
	IEnumerator uploadNeighbourLike(string neighbourUDID, int numLikes) {
		string UDID = neighbourUDID;
		string appID = SyncWithServerAndLoadStore.NeighbourAPPID;
		string ver = CurrentPlatformSetting.version;
		
		string jsonText = "{\"udid\":\"" + UDID + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"NumLikes\",\"value\":\"" + numLikes + "\"}";
		jsonText = jsonText.Replace('\n'.ToString(), string.Empty);
		Debug.Log(jsonText);
		WWWForm form = new WWWForm();	
		form.AddField("method", "setvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		
		yield return www;
		
		if (www.error != null) {
			Debug.Log("Error calling online save API - uploadNeighbourLike");
		} else {
			Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
			if (jsonDict != null) {
				if (jsonDict["result"] == "failure") {
					Debug.Log("Register neighbour ID failed: " + jsonDict["reason"]);
					FlurryController.LogEvent("Sync: Upload NeighbourLike failed", "msg", jsonDict["reason"]);
				}
				
				if (jsonDict["result"] == "success") {
					Debug.Log("Register neighbour ID succeeded");
				} else Debug.Log("'result' from server unintrepretable");
			} else {
				Debug.Log("Invalid server response at uploadNeighbourLike: " + www.text);
				FlurryController.LogEvent("Sync: Invalid server response at neighbour UDID registration");
			}
		}
	}
	
	/// <summary>
	/// Adds a file to FilesSavedOnline once, and on each first addition tries to register this
	/// device as a neighbour.
	/// </summary>
	void registerSavedOnlineFile(string saveFileName) {
		if (!FilesSavedOnline.Contains(saveFileName)) {
			FilesSavedOnline.Add(saveFileName);
			StartCoroutine(checkAndRegisterUDIDToServer());
		}
	}
	
	/// <summary>
	/// Publishes this device's id in a random neighbour slot. This happens only for the host
	/// player, once the player, staff and store saves are online, when not already registered or
	/// registering, and when critical data is not corrupted. Slots are stored under the shared id
	/// "NeighbourShop" with the key "NeighbourShop" plus the index. A success sets
	/// IsUDIDRegistratedToServer so this runs once; a failure clears the in-progress flag so a
	/// later file can retry.
	/// </summary>
	IEnumerator checkAndRegisterUDIDToServer() {
		
		if (GameData.IsCurrentPlayerShop() 
			&& !IsUDIDRegistratedToServer && !_IsRegisteringUDID 
			&& FilesSavedOnline.Contains("playerData_versioned.xml")
			&& FilesSavedOnline.Contains("StaffSaveDatas_versioned.xml")
			&& FilesSavedOnline.Contains("storeData_versioned.xml")) {
			
			if (GameData.IsCriticalDataCorrupted) {
				Debug.Log("Critical data corrupted, stop registering UDID");
				yield break;
			}
			
			Debug.Log("Start registering neighbour UDID to server");
			_IsRegisteringUDID = true;
			
			string UDID = getUDID();
			string appID = CurrentPlatformSetting.bundleID;
			string ver = CurrentPlatformSetting.version;
			AssignedNeighbourIndex = Random.Range(0, _NumNeighbourSlots+1);
			
			string jsonText = "{\"udid\":\"" + "NeighbourShop" + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + "NeighbourShop"+AssignedNeighbourIndex + "\",\"value\":\"" + UDID + "\"}";
			jsonText = jsonText.Replace('\n'.ToString(), string.Empty);
			WWWForm form = new WWWForm();	
			form.AddField("method", "setvalue");
			form.AddField("data", jsonText);
			WWW www = new WWW(serverAPI, form);
			
			yield return www;
			
			_IsRegisteringUDID = false;
			
			if (www.error != null) {
				Debug.Log("Error calling online save API - checkAndRegisterUDIDToServer");
			} else {
				Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
				if (jsonDict != null) {
					if (jsonDict["result"] == "failure") {
						Debug.Log("Register neighbour ID failed: " + jsonDict["reason"]);
						FlurryController.LogEvent("Sync: Register neighbour UDID failed", "msg", jsonDict["reason"]);
					}
					
					if (jsonDict["result"] == "success") {
						Debug.Log("Register neighbour ID succeeded");
						IsUDIDRegistratedToServer = true;
					} else Debug.Log("'result' from server unintrepretable");
				} else {
					Debug.Log("Invalid server response at ID registration: " + www.text);
					FlurryController.LogEvent("Sync: Invalid server response at neighbour UDID registration");
				}
			}
		}
	}
	
	/// <summary>
	/// Picks a random slot other than this device's own and starts fetching the id stored there. If
	/// the start-up pass is not complete, it reports failure through OnNeighbourUDIDFetchCompleted
	/// at once.
	/// </summary>
	public static void LoadRandomNeighbour() {
		
		
		if (_InitialSaveCheckStatus != ServerCheckStatus.Completed) {
			Debug.Log("Initial online save checking is not done. Ignore load neighbour request");
			if (OnNeighbourUDIDFetchCompleted != null)
				OnNeighbourUDIDFetchCompleted(false);
			return;
		}
		
		int neighbourIndex = Random.Range(0, _NumNeighbourSlots+1);
		// Avoids this device's own slot. If both are 5, slot 4 is used; if both are 0, a new draw
		// from 1 to 70 is made.
		if (neighbourIndex == AssignedNeighbourIndex) {
			if (neighbourIndex == 0)
				neighbourIndex = Random.Range(1, _NumNeighbourSlots+1);
			else neighbourIndex--;
		}
		
		_Instance.StartCoroutine(_Instance.loadRandomNeighbour(neighbourIndex.ToString()));
	}
	
	/// <summary>
	/// Reads the device id stored in one neighbour slot and, on success, raises the event with true
	/// and then opens that store. Only one lookup runs at a time, and a second call reports false
	/// immediately.
	/// </summary>
	IEnumerator loadRandomNeighbour(string neighbourIndex) {		
		if (_GetNeighbourUDIDStatus == ServerCheckStatus.InProgress) {
			Debug.Log("Cannot load neighbour UDID, it is already in progress");
			if (OnNeighbourUDIDFetchCompleted != null)
				OnNeighbourUDIDFetchCompleted(false);
			yield break;
		}
		
		_GetNeighbourUDIDStatus = ServerCheckStatus.InProgress;
		
		string appID = CurrentPlatformSetting.bundleID;
		string ver = CurrentPlatformSetting.version;
		
		// Half of the time, when another app id is configured, the slot is read from that app's
		// slots, and the store is then visited with that app id.
		if (additionalNeighbourAPPID != string.Empty && Random.value < 0.5f)
			appID = additionalNeighbourAPPID;
		
		string jsonText = "{\"udid\":\"" + "NeighbourShop" + "\",\"appid\":\"" + appID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + "NeighbourShop"+neighbourIndex + "\"}";
		
		WWWForm form = new WWWForm();	
		form.AddField("method", "getvalue");
		form.AddField("data", jsonText);
		WWW www = new WWW(serverAPI, form);
		
		yield return www;
		
		// The status is set to Completed right after the response, before the result is checked,
		// so a failed lookup still allows the next one.
		_GetNeighbourUDIDStatus = ServerCheckStatus.Completed;
		
		if (www.error != null) {
			Debug.Log("Error calling online save API - loadRandomNeighbour - " + www.error);
			if (OnNeighbourUDIDFetchCompleted != null)
				OnNeighbourUDIDFetchCompleted(false);
			yield break;
		} 
		
		Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
		if (jsonDict != null) {
			if (jsonDict["result"] == "failure") {
				Debug.Log("Neighbour UDID failed to be loaded- " + jsonDict["reason"]);
				if (OnNeighbourUDIDFetchCompleted != null)
					OnNeighbourUDIDFetchCompleted(false);
			} else if (jsonDict["result"] == "success") {
				string neighbourUDID = jsonDict["data"];
				if (OnNeighbourUDIDFetchCompleted != null)
					OnNeighbourUDIDFetchCompleted(true);
				GameController.VisitNeighbourStore(appID, neighbourUDID);
			} else {
				Debug.Log("Neighbour UDID format error");
				if (OnNeighbourUDIDFetchCompleted != null)
					OnNeighbourUDIDFetchCompleted(false);
			}
		} else {
			Debug.Log("WWW returns wrong format data at fetching neighbour UDID: " + www.text);
			FlurryController.LogEvent("Sync: Neighbour UDID: WWW returns wrong format data");
			if (OnNeighbourUDIDFetchCompleted != null)
				OnNeighbourUDIDFetchCompleted(false);
		}
	}
	
	public static void StopNeighbourSavesFetching() {
		Debug.Log("- Stop loading neighbour -");
		_Instance.stopNeighbourSavesFetching();
	}
	
	/// <summary>
	/// Stops the progress coroutine and marks the neighbour load Completed. Fetches still in flight
	/// then exit without storing or counting anything.
	/// </summary>
	void stopNeighbourSavesFetching() {
		StopCoroutine("updateTotalNeighbourProgress");
		_NeighbourLoadSaveStatus = ServerCheckStatus.Completed;
	}
	
	public static void CheckToLoadNeighbour(string neighbourAppID, string udid) {
		
		if (_InitialSaveCheckStatus != ServerCheckStatus.Completed) {
			Debug.Log("Initial online save checking is not done. Ignore load neighbour request");
			return;
		}
		
		_Instance.StartCoroutine(_Instance.checkToLoadNeighbour(neighbourAppID, udid));
	}
	
	/// <summary>
	/// Waits for the API to answer a plain GET, retrying once a second, then starts the neighbour
	/// file fetches. The loop ends when GetNeighbourSavesFromServer sets InProgress, or when a stop
	/// sets Completed.
	/// </summary>
	IEnumerator checkToLoadNeighbour(string neighbourAppID, string udid) {
		
		if (_NeighbourLoadSaveStatus == ServerCheckStatus.InProgress) {
			Debug.Log("Cannot load neighbour saves, it is already in progress");
			yield break;
		}
		
		_NeighbourLoadSaveStatus = ServerCheckStatus.NotStarted;
		TotalNeighbourProgress = 0f;
		while (_NeighbourLoadSaveStatus == ServerCheckStatus.NotStarted) {
			WWW www = new WWW(serverAPI);
			yield return www;
			if (www.error == null) {
				if (_NeighbourLoadSaveStatus != ServerCheckStatus.Completed)
					GetNeighbourSavesFromServer(neighbourAppID, udid);
			} else {
				Debug.Log("Cannot access online saving API, do not start online sync");
				yield return new WaitForSeconds(1f);
			}
		}
	}
	
	/// <summary>
	/// Resets the counter and starts one fetch per entry in neighbourDatas, then restarts progress
	/// tracking. Calls made while a load is in progress are ignored.
	/// </summary>
	static void GetNeighbourSavesFromServer(string neighbourAppID, string udid) {
		if (_NeighbourLoadSaveStatus != ServerCheckStatus.InProgress) {
			_NumNeighbourSaveChecksDone = 0;
			
			_NeighbourLoadSaveStatus = ServerCheckStatus.InProgress;
			
			for (int i = 0; i < _Instance.neighbourDatas.Length; i++)
				_Instance.StartCoroutine(_Instance.getNeighbourSaveFromServer(neighbourAppID, udid, _Instance.neighbourDatas[i]));
			
			_Instance.StopCoroutine("updateTotalNeighbourProgress");
			_Instance.StartCoroutine("updateTotalNeighbourProgress");
		}
	}
	
	/// <summary>
	/// Averages download progress over the tracked requests and repeats every frame until the
	/// average reaches 1. For example, progress values of 1, 1, 0.5 and 0.5 give 3 / 4 = 0.75.
	/// </summary>
	IEnumerator updateTotalNeighbourProgress() {
		while (TotalNeighbourProgress < 1f) {
			TotalNeighbourProgress = 0f;
			foreach (KeyValuePair<string, WWW> kvp in _wwws)
				TotalNeighbourProgress += kvp.Value.progress;
			TotalNeighbourProgress /= neighbourDatas.Length;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Fetches one file of another player's shop using their id and app id. Every outcome stores
	/// either the parsed save or null, and counts the file, so the load always completes once each
	/// file has answered.
	/// </summary>
	IEnumerator getNeighbourSaveFromServer(string neighbourAppID, string udid, string saveFileName) {
		
		string UDID = udid;
		string ver = CurrentPlatformSetting.version;
		string jsonText = "{\"udid\":\"" + UDID + "\",\"appid\":\"" + neighbourAppID + "\",\"ver\":\"" + ver + "\",\"key\":\"" + saveFileName + "\"}";
		
		WWWForm form = new WWWForm();	
		form.AddField("method", "getvalue");
		form.AddField("data", jsonText);
		// The request replaces any earlier entry for this file, so progress only reflects the
		// current load.
		_wwws[saveFileName] = new WWW(serverAPI, form);
		
		WWW www = _wwws[saveFileName];
		
		if (www.progress != 0)
			Debug.LogWarning("Previous www section doesn't finish yet");
		
		yield return www;
		
		// The load was stopped while waiting, so the response is dropped.
		if (_NeighbourLoadSaveStatus == ServerCheckStatus.Completed) {
			yield break;
		}
		
		if (www.error != null) {
			Debug.Log("Error calling online save API - getNeighbourSaveFromServer -" + udid + " - " + saveFileName + " - " + www.error);
			NeighbourSaves[saveFileName] = null;
			advanceNumNeighbourSavesChecked();
			yield break;
		} else {
			Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
			if (jsonDict != null) {
				if (jsonDict["result"] == "failure") {
					Debug.Log("Neighbour save failed to be loaded- " + saveFileName + " - " + jsonDict["reason"]);
					NeighbourSaves[saveFileName] = null;
					advanceNumNeighbourSavesChecked();
					yield break;
				}
				else if (jsonDict["result"] == "success") {
					Debug.Log("Neighbour save successfully loaded: " + saveFileName);
					
					if (jsonDict.ContainsKey("data")) {
						string onlineSaveText = jsonDict["data"];
						VersionedSave onlineSave = GameSerializer.DeserializeObject2<VersionedSave>(onlineSaveText);
						if (onlineSave != null) {
							NeighbourSaves[saveFileName] = onlineSave;
							advanceNumNeighbourSavesChecked();
						} else {
							Debug.Log("NEIGHBOUR SAVE IS IN WRONG FORMAT: " + saveFileName);
							FlurryController.LogEvent("Sync: Neighbour: Online save is in wrong format", "details", udid + saveFileName + " : " + saveFileName + " : " + onlineSaveText);
							NeighbourSaves[saveFileName] = null;
							advanceNumNeighbourSavesChecked();
							yield break;
						}
					} else {
						Debug.LogWarning("=Neighbour: Server response is in wrong format=");
						FlurryController.LogEvent("Sync: Neighbour: Server response is in wrong format", "details", udid + " : " + saveFileName);
						NeighbourSaves[saveFileName] = null;
						advanceNumNeighbourSavesChecked();
						yield break;
					}
				} else {
					NeighbourSaves[saveFileName] = null;
					advanceNumNeighbourSavesChecked();
				}
			} else {
				Debug.Log("WWW returns wrong format data at neighbour save loading: " + www.text);
				FlurryController.LogEvent("Sync: Neighbour: WWW returns wrong format data", "details", udid + " : " + saveFileName);
				NeighbourSaves[saveFileName] = null;
				advanceNumNeighbourSavesChecked();
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Counts a finished neighbour file. When all of neighbourDatas have reported, it marks the
	/// load Completed and raises OnNeigbourSavesFetchCompleted with true only if every entry is
	/// non-null. The indexer is safe here because each fetch path stores an entry before calling
	/// this.
	/// </summary>
	void advanceNumNeighbourSavesChecked() {
		if (_NeighbourLoadSaveStatus != ServerCheckStatus.Completed) {
			_NumNeighbourSaveChecksDone++;
			if (_NumNeighbourSaveChecksDone == neighbourDatas.Length) {
				Debug.Log("**** Neighbour Saves Fetched ****");
				_NeighbourLoadSaveStatus = ServerCheckStatus.Completed;
				if (OnNeigbourSavesFetchCompleted != null) {
					foreach (string saveFileName in neighbourDatas)
						if (NeighbourSaves[saveFileName] == null) {
							OnNeigbourSavesFetchCompleted(false);
							return;
						}
					OnNeigbourSavesFetchCompleted(true);
				}
			}
		}
	}
	
	public static ServerCheckStatus GetNeighbourLoadSaveStatus() {
		return _NeighbourLoadSaveStatus;
	}
	
	public static ServerCheckStatus GetNeighbourUDIDStatus() {
		return _GetNeighbourUDIDStatus;
	}
	
	/// <summary>
	/// Every request that sends this device's id goes through here, so setting testingUDID
	/// redirects all of them to that id and logs a warning on each call.
	/// </summary>
	string getUDID() {
		string UDID = CrossPlatformManager.GetUDID();
		if (testingUDID != string.Empty) {
			UDID = testingUDID;
			Debug.LogWarning("!!~~~~~~~~~~~~~~~~~~~~~ Testing UDID is used ~~~~~~~~~~~~~~~~~~~~!!");
		}
		return UDID;
	}
}
