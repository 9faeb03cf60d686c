/*
 * Singleton quest registry with its state in static collections. Awake loads quest definitions
 * from a resource XML and merges them with saved progress. It then fills the uncompleted and
 * active lists, which share the same Quest objects as _AllQuests. Game code reports events through
 * the Advance methods. A quest that reaches full progress leaves the active list and may be
 * replaced by a random candidate from its quest group, with events raised for the UI. Most static
 * members read _Instance, so Awake must have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class QuestSystem : MonoBehaviour
{
	public delegate bool boolDelegeate();

	/// <summary>
	/// A Resources path, given without a file extension.
	/// </summary>
	public string defaultResDataPath = "XML/DefaultQuestInfoData";
	public string saveFileName = "QuestSaveData_versioned.xml";

	/// <summary>
	/// The position of a group in this array is the index that GetQuestGroupOrder returns and the
	/// dialog uses as a slot.
	/// </summary>
	public QuestGroup[] activeQuestGroups;

	public static event System.Action<Quest> OnQuestCompleted;

	public static event System.Action<Quest> OnQuestProgressAdvanced;

	public static event System.Action<SerializableDictionary<string, Quest>> OnActiveQuestsUpdated;

	public static SerializableDictionary<string, QuestInfo> QuestInfos = new SerializableDictionary<string, QuestInfo>();
	private static SerializableDictionary<string, Quest> _AllQuests = new SerializableDictionary<string, Quest>();
	private static SerializableDictionary<string, Quest> _ActiveQuests = new SerializableDictionary<string, Quest>();
	/// <summary>
	/// Holds quests not finished for good. Repeatable quests stay here after completion because
	/// their steps reset.
	/// </summary>
	private static List<Quest> _UncompletedQuests = new List<Quest>();

	/// <summary>
	/// Maps a quest type to target IDs whose quests may not be chosen as replacements.
	/// </summary>
	private static Dictionary<string, List<string>> _FilteredQuestID = new Dictionary<string, List<string>>();

	/// <summary>
	/// When set, a replacement must have an order exactly one above the quest it replaces.
	/// </summary>
	public bool showQuestsInOrder;

	/// <summary>
	/// Optional gate: while it returns false, IsQuestCompleted reports false for every quest.
	/// </summary>
	private QuestSystem.boolDelegeate _additionalQuestCompleteCheck;

	private static QuestSystem _Instance;

	#region UNITY_METHODS

	/// <summary>
	/// Replaces the three progress collections; QuestInfos and the target filters are left as they
	/// are.
	/// </summary>
	public static void Reset()
	{
		_AllQuests = new SerializableDictionary<string, Quest>();
		_ActiveQuests = new SerializableDictionary<string, Quest>();
		_UncompletedQuests = new List<Quest>();
	}

	void Awake()
	{
		if (FindObjectsOfType(typeof(QuestSystem)).Length > 1)
		{
			Debug.LogWarning("More than one Quest System is not allowed, destroy.");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		// Writes the merged result back after a normal load. When recovery replaced corrupted
		// data, Load returns false and nothing is saved here.
		if (Load())
		{
			Save();
		}
	}

	#endregion

	#region IO

	public static void Save()
	{
		GameSerializer.SerializeObject<SerializableDictionary<string, Quest>>(_AllQuests, CrossPlatformManager.DocumentRoot() + _Instance.saveFileName, true);
	}

	public static bool Load()
	{
		bool ret = true;

		QuestInfos = XMLSerializer_Backup.DeserializeObject2<SerializableDictionary<string, QuestInfo>>(((TextAsset)(UnityEngine.Resources.Load(_Instance.defaultResDataPath))).text);

		SerializableDictionary<string, Quest> questsToLoad = new SerializableDictionary<string, Quest>();
		// Builds a fresh record per definition with zero steps and isPresetActive as its starting
		// state. A repeated ID keeps only the first record.
		foreach (KeyValuePair<string, QuestInfo> questInfo in QuestInfos)
		{
			if (!questsToLoad.ContainsKey(questInfo.Value.ID))
			{
				Quest newQuest = new Quest(questInfo.Value.ID, questInfo.Value.isPresetActive);
				questsToLoad.Add(newQuest.ID, newQuest);
			}
		}

		if (File.Exists(CrossPlatformManager.DocumentRoot() + _Instance.saveFileName))
		{
			_AllQuests = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, Quest>>(_Instance.saveFileName);

			// A null result means the versioned save could not be read. The defaults are used, the
			// save is marked dirty and the data is flagged as corrupted.
			if (_AllQuests == null)
			{
				ServerSyncController.MarkVersionedSaveAsDirty(_Instance.saveFileName);
				GameData.IsCriticalDataCorrupted = true;
				_AllQuests = questsToLoad;
				ret = false;
				
				FlurryController.LogEvent("Data Recovery", "Data Type", "Quest Data");
			}
			else 
			{
				//decouple with default data
				foreach (KeyValuePair<string, Quest> questInfo in questsToLoad)
				{
					// Adds quests whose definitions are newer than the save, keeping saved
					// progress for the rest.
					if (!_AllQuests.ContainsKey(questInfo.Value.ID))
					{
						_AllQuests.Add(questInfo.Value.ID, questInfo.Value);
					}
				}

				// Saved quests with no definition left are collected first and removed afterwards,
				// because the dictionary cannot change while it is being enumerated.
				List<string> removedQuestIDs = new List<string>();
				foreach (KeyValuePair<string, Quest> quest in _AllQuests)
				{
					if (!questsToLoad.ContainsKey(quest.Value.ID))
					{
						Debug.Log("- remove quest: " + quest.Value.ID);
						removedQuestIDs.Add(quest.Key);
					}
				}
				foreach (string removedQuestID in removedQuestIDs)
				{
					_AllQuests.Remove(removedQuestID);
				}
			}

			SetAllQuests(_AllQuests);
		}
		else
		{
			SetAllQuests(questsToLoad);
		}
		return ret;
	}
	#endregion

	/// <summary>
	/// The uncompleted list is filled before the active one. Both populate methods add to their
	/// existing collections without clearing them.
	/// </summary>
	private static void SetAllQuests(SerializableDictionary<string, Quest> quests)
	{
		_AllQuests = quests;

		PopulateUncompletedQuestsFromAllQuests();
		PopulateActiveQuestsFromAllQuests();
	}

	private static void PopulateActiveQuestsFromAllQuests()
	{
		foreach (KeyValuePair<string, Quest> quest in _AllQuests)
		{
			if (IsQuestActive(quest.Value.ID))
			{
				// A quest is active when its stored isActive flag is set.
				_ActiveQuests[quest.Value.ID] = quest.Value;
			}
		}
	}

	private static void PopulateUncompletedQuestsFromAllQuests()
	{
		foreach (KeyValuePair<string, Quest> quest in _AllQuests)
		{
			if (!IsQuestCompleted(quest.Value.ID))
			{
				_UncompletedQuests.Add(quest.Value);
			}
		}
	}

	/// <summary>
	/// Add additional check on quest completion, like: the user has bought some shop
	/// </summary>
	public static void SetAdditionalQuestCompleteCheck(boolDelegeate dele)
	{
		_Instance._additionalQuestCompleteCheck = dele;
	}

	public static bool IsQuestActive(string questID)
	{
		if(!_AllQuests.ContainsKey(questID))
		{
			Debug.LogWarning("No quest: " + questID + " is registered");
			return false;
		}

		return _AllQuests[questID].isActive;
	}

	public static bool IsQuestCompleted(string questID)
	{
		if(_Instance._additionalQuestCompleteCheck != null)
		{
			if(!_Instance._additionalQuestCompleteCheck())
				return false;
		}
		// This is an exact float match: 3 of 3 steps gives exactly 1.0. An unknown ID gives -1, so
		// the result is false.
		return GetQuestProgress(questID) == 1.0f;		
	}

	public static float GetQuestProgress(string questID)
	{
		if (!_AllQuests.ContainsKey(questID))
		{
			Debug.LogWarning("No quest: " + questID + " is registered");
			return -1;
		}
		
		return _AllQuests[questID].getProgress();
	}

	public static void AdvanceActiveQuestsProgress(string questType, string subType, int byAmount)
	{
		bool isAdvanced = false;

		// The values are copied first because completing a quest removes it from _ActiveQuests
		// inside the loop.
		List<Quest> questList = new List<Quest>();
		foreach (KeyValuePair<string, Quest> quest in _ActiveQuests)
		{
			questList.Add(quest.Value);
		}

		foreach (Quest quest in questList)
		{
			// Every active quest with this type and subType advances by the same amount; the data
			// is saved once at the end, if anything moved.
			if(quest.questInfo.type == questType && quest.questInfo.subType == subType)
			{
				AdvanceActiveQuestProgress(quest.ID, byAmount);
				isAdvanced = true;
			}
		}

		if (isAdvanced)
			Save();
	}

	public static void AdvanceActiveQuestsProgressWithTargetID(string questType, string targetID, int byAmount)
	{
		bool isAdvanced = false;
		
		List<Quest> questList = new List<Quest>();
		foreach (KeyValuePair<string, Quest> quest in _ActiveQuests)
		{
			questList.Add(quest.Value);
		}
		
		foreach (Quest quest in questList)
		{
			// Same as above, but matching on targetID instead of subType.
			if(quest.questInfo.type == questType && quest.questInfo.targetID == targetID)
			{
				AdvanceActiveQuestProgress(quest.ID, byAmount);
				isAdvanced = true;
			}
		}
		
		if (isAdvanced)
			Save();
	}

	private static void AdvanceActiveQuestProgress(string questID, int byAmount)
	{
		// Inactive quests are never advanced by these entry points.
		if (!_ActiveQuests.ContainsKey(questID))
			return;

		float currentProgress = AdvanceQuestProgress(questID, byAmount);
		
		// Uses a tolerance of 0.0001. A repeatable quest's steps have been reset by now, but
		// AdvanceQuestProgress returns the progress measured before the reset, so its replacement
		// still runs.
		if ( MathUtils.Equals(currentProgress, 1.0f, 0.0001f) )
		{
			FlurryController.LogEvent("Quest System - Complete Quest", "Quest ID", questID);
			UpdateActiveQuestList(questID);
		}
	}

	private static float AdvanceQuestProgress(string questID, int byAmount)
	{
		if (!_AllQuests.ContainsKey(questID))
		{
			Debug.LogWarning("No quest: " + questID + " is registered");
			return -1;
		}
		
		// A quest already at totalSteps is left unchanged and reports 1.0, which the caller also
		// treats as complete.
		if (_AllQuests[questID].numCompletedSteps < _AllQuests[questID].questInfo.totalSteps)
		{
			_AllQuests[questID].numCompletedSteps += byAmount;

			// Clamps overshoot: with 5 total steps, 4 done plus 3 gives 7, which is clamped to 5
			// for a progress of 1.0.
			if (_AllQuests[questID].numCompletedSteps > _AllQuests[questID].questInfo.totalSteps)
				_AllQuests[questID].numCompletedSteps = _AllQuests[questID].questInfo.totalSteps;
			
			float progress = _AllQuests[questID].getProgress();
			
			if (MathUtils.Equals(progress, 1.0f, 0.0001f))
			{
				_AllQuests[questID].numCompletedTimes++;

				// A once-only quest keeps its full steps and leaves the uncompleted list. A
				// repeatable quest goes back to zero steps and stays a candidate for later.
				if (_AllQuests[questID].questInfo.canBeCompletedOnceOnly)
				{
					if (_UncompletedQuests.Contains(_AllQuests[questID]))
					{
						_UncompletedQuests.Remove(_AllQuests[questID]);
					}
					else
					{
						Debug.LogWarning("To be completed quest not registered");
					}
				}
				else
				{
					_AllQuests[questID].reset();
				}
				
				// OnQuestCompleted fires before OnQuestProgressAdvanced. For repeatable quests,
				// listeners already see zero steps.
				if (OnQuestCompleted != null)
					OnQuestCompleted(_AllQuests[questID]);

				AudioController.PlayOneShot(18);
			}

			if (OnQuestProgressAdvanced != null)
				OnQuestProgressAdvanced(_AllQuests[questID]);

			return progress;
		}
		else
		{
			return 1.0f;
		}
	}

	/// <summary>
	/// Dependencies update check: if quest with a type is complete previously, now it is allowed to be activate
	/// </summary>
	private static void UpdateActiveQuestList(string toBeRemovedQuestID)
	{
		// The caller must pass an ID that is in _ActiveQuests: AdvanceActiveQuestProgress checks
		// this, and the refresh passes only active IDs.
		Quest toBeRemovedQuest = _ActiveQuests[toBeRemovedQuestID];
		
		toBeRemovedQuest.isActive = false;
		_ActiveQuests.Remove(toBeRemovedQuestID);

		// When there are no more uncompleted quests than active ones, nothing can be added;
		// listeners are still notified.
		if (_UncompletedQuests.Count < _ActiveQuests.Count)
		{
			Debug.LogWarning("Error: no. of uncompleted quests < no. of active quests");
			if (OnActiveQuestsUpdated != null)
				OnActiveQuestsUpdated(_ActiveQuests);
			return;
		}

		if (_UncompletedQuests.Count == _ActiveQuests.Count)
		{
			Debug.Log("All uncompleted quests are in active, no new entry is updated to active list");
			if (OnActiveQuestsUpdated != null)
				OnActiveQuestsUpdated(_ActiveQuests);
			return;
		}

		Dictionary<string, List<Quest>> possibleQuestListPerGroup = new Dictionary<string, List<Quest>>();
		// A candidate must be inactive, within the player's level range, and not have its type and
		// target filtered. When showQuestsInOrder is set, its order must also be one higher:
		// removing order 2 allows only order 3.
		foreach (Quest quest in _UncompletedQuests)
		{
			if (!_ActiveQuests.ContainsKey(quest.ID))
			{
				if (quest.isLvInRange(GameData.CurrentPlayerData.playerLevel))
				{
					if (!(_FilteredQuestID.ContainsKey(quest.questInfo.type) && _FilteredQuestID[quest.questInfo.type].Contains(quest.questInfo.targetID)))
					{
						// A type in no group yields an empty string, so ungrouped candidates
						// collect under that key.
						string belongingGroup = GetBelongingQuestGroup(quest.questInfo.type);

						if (!_Instance.showQuestsInOrder || toBeRemovedQuest.questInfo.order + 1 == quest.questInfo.order)
						{
							if (!possibleQuestListPerGroup.ContainsKey(belongingGroup))
							{
								possibleQuestListPerGroup.Add(belongingGroup, new List<Quest>());
							}
							possibleQuestListPerGroup[belongingGroup].Add(quest);
						}
					}
				}
			}
		}

		// The replacement is drawn only from the removed quest's own group; candidates from other
		// groups are discarded.
		string allocatedGroupOfNewQuest = GetBelongingQuestGroup(toBeRemovedQuest.questInfo.type);
		
		if (possibleQuestListPerGroup.ContainsKey(allocatedGroupOfNewQuest) && possibleQuestListPerGroup[allocatedGroupOfNewQuest].Count > 0)
		{
			// A repeatable quest that was just removed is still uncompleted and can be a
			// candidate. It is dropped from the choice only when another candidate exists.
			if (possibleQuestListPerGroup[allocatedGroupOfNewQuest].Count > 1)
				possibleQuestListPerGroup[allocatedGroupOfNewQuest].Remove(toBeRemovedQuest); //to make sure different quest is assigned every time

			// The integer Random.Range excludes its maximum, so 3 candidates give index 0, 1 or 2.
			Quest questAdding = possibleQuestListPerGroup[allocatedGroupOfNewQuest][UnityEngine.Random.Range(0, possibleQuestListPerGroup[allocatedGroupOfNewQuest].Count)];

			questAdding.isActive = true;
			_ActiveQuests.Add(questAdding.ID, questAdding);
		}

		// Fires whether or not a replacement was found.
		if (OnActiveQuestsUpdated != null)
			OnActiveQuestsUpdated(_ActiveQuests);
	}

	/// <summary>
	/// add condition for not allow quest for some islands
	/// </summary>
	public static void RegisterFilteredQuestTargetID(string questType, string targetID)
	{
		if(!_FilteredQuestID.ContainsKey(questType))
		{
			_FilteredQuestID.Add(questType, new List<string>());
		}
		
		// Duplicate targets are ignored. Filters affect only future replacement picks, not quests
		// that are already active.
		if(!_FilteredQuestID[questType].Contains(targetID))
		{
			_FilteredQuestID[questType].Add(targetID);
		}
	}

	/// <summary>
	/// when user clicks refresh btn
	/// </summary>
	public static void RefleshActiveQuests()
	{
		FlurryController.LogEvent("Quest System - Refresh Quests");

		// The list is copied because each UpdateActiveQuestList call changes _ActiveQuests.
		// Replacements added during the loop are not refreshed again. Each quest's steps are reset
		// before it is swapped out.
		List<Quest> activeQuestList = new List<Quest>();
		foreach (KeyValuePair<string, Quest> quest in _ActiveQuests)
		{
			activeQuestList.Add(quest.Value);
		}

		foreach (Quest quest in activeQuestList)
		{
			quest.reset();
			UpdateActiveQuestList(quest.ID);
		}

		Save();
	}

	public static int GetQuestGroupOrder(string questType)
	{
		// Returns the index of the first group whose types include questType, or -1 if there is
		// none.
		for (int i = 0; i < _Instance.activeQuestGroups.Length; i++)
		{
			if (_Instance.activeQuestGroups[i].isQuestTypeInGroup(questType))
				return i;
		}
		return -1;
	}

	public static SerializableDictionary<string, Quest> GetActiveQuests()
	{
		// Returns the live dictionary, so changes made by a caller change the system's state.
		return _ActiveQuests;
	}

	private static string GetBelongingQuestGroup(string questType)
	{
		foreach (QuestGroup questGroup in _Instance.activeQuestGroups)
		{
			if (questGroup.isQuestTypeInGroup(questType))
				return questGroup.ID;
		}

		Debug.LogWarning("QuestType: " + questType + " doesn't exist in active quest list");
		return string.Empty;
	}

	private static void ListQuests()
	{
		Debug.Log("*** Active Quests ***");
		foreach (KeyValuePair<string, Quest> quest in _ActiveQuests)
		{
			Debug.Log("- " + quest.Value.ID + "(" + quest.Value.getProgress() + ")");
		}

		Debug.Log("*** All Quests ***");
		foreach (KeyValuePair<string, Quest> quest in _AllQuests)
		{
			// Repeats getProgress's formula inline, with the target ID added for debug output.
			Debug.Log("~ " + quest.Value.ID + " : " + quest.Value.questInfo.targetID + "(" + (float)quest.Value.numCompletedSteps / (float)quest.Value.questInfo.totalSteps + ")");
		}
	}
}
