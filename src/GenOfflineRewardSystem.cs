/*
 * Spawns pickable Offline rewards for time spent away from a shop. It runs when the component
 * starts and each time the app resumes. For the player's own shop it counts seconds since the last
 * generation, and for any other shop since the last neighbour visit. It spawns one item per
 * interval up to a cap, one per frame, then resets that timestamp, saves it and raises
 * OnOfflineRewardsCreated. The static coin spawners run on the registered instance, so one must
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Gen offline reward system.
/// </summary>
public class GenOfflineRewardSystem : MonoBehaviour {
			
	/// <summary>
	/// Set in Awake by the surviving instance and used by the static spawners for the coroutine
	/// runner and parent transform.
	/// </summary>
	private static GenOfflineRewardSystem _Instance = null;
	
	public static bool DidGenNeighbourRewards = false;
	public static System.DateTime GenNeighbourRewardsTime;
	
	public static event System.Action<int> OnOfflineRewardsCreated;
	
	// Maximum items per run, and seconds needed per generated item.
	public int offlinePickableItemGenLimit = 20;
	/// <summary>
	/// With 90 seconds per item and a cap of 20, being away for 1800 seconds already reaches the
	/// maximum.
	/// </summary>
	public int perOfflinePicableItemGenTime = 90;
	
	/// <summary>
	/// Logs a warning and returns null when no instance has registered yet.
	/// </summary>
	public static GenOfflineRewardSystem GetInstance() {
		
		if (_Instance == null) {
			
			Debug.LogWarning("Incorrect workflow");
			
			return null;
		}
		
		return _Instance;
			
	}
	
	/// <summary>
	/// Records the visit in memory and in the saved pickable data, so the next neighbour visit
	/// counts its time from now.
	/// </summary>
	public static void UpdateVisitNeigbourTime() {
		
		DidGenNeighbourRewards = true;
		
		GenNeighbourRewardsTime = System.DateTime.Now;
		
		GameData.PickableDatas.lastTimeVisitNeighbour = System.DateTime.Now;
		
		GameData.SavePickableData();
		
	}
	
	void Awake() {
		
		// If another instance exists, this object destroys itself and leaves _Instance as it was.
		if (FindObjectsOfType(typeof(GenOfflineRewardSystem)).Length > 1) {
			
			Debug.Log("More than one GenOfflineRewardSystem, destroy extras");
			DestroyImmediate(gameObject);
			return;
			
		}
		
		_Instance = this;
	}
	
	void Start() {
		
		checkGening();
		
	}
	
	/// <summary>
	/// Repeats the check on resume (b false), so paused time can also yield rewards.
	/// </summary>
	void OnApplicationPause(bool b) {
		
		if (b == false) {
			
			checkGening();
			
		}
		
	}
	
	void checkGening() {
		
		StartCoroutine(genOfflinePickableItem());
		
	}
	
	IEnumerator genOfflinePickableItem() {
	
		// Store Data empty, do not gen trash, this case should not happen
		if (Store.CurrentStore == null || Store.CurrentStore.storeData == null) {
			
			Debug.Log("Store data is not inited, do not generate pickable items");
			yield break;
			
		}
		
		var offlineTotalTime = 0;
		
		if (GameData.IsCurrentPlayerShop()) {
			
			offlineTotalTime = (int)((System.DateTime.Now - GameData.PickableDatas.lastTimeGenPickableItem).TotalSeconds);
			
		}
		else {
			
			offlineTotalTime = (int)((System.DateTime.Now - GameData.PickableDatas.lastTimeVisitNeighbour).TotalSeconds);
		}

		
		// Below one interval nothing spawns and no timestamp changes, so short gaps keep adding
		// up.
		if (offlineTotalTime >= perOfflinePicableItemGenTime) {
			
			// This is integer division, so 500 seconds at 90 gives 5 items, and 4000 seconds gives
			// 44, which the cap cuts to 20.
			var numOfGenItem = (int)Mathf.Floor((float)(offlineTotalTime / perOfflinePicableItemGenTime));
			
			// Cap the number of generated items
			if (numOfGenItem > offlinePickableItemGenLimit) {
				
				numOfGenItem = offlinePickableItemGenLimit;
				
			}
			
			
			for (int i = 0; i < numOfGenItem; i++) {
				
				// The integer Range excludes its max, so x runs from 1 to numCols-1 and z from 1
				// to numRow-1.
				var randomX = Random.Range(1, Store.CurrentStore.storeData.numCols);
				var randomZ = Random.Range(1, Store.CurrentStore.storeData.numRow);
				
				CoinsRewardCreator.CreateRewardCoin(new Vector3(randomX, 0, randomZ), RewardType.Offline, transform);
				
				// Yields between spawns so at most one item is created per frame.
				yield return null;
				
				if (GameData.IsCurrentPlayerShop()) {
					
					FlurryController.LogEvent("Bonus Coins Data", "Gen From", "Offline Gen");
					
				}
				else if (GameData.IsNeighbourShop()) {
					
					FlurryController.LogEvent("Bonus Coins Data", "Visit Neighbour", "Gen Coins");
					
				}
				else if (GameData.isNPCShop()) {
					
					FlurryController.LogEvent("Bonus Coins Data", "Visit NPC", "Gen Coins");
					
				}
				
			}
			
			// Resets only the clock that was read above for this shop type.
			if (GameData.IsCurrentPlayerShop()) {
				
				GameData.PickableDatas.lastTimeGenPickableItem = System.DateTime.Now;
				GameData.SavePickableData();
		
			}
			else {
				
				UpdateVisitNeigbourTime();
				
			}
			
			// Passes the capped count that was actually spawned.
			if (OnOfflineRewardsCreated != null) OnOfflineRewardsCreated(numOfGenItem);
				
		}
		
	}
	
	
	/// <summary>
	/// Spawns amount premium coins with an upward force of 400 instead of the default 200.
	/// </summary>
	public static void GenPremiumCoin(int amount) {
	
		_Instance.StartCoroutine(GenRandomCoin(RewardType.Online, amount, true, 400));
		
	}
	
	/// <summary>
	/// Uses the creator's default upward force of 200.
	/// </summary>
	public static IEnumerator GenRandomCoin(RewardType rewardType, int amount, bool forcePremium) {
		
		for (int i = 0; i < amount; ++i) {
			
			var randomX = Random.Range(1, Store.CurrentStore.storeData.numCols);
			var randomZ = Random.Range(1, Store.CurrentStore.storeData.numRow);
			
			CoinsRewardCreator.CreateRewardCoin(new Vector3(randomX, 0, randomZ), rewardType, _Instance.transform, forcePremium);
			
			yield return null;
			
		}
		
	}
	
	/// <summary>
	/// The same loop as the overload above, but with a caller-chosen upward force.
	/// </summary>
	public static IEnumerator GenRandomCoin(RewardType rewardType, int amount, bool forcePremium, float yForce) {
		
		for (int i = 0; i < amount; ++i) {
			
			var randomX = Random.Range(1, Store.CurrentStore.storeData.numCols);
			var randomZ = Random.Range(1, Store.CurrentStore.storeData.numRow);
			
			CoinsRewardCreator.CreateRewardCoin(new Vector3(randomX, 0, randomZ), rewardType, _Instance.transform, forcePremium, yForce);
			
			yield return null;
			
		}
		
	}
	
}
