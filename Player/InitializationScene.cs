// The engine's part for the first scene, "initialization" (its scene file is not here): the objects
// Initialization's inspector fields name and the persistent singletons the scene keeps, their fields
// set before Awake as the scene file would, then the player loop until the next level is loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boot
{
	public static class InitializationScene
	{
		/// <summary>Frames run at most while the first scene waits (game time: frames * 0.02 s).</summary>
		public const int MaxFrames = 3000;
		/// <summary>Frames run after the next level is loaded.</summary>
		public const int FramesAfterLoad = 10;

		/// <summary>Creates the scene's objects inactive, sets their fields, then activates them (Awake runs).
		/// serverAPI: the save server's address, or null to keep the code's own.</summary>
		public static Initialization Build(string serverAPI)
		{
			List<GameObject> scene = new List<GameObject>();
			ServerSyncController serverSync = BuildPersistent(serverAPI, SetChallengeFields, scene);

			// Initialization and what its fields name; StaffPathChecker finds the facility-check path
			// manager by the name "PathManager_quick".
			PathManagerComponent pathManager = Inactive<PathManagerComponent>("PathManager", scene);
			PathManagerComponent pathManagerQuick = Inactive<PathManagerComponent>("PathManager_quick", scene);
			TextMesh version = Inactive<TextMesh>("Version", scene);
			TextMesh tips = Inactive<TextMesh>("Tips", scene);
			// The connection alert stays hidden until Initialization shows it.
			GameObject alert = new GameObject("InternetConnectionAlert");
			alert.SetActive(false);
			GameObject close = new GameObject("CloseBtn");
			close.transform.parent = alert.transform;
			IntenetAlertCloseBtn closeBtn = close.AddComponent<IntenetAlertCloseBtn>();
			closeBtn.toBeClosed = alert;

			Initialization initialization = Inactive<Initialization>("Initialization", scene);
			initialization.pathManager = pathManager;
			initialization.pathManager_facilityCheck = pathManagerQuick;
			initialization.gameSerializer = serverSync;
			initialization.internetConnectionAlert = alert;
			initialization.tm_version = version;
			initialization.tm_tips = tips;
			closeBtn.initialization = initialization;

			foreach (GameObject go in scene)
			{
				go.SetActive(true);
			}
			return initialization;
		}

		/// <summary>The persistent singletons the scene keeps (each keeps itself with DontDestroyOnLoad,
		/// NPCShopController through DontDestroy), created inactive into scene; challengeFields sets the
		/// challenge controller's inspector values. The store scene's tests build them here too.</summary>
		public static ServerSyncController BuildPersistent(string serverAPI, Action<ChallengeSystemController> challengeFields, List<GameObject> scene)
		{
			ServerSyncController serverSync = Inactive<ServerSyncController>("ServerSyncController", scene);
			if (!string.IsNullOrEmpty(serverAPI))
			{
				serverSync.serverAPI = serverAPI;
			}
			ChallengeSystemController challenge = Inactive<ChallengeSystemController>("ChallengeSystemController", scene);
			challengeFields(challenge);
			// MichelinController sits on the same object and is kept across levels with it.
			SetTrophies(challenge.gameObject.AddComponent<MichelinController>());
			Inactive<PurchaseManager>("PurchaseManager", scene);
			ToastController toast = Inactive<ToastController>("ToastController", scene);
			toast.toastObject = ToastPrefab();
			toast.displayToastTran = new GameObject("ToastPosition").transform;
			toast.displayToastTran.parent = toast.transform;
			Inactive<TitleScreen>("TitleScreen", scene).gameObject.AddComponent<Renderer>();
			NPCShopController npcShops = Inactive<NPCShopController>("NPCShopController", scene);
			npcShops.gameObject.AddComponent<DontDestroy>();
			// The NPC shops' inspector text assets, shipped encrypted in Resources/NPCShopData.
			NPCShopData npc0 = new NPCShopData();
			npc0.ID = "npc0";
			npc0.playerData = (TextAsset)Resources.Load("NPCShopData/npc0_playerData");
			npc0.staffData = (TextAsset)Resources.Load("NPCShopData/npc0_staffData");
			npc0.storeData = (TextAsset)Resources.Load("NPCShopData/npc0_storeData");
			npcShops.npcShopData.Add(npc0);
			return serverSync;
		}

		/// <summary>Runs frames until the game loads the next level, then FramesAfterLoad more; false if no level was loaded.</summary>
		public static bool Run()
		{
			bool loaded = PlayerLoop.RunUntil(() => Application.loadedLevelName != "initialization", MaxFrames);
			PlayerLoop.RunFrames(FramesAfterLoad);
			return loaded;
		}

		static T Inactive<T>(string name, List<GameObject> scene) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			scene.Add(go);
			return go.AddComponent<T>();
		}

		/// <summary>The toast the ToastController clones: a background with its text as a child.</summary>
		static GameObject ToastPrefab()
		{
			// Registered so that it is an asset, not a scene object.
			GameObject prefab = new GameObject("Toast");
			Resources.Register("Toast", prefab);
			GameObject text = new GameObject("Text");
			text.transform.parent = prefab.transform;
			text.AddComponent<TextMesh>();
			return prefab;
		}

		/// <summary>The challenge targets and the per-level tables (levels 0 to MaxChallengeTargetLevel) that
		/// the controller's Start and its long-challenge roll read.</summary>
		static void SetChallengeFields(ChallengeSystemController challenge)
		{
			string[] types = { "staff_speed", "staff_HP", "product_level", "env_value" };
			foreach (string type in types)
			{
				challenge.challengeTargets.Add(new ChallengeTarget { challengeTypeID = type, thumbnailPath = "Challenge/" + type });
			}
			int levels = ChallengeSystemController.MaxChallengeTargetLevel + 1;
			challenge.challengeFee = new int[levels];
			challenge.longChallengeFee = new int[levels];
			for (int level = 0; level < levels; level++)
			{
				challenge.challengeFee[level] = 100 * (level + 1);
				challenge.longChallengeFee[level] = 200 * (level + 1);
				challenge.progressIncreasePerWin.Add(0.25f);
				challenge.progressDecreasePerLose.Add(0.1f);
				challenge.possibleRewardsInLevel.Add(Rewards(level, 1));
				challenge.possibleRewardsInLevel_longChallenge.Add(Rewards(level, 3));
			}
		}

		/// <summary>The trophies (shipped GenericItemData entries): the Kitchelin one for star 1, one per
		/// category for level 1.</summary>
		static void SetTrophies(MichelinController michelin)
		{
			michelin.trophyFullIDs = new List<string> { "", "3_20_0", "", "", "", "" };
			michelin.challengeTrophyData = new List<ChallengeTrophyData>();
			foreach (ChallengeCategory category in Enum.GetValues(typeof(ChallengeCategory)))
			{
				michelin.challengeTrophyData.Add(new ChallengeTrophyData
				{
					challengeCategory = category,
					trophyFullIDs = new List<string> { "", "3_2" + (1 + (int)category) + "_0", "", "", "", "" }
				});
			}
		}

		/// <summary>A reward group whose item is one of the shipped GenericItemData entries.</summary>
		static ChallengeRewardGroup Rewards(int level, int scale)
		{
			return new ChallengeRewardGroup
			{
				coinReward = 100 * (level + 1) * scale,
				premiumCoinReward = level * scale,
				expReward = 20 * (level + 1) * scale,
				itemRewards = new List<RewardData> { new RewardData { rewardType = "item", amount = 1, additionalInfo = "3_" + (level % 3 + 1) + "_0" } }
			};
		}
	}
}
