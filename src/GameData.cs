/*
 * Loads and holds the game's static tables and per-device saves in static fields, filled by one
 * call to Init and read from anywhere afterwards. Read-only tables come from Resources XML assets
 * and are indexed into dictionaries. Each save in the document root is read through
 * ServerSyncController when its versioned file exists; otherwise a starting value is written
 * first. If the read yields null, the save is marked dirty, rebuilt from a default and, for some
 * files, written again with a recovery event logged. The Save methods write each field back to its
 * versioned file and the Get methods look up the indexed tables, so Init must run before either.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// A singleton controller which contains all game data and can be accessed from anywhere and anytime
/// </summary>
public class GameData
{
    /// <summary>
    /// Set true only as the last step of Init; an exception anywhere earlier in Init leaves it
    /// unchanged.
    /// </summary>
    public static bool IsInited = false;

    ///Below are datas read from XML file only once, and the XML file cannot be updated when game is playing
    public static List<ItemGenericData> ItemGenericDatas;
    /// <summary>
    /// Keyed by level. Init adds only levels not yet present and never clears the dictionary, so
    /// the first entry for a level wins and entries stay across a second Init.
    /// </summary>
    public static Dictionary<int, LevelExpRequest> LevelExpRequestDatas = new Dictionary<int, LevelExpRequest>();
    public static List<CategoryData> CategoryDatas;
    /// <summary>
    /// Keyed by productName and filled like LevelExpRequestDatas: the first entry for a name wins
    /// and nothing is cleared between Init calls.
    /// </summary>
    public static Dictionary<String, PriceData> PriceDatas = new Dictionary<string, PriceData>();
    public static List<TutorData> TutorDatas = new List<TutorData>();

    /// <summary>
    /// Keyed by the id from GetFullItemID, for example category "3" and item "53_0" give "3_53_0";
    /// recreated on every Init.
    /// </summary>
    public static Dictionary<String, ItemGenericData> ItemGenericDataIDMaps;
    /// <summary>
    /// Keyed by categoryIndex and recreated on every Init; a repeated index is logged and the later
    /// entry dropped.
    /// </summary>
    public static Dictionary<String, CategoryData> CategoryDataMaps;
    /// End of Below
    
    /// <summary>
    /// Below are datas read from XML file and the data in the file can be updated when game is playing
    /// </summary>
    public static List<TutorSaveData> TutorFinishedDatas = new List<TutorSaveData>();
    public static InteractiveEventSaveData InteractiveEventNextActiveData;
    public static GameStatistics GameStatisticsDatas;
    public static List<TimedReward> TimedRewardDatas = new List<TimedReward>();
    public static BackUpSpendMoney BackUpSpendMoneyDatas;
    public static PickableData PickableDatas;
    public static ChallengeNewsRewardData ChallengeNewsRewardDatas;
    /// End of Below
    	
    ///Below are datas read from XML file and need write back, each data should be read only once.
    public static PlayerData CurrentPlayerData;
    public static OptionsData OptionsDatas;
    			
    /// <summary>
    /// Reset at the start of Init and set true only when player data, game statistics or challenge
    /// news reward data had to be rebuilt because the versioned read returned null.
    /// </summary>
    public static bool IsCriticalDataCorrupted = false;
    /// <summary>
    /// Set true by InitPlayerData when a neighbour's player data is absent or fails to deserialize;
    /// Init does not reset it.
    /// </summary>
    public static bool IsCriticalNeighbourDataCorrupted = false;
    /// <summary>
    /// Decides which branch InitPlayerData takes and whether Init changes quality settings; Player
    /// until Init assigns it.
    /// </summary>
    public static ShopOwnerType StoreOwnerType = ShopOwnerType.Player;

    private static void InitHostOnlyData() 
    {
        // Runs for every owner type passed to Init; the marker file is written only for a
        // first-time player.
        if (Initialization.IsFirstTimePlayer) {
            RegisterAsOldPlayer();
        }
    }

    /// <summary>
    /// Initiates the specified ownerType. the default owner type is player
    /// the data will init according to the ownerType
    /// </summary>
    /// <param name="ownerType">The owner type.</param>
    public static void Init(ShopOwnerType ownerType)
    {
        // Must be assigned before InitPlayerData runs, because that method branches on it.
        StoreOwnerType = ownerType;
        // Cleared so the flag reports only what this run had to rebuild.
        IsCriticalDataCorrupted = false;
        InitHostOnlyData();
        
        //get itemgenericdata from ItemGenericData.xml
        ItemGenericDatas = GameSerializer.DeserializeObject2<List<ItemGenericData>>(((TextAsset)Resources.Load("XML/GenericItemData",typeof(TextAsset))).text);
        // A new dictionary rather than a cleared one, so lookups reflect only this load.
        ItemGenericDataIDMaps = new Dictionary<string, ItemGenericData>();        
        foreach (ItemGenericData itemGenericData in ItemGenericDatas) {
            string fullID = GetFullItemID(itemGenericData.categoryIndex, itemGenericData.itemIndex);
            // A repeated category and item pair is logged and skipped, so the first record in the
            // asset wins.
            if (ItemGenericDataIDMaps.ContainsKey(fullID)) {
                Debug.LogError("Same Key of Generic Item Data:  category index- " + itemGenericData.categoryIndex + " item index- " + itemGenericData.itemIndex);
                continue;
            }
            ItemGenericDataIDMaps[fullID] = itemGenericData;
        }
        //end
        
        
        ///get categorydata from CategoryData.xml
        CategoryDatas = GameSerializer.DeserializeObject2<List<CategoryData>>(((TextAsset)Resources.Load("XML/CategoryData",typeof(TextAsset))).text);
        CategoryDataMaps = new Dictionary<string, CategoryData>();
        foreach(CategoryData categoryData in CategoryDatas) {
            if (CategoryDataMaps.ContainsKey(categoryData.categoryIndex)) {
                Debug.LogError("Same Key of Category Data:  category index- " + categoryData.categoryIndex);
                continue;
            }
            CategoryDataMaps[categoryData.categoryIndex] = categoryData;
        }
        //end
        		
		//get playerdata from LastPlayerData.xml
        InitPlayerData();
        //end
        
        ///get levelup request from LevelUpRequest.xml
        TextAsset textAsset = (TextAsset)Resources.Load("XML/LevelUpRequest",typeof(TextAsset));
        // The asset is read as an array and copied into a list only to be iterated.
        List<LevelExpRequest> levelExpRequestList = new List<LevelExpRequest>(GameSerializer.DeserializeObject2<LevelExpRequest[]>(textAsset.text));

        for (int i = 0; i < levelExpRequestList.Count; i++)
        {
            // A repeated level is skipped without logging, unlike the duplicate checks above.
            if (!LevelExpRequestDatas.ContainsKey(levelExpRequestList[i].level))
            {
                LevelExpRequestDatas.Add(levelExpRequestList[i].level, levelExpRequestList[i]);
            }
        }
        //end

        //get interactiveEvent from InteractiveEvent.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "interactiveEvent_versioned.xml")) {
            // Each save follows the same sequence: read the existing versioned file, or else write
            // a starting value and read it back through ServerSyncController so both paths produce
            // the same kind of instance; then a null result is treated as corrupted and rebuilt.
            InteractiveEventNextActiveData = ServerSyncController.GetInstanceFromVersionedSave<InteractiveEventSaveData>("interactiveEvent_versioned.xml");
        }
        else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "interactiveEvent_versioned.xml")) {
            InteractiveEventNextActiveData = new InteractiveEventSaveData();
            // A new record takes the current time as its next event time.
            InteractiveEventNextActiveData.nextInteractiveEventDateTime = DateTime.Now;
            SaveInteractiveEventData();
            InteractiveEventNextActiveData = ServerSyncController.GetInstanceFromVersionedSave<InteractiveEventSaveData>("interactiveEvent_versioned.xml");
        }
        // Reached when the versioned read returns null, whether for an existing file or for the
        // one just written; the save is marked dirty and a fresh record is written over it.
        if (InteractiveEventNextActiveData == null) {
            ServerSyncController.MarkVersionedSaveAsDirty("interactiveEvent_versioned.xml");
            InteractiveEventNextActiveData = new InteractiveEventSaveData();
            InteractiveEventNextActiveData.nextInteractiveEventDateTime = DateTime.Now;
            SaveInteractiveEventData();
			
            FlurryController.LogEvent("Data Recovery", "Data Type", "Interactve Event Data");
            Debug.LogWarning("Data Recovery: Interactve Event Data");
        }

        ///get pricedata from PriceData.xml
        textAsset = (TextAsset)Resources.Load("XML/PriceData",typeof(TextAsset));
        List<PriceData> priceDataList = new List<PriceData>(GameSerializer.DeserializeObject2<PriceData[]>(textAsset.text));

        for (int i = 0; i < priceDataList.Count; i++)
        {
            if (!PriceDatas.ContainsKey(priceDataList[i].productName))
            {
                PriceDatas.Add(priceDataList[i].productName, priceDataList[i]);
            }
        }
        //end

        //get options data from OptionsData.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml")) {
            OptionsDatas = ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml");
        }
        else {
            // With no saved options, the DefaultOptionsData asset is written out as the versioned
            // file and then read back.
            GameSerializer.SerializeObject<OptionsData>(GameSerializer.DeserializeObject2<OptionsData>(((TextAsset)Resources.Load("XML/DefaultOptionsData",typeof(TextAsset))).text), CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml", true);
            OptionsDatas = ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml");
        }		
        // Unlike game statistics, recovered options are written back at once and do not set
        // IsCriticalDataCorrupted.
        if (OptionsDatas == null) {
            ServerSyncController.MarkVersionedSaveAsDirty("OptionsData_versioned.xml");
            OptionsDatas = GameSerializer.DeserializeObject2<OptionsData>(((TextAsset)Resources.Load("XML/DefaultOptionsData",typeof(TextAsset))).text);
            GameSerializer.SerializeObject<OptionsData>(OptionsDatas, CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml", true);
            FlurryController.LogEvent("Data Recovery", "Data Type", "Options Data");
            Debug.LogWarning("Data Recovery: Options Data");
        }
        // end

        if (StoreOwnerType == ShopOwnerType.Player) {
            // Applied only for the player's own shop, so loading a neighbour or NPC shop keeps the
            // current quality level; isHighRes true selects quality index 2, false selects 0.
            if (OptionsDatas.isHighRes) {
                QualitySettings.SetQualityLevel(2);
            }
            else {
                QualitySettings.SetQualityLevel(0);
            }
        }
        //end

        //get gamestatistics data from GameStatisticsData.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml")) {
            GameStatisticsDatas = ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml");
        }
        else {
            GameSerializer.SerializeObject<GameStatistics>(GameSerializer.DeserializeObject2<GameStatistics>(((TextAsset)Resources.Load("XML/DefaultGameStatistics",typeof(TextAsset))).text), CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml", true);
            GameStatisticsDatas = ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml");
        }
        if (GameStatisticsDatas == null) {
            // The rebuilt default is kept only in memory and the versioned file is just marked
            // dirty until SaveGameStatisticsData writes it.
            IsCriticalDataCorrupted = true;
            ServerSyncController.MarkVersionedSaveAsDirty("GameStatisticsData_versioned.xml");
            GameStatisticsDatas = GameSerializer.DeserializeObject2<GameStatistics>(((TextAsset)Resources.Load("XML/DefaultGameStatistics", typeof(TextAsset))).text);

            FlurryController.LogEvent("Data Recovery", "Data Type", "Game Statistics Data");
            Debug.LogWarning("Data Recovery: Game Statistics Data");
        }
        //ok for every player to see a new set of events, reset these stat on boot up will do
        GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession = 0;
        // The zeroing is in memory only; the saved file keeps the old values until the next
        // SaveGameStatisticsData.
        GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession = 0;
        //end

        ///get tutordata from TutorData.xml
        textAsset = (TextAsset)Resources.Load("XML/TutorData",typeof(TextAsset));
        // Tutor definitions come from the asset, while completion state comes from the versioned
        // save below, matched by list position.
        TutorDatas = new List<TutorData>(GameSerializer.DeserializeObject2<List<TutorData>>(textAsset.text));

        if (File.Exists(CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml")) {
            TutorFinishedDatas = ServerSyncController.GetInstanceFromVersionedSave<List<TutorSaveData>>("TutorSaveData_versioned.xml");
        }
        else {
            // One save entry is created per tutor definition, so TutorFinishedDatas[i] pairs with
            // TutorDatas[i]; seeding reads GameStatisticsDatas, which must already be loaded
            // above.
            for (int i = 0; i < TutorDatas.Count; i++) {
                TutorFinishedDatas.Add(new TutorSaveData());
                //isfinished == true for old players
                //isfinished == true if number of logged in is greater than 0 for new players
                TutorFinishedDatas[i].isFinished = !Initialization.IsFirstTimePlayer || GameStatisticsDatas.numOfLoggedIn > 0;
            }

            GameSerializer.SerializeObject<List<TutorSaveData>>(TutorFinishedDatas, CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml", true);
            TutorFinishedDatas = ServerSyncController.GetInstanceFromVersionedSave<List<TutorSaveData>>("TutorSaveData_versioned.xml");
        }
        // Rebuilt entries mark tutorials finished only for players who are not first-timers,
        // without the login-count test used when seeding, and no critical flag is set.
        if (TutorFinishedDatas == null) {
            TutorFinishedDatas = new List<TutorSaveData>();
            for (int i = 0; i < TutorDatas.Count; i++) {
                TutorFinishedDatas.Add(new TutorSaveData());
                TutorFinishedDatas[i].isFinished = !Initialization.IsFirstTimePlayer;
            }

            GameSerializer.SerializeObject<List<TutorSaveData>>(TutorFinishedDatas, CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml", true);
            FlurryController.LogEvent("Data Recovery", "Data Type", "Tutor Data");
            Debug.LogWarning("Data Recovery: Tutor Data");
        }
        //end

        /// get pickableDatas from gameData.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "PickableDatas_versioned.xml")) {
            PickableDatas = ServerSyncController.GetInstanceFromVersionedSave<PickableData>("PickableDatas_versioned.xml");
            
            // Its null guard leaves a null PickableDatas alone so that the null check after the
            // challenge news block can rebuild it.
            RetrievePickupDatasNeighbourTime();
        }
        else {
            PickableDatas = new PickableData();
            //set a write time so that they will be able to play tutorial properly much earlier before the timer pop the first GoodieBox
            PickableDatas.lastTimeGenPickableItem = DateTime.Now;
            PickableDatas.lastTimeVisitNeighbour = DateTime.Now;
            SavePickableData();
        }
        

        //end

        /// get challengeNewsReward from ChallengeNewsRewardData.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "ChallengeNewsRewardData_versioned.xml")) {
            // A missing file is seeded with four empty news dictionaries and then read back.
            ChallengeNewsRewardDatas = ServerSyncController.GetInstanceFromVersionedSave<ChallengeNewsRewardData>("ChallengeNewsRewardData_versioned.xml");
        }
        else {
            GameSerializer.SerializeObject<ChallengeNewsRewardData>(new ChallengeNewsRewardData
                {
                    staffNews = new SerializableDictionary<int, bool>(),
                    envNews = new SerializableDictionary<int, bool>(),
                    productNews = new SerializableDictionary<int, bool>(),
                    michelinNews = new SerializableDictionary<int, bool>()
                }, CrossPlatformManager.DocumentRoot() + "ChallengeNewsRewardData_versioned.xml", true);
            ChallengeNewsRewardDatas = ServerSyncController.GetInstanceFromVersionedSave<ChallengeNewsRewardData>("ChallengeNewsRewardData_versioned.xml");
        }
        if (ChallengeNewsRewardDatas == null) {
            // No save call follows the recovery, so the versioned file is only marked dirty.
            IsCriticalDataCorrupted = true;
            ServerSyncController.MarkVersionedSaveAsDirty("ChallengeNewsRewardData_versioned.xml");
            // Recovery reads the legacy file, which may be missing, so the result may still be null.
            ChallengeNewsRewardDatas = GameSerializer.DeserializeObject<ChallengeNewsRewardData>(CrossPlatformManager.DocumentRoot() + "ChallengeNewsRewardData.xml", true, true);

            FlurryController.LogEvent("Data Recovery", "Data Type", "Challenge News Reward Data");
            Debug.LogWarning("Data Recovery: Challenge News Reward Data");
        }
        //end

        if (PickableDatas == null) {
            // A null from the pickable read above lands here and is rebuilt with both timers at
            // the current time, then saved.
            ServerSyncController.MarkVersionedSaveAsDirty("PickableDatas_versioned.xml");
            PickableDatas = new PickableData();
            PickableDatas.lastTimeGenPickableItem = DateTime.Now;
            PickableDatas.lastTimeVisitNeighbour = DateTime.Now;
            SavePickableData();
			
            FlurryController.LogEvent("Data Recovery", "Data Type", "Back Up Pickable Data");
            Debug.LogWarning("Data Recovery: Back Up Pickable Data");
        }
        //end

        ///get BackUpSpendMoneyDatas from BackUpSpendMoneyDatas.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "BackUpSpendMoney_versioned.xml")) {
            BackUpSpendMoneyDatas = ServerSyncController.GetInstanceFromVersionedSave<BackUpSpendMoney>("BackUpSpendMoney_versioned.xml");
        }
        else { 
            // A new backup starts with zero coins and zero pcoins and is saved, but not read back
            // through ServerSyncController as most other saves are.
            BackUpSpendMoneyDatas = new BackUpSpendMoney();
            BackUpSpendMoneyDatas.coins = 0;
            BackUpSpendMoneyDatas.pcoins = 0;
                
            SaveSpendedCoins();
        }
        // Recovery logs an event but writes no console warning and does not set the critical flag.
        if (BackUpSpendMoneyDatas == null) {
            ServerSyncController.MarkVersionedSaveAsDirty("BackUpSpendMoney_versioned.xml");
            BackUpSpendMoneyDatas = new BackUpSpendMoney();
            BackUpSpendMoneyDatas.coins = 0;
            BackUpSpendMoneyDatas.pcoins = 0;
            SaveSpendedCoins();

            FlurryController.LogEvent("Data Recovery", "Data Type", "Back Up Spend Money Data");
        }
        //end

        //get timedreward ads data from TimedRewardDatas.xml
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml")) {
            TimedRewardDatas = ServerSyncController.GetInstanceFromVersionedSave<List<TimedReward>>("TimedRewardDatas_versioned.xml");
        }
        else {
            // With no file, the field's current list, empty from its initializer on first load, is
            // written and kept without a read-back.
            GameSerializer.SerializeObject<List<TimedReward>>(TimedRewardDatas, CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml", true);
        }
        // Rebuilt as an empty list and written, with no recovery event logged.
        if (TimedRewardDatas == null) {
            ServerSyncController.MarkVersionedSaveAsDirty("TimedRewardDatas_versioned.xml");
            TimedRewardDatas = new List<TimedReward>();
            GameSerializer.SerializeObject<List<TimedReward>>(TimedRewardDatas, CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml", true);
        }
        //end	
        IsInited = true;
    }

    /// <summary>
    /// Writes a one-line encrypted marker file to the document root when it does not exist yet, so
    /// repeated calls write it once. A write failure is logged and swallowed, so Init continues.
    /// </summary>
    private static void RegisterAsOldPlayer()
    {
        string strFileName = CrossPlatformManager.DocumentRoot() +"RDataOP.xml";

        if (File.Exists(strFileName) == false)
        {
            try
            {
                StreamWriter strSW = new StreamWriter(strFileName, false, Encoding.UTF8);
                // The trailing + 0 appends the character 0 to the text before it is encrypted.
                strSW.WriteLine(SecurityUtils.Encrypt("THANKSFORPLAYINGPETCAFE!DONOTDELETETHISFILE!" + 0));
                strSW.Flush();
                strSW.Close();
            }
            catch (Exception e)
            {
                Debug.Log("Error at saving file: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Fills CurrentPlayerData by StoreOwnerType: the player's own versioned save, a neighbour's
    /// save held in ServerSyncController.NeighbourSaves, or NPC data from NPCShopController.
    /// </summary>
    private static void InitPlayerData()
    {
        switch (StoreOwnerType) {
            case ShopOwnerType.Player:
            if (File.Exists(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml")) {
                CurrentPlayerData = ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml");
                // After a successful read, the ID stored in the file is replaced by this device's
                // UDID on every load.
                if (CurrentPlayerData != null) CurrentPlayerData.ID = CrossPlatformManager.GetUDID();
            }
            else if (CurrentPlatformSetting.currentPlatform == Platform.KindleFire) {
                // A new player gets the platform's default asset with the device UDID, written to
                // the versioned file but not read back.
                CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerDataKindle",typeof(TextAsset))).text);
                CurrentPlayerData.ID = CrossPlatformManager.GetUDID();
                GameSerializer.SerializeObject<PlayerData>(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml", true);
            }
            else {
                CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData",typeof(TextAsset))).text);
                CurrentPlayerData.ID = CrossPlatformManager.GetUDID();
                GameSerializer.SerializeObject<PlayerData>(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml", true);
            }
            // Recovery rebuilds from the platform default with the device UDID but does not write
            // the file; the save is only marked dirty.
            if (CurrentPlayerData == null) {
                IsCriticalDataCorrupted = true;
                ServerSyncController.MarkVersionedSaveAsDirty("playerData_versioned.xml");
                if (CurrentPlatformSetting.currentPlatform == Platform.KindleFire) {
                    CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerDataKindle", typeof(TextAsset))).text);
                    CurrentPlayerData.ID = CrossPlatformManager.GetUDID();
                }
                else {
                    CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData", typeof(TextAsset))).text);
                    CurrentPlayerData.ID = CrossPlatformManager.GetUDID();
                }
                FlurryController.LogEvent("Data Recovery", "Data Type", "Player Data");
            }
            break;
        case ShopOwnerType.Neighbour:
            // A neighbour's save is held encrypted and is decrypted before deserializing; this
            // branch writes nothing to this device.
            if (ServerSyncController.NeighbourSaves["playerData_versioned.xml"] == null) {
                CurrentPlayerData = null;
            }
            else { 
                CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(SecurityUtils.Decrypt(ServerSyncController.NeighbourSaves["playerData_versioned.xml"].data));
                if (CurrentPlayerData == null) {
                    Debug.Log("Error getting instance from neighbour's versioned save: " + "playerData_versioned.xml");
                    FlurryController.LogEvent("Neighbour: Null instance deserialized from versioned save", "file", "playerData_versioned.xml");
                }
            }
            if (CurrentPlayerData == null) {
                // A missing or unreadable neighbour save falls back to the platform default
                // without an ID and sets IsCriticalNeighbourDataCorrupted rather than
                // IsCriticalDataCorrupted.
                IsCriticalNeighbourDataCorrupted = true;
                if (CurrentPlatformSetting.currentPlatform == Platform.KindleFire) {
                    CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerDataKindle", typeof(TextAsset))).text);
                }
                else {
                    CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData", typeof(TextAsset))).text);
                }
            }
            break;
        case ShopOwnerType.NPC:
            // NPC data is decrypted from NPCShopController's text asset, with no null fallback.
            CurrentPlayerData = GameSerializer.DeserializeObject2<PlayerData>(SecurityUtils.Decrypt(NPCShopController.SharedInstance.getData().playerData.text));
            break;
        }
    }

    /// <summary>
    /// Only when the offline reward system has already generated neighbour rewards is
    /// lastTimeVisitNeighbour set to that generation time and saved.
    /// </summary>
    private static void RetrievePickupDatasNeighbourTime(){
        //retrieve preset time
        if (GenOfflineRewardSystem.DidGenNeighbourRewards && PickableDatas != null) {
            PickableDatas.lastTimeVisitNeighbour = GenOfflineRewardSystem.GenNeighbourRewardsTime;
            SavePickableData();
        }
        //end
    }

    #region Save Data
    /// <summary>
    /// Writes CurrentPlayerData to the player's file whatever StoreOwnerType is, so after a
    /// neighbour or NPC Init that shop's data would be written here.
    /// </summary>
    public static void SavePlayerData()
    {
        GameSerializer.SerializeObject<PlayerData>(CurrentPlayerData, CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml", true);
    }

    /// <summary>
    /// Removes only the player file; CurrentPlayerData in memory and all other saves are left as
    /// they are.
    /// </summary>
    public static void DeletePlayerData()
    {
        if (File.Exists(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml")) {
            File.Delete(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml");
        }
    }

    /// <summary>
    /// The Save methods each serialize one static field to its versioned file and rely on Init
    /// having loaded that field.
    /// </summary>
    public static void SaveInteractiveEventData()
    {
        GameSerializer.SerializeObject<InteractiveEventSaveData>(InteractiveEventNextActiveData, CrossPlatformManager.DocumentRoot() + "interactiveEvent_versioned.xml", true);
    }

    public static void SaveTimedRewardData()
    {
        GameSerializer.SerializeObject<List<TimedReward>>(TimedRewardDatas, CrossPlatformManager.DocumentRoot() + "TimedRewardDatas_versioned.xml", true);
    }

    public static void SaveOptionsData()
    {
        GameSerializer.SerializeObject<OptionsData>(OptionsDatas, CrossPlatformManager.DocumentRoot() + "OptionsData_versioned.xml", true);
    }

    public static void SaveTutorData()
    {
        GameSerializer.SerializeObject<List<TutorSaveData>>(TutorFinishedDatas, CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml", true);
    }

    public static void SaveGameStatisticsData()
    {
        GameSerializer.SerializeObject<GameStatistics>(GameStatisticsDatas, CrossPlatformManager.DocumentRoot() + "GameStatisticsData_versioned.xml", true);
    }

    public static void SaveSpendedCoins()
    {
        GameSerializer.SerializeObject<BackUpSpendMoney>(BackUpSpendMoneyDatas, CrossPlatformManager.DocumentRoot() + "BackUpSpendMoney_versioned.xml", true);
    }

    public static void SavePickableData()
    {
        GameSerializer.SerializeObject<PickableData>(PickableDatas, CrossPlatformManager.DocumentRoot() + "PickableDatas_versioned.xml", true);
    }

    public static void SaveChallengeNewsRewardData()
    {
        GameSerializer.SerializeObject<ChallengeNewsRewardData>(ChallengeNewsRewardDatas, CrossPlatformManager.DocumentRoot() + "ChallengeNewsRewardData_versioned.xml", true);
    }
    #endregion

    #region Get Data
    /// <summary>
    /// go must carry an ItemData component; its categoryIndex is looked up in CategoryDataMaps.
    /// </summary>
    public static CategoryData GetCategoryData(GameObject go)
    {
        return GetCategoryData(go.GetComponent<ItemData>().categoryIndex);
    }

    public static CategoryData GetCategoryData(string categoryIndex)
    {
        // A missing key is logged as an error and null is returned.
        if (CategoryDataMaps.ContainsKey(categoryIndex))
        {
            return CategoryDataMaps[categoryIndex];
        }
        else
        {
            Debug.LogError("No key is found in GetCategoryData: " + categoryIndex);
        }
        return null;
    }
    
    public static ItemGenericData GetItemGenericData(string categoryIndex, string itemIndex)
    {
        return GetItemGenericData(GetFullItemID(categoryIndex, itemIndex));
    }
    
    /// <summary>
    /// Returns null without logging when the id is absent.
    /// </summary>
    public static ItemGenericData GetItemGenericData(string fullID)
    {
        if (ItemGenericDataIDMaps.ContainsKey(fullID))
        {
            return ItemGenericDataIDMaps[fullID];
        }
        return null;
    }
    
    /// <summary>
    /// Joins the two parts with an underscore, the key format used by ItemGenericDataIDMaps.
    /// </summary>
    public static string GetFullItemID(string categoryIndex, string itemIndex)
    {
        return categoryIndex + "_" + itemIndex;
    }
    #endregion

    #region Utils
    /// <summary>
    /// StoreOwnerType is assigned by Init and is Player before any Init.
    /// </summary>
    public static bool IsCurrentPlayerShop()
    {
        return StoreOwnerType == ShopOwnerType.Player;
    }

    public static bool IsNeighbourShop()
    {
        return StoreOwnerType == ShopOwnerType.Neighbour;
    }

    public static bool isNPCShop()
    {
        return StoreOwnerType == ShopOwnerType.NPC;
    }
    #endregion
    
    public static void ResetInteractiveEventData()
    {
        // Needs InteractiveEventNextActiveData loaded by Init; the current time is stored and
        // saved at once.
        InteractiveEventNextActiveData.nextInteractiveEventDateTime = DateTime.Now;
        SaveInteractiveEventData();
    }
}
