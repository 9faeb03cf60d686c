/*
 * Stages the challenge-game scene. Awake indexes each inspector ChallengeSceneSetting by its
 * challenge type ID, and the public methods look that ID up to place the player and opponent, hand
 * out props, spawn the boost effect and play win or lose effects. A static instance lets
 * GetMunerisMsg reach the scene from elsewhere. On resume, and through that static call, it asks
 * Muneris for messages when the current player is the shop, and the reply calls getVenderPoints by
 * name to credit premium coins and show a dialog. Extra controllers destroy themselves, so only
 * one is kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeGameController : MonoBehaviour
{
	[Serializable]
	public class ChallengeSceneSetting
	{
		public string challengeTypeID;

		public Transform pt_player;

		public Transform pt_opponent;

		public GameObject p_charProp;

		public GameObject effect_boost;
	}

	public ChallengeSystemViewController challengeSystemViewController;

	public ChallengeGameController.ChallengeSceneSetting[] challengeSceneSettings;

	/// <summary>
	/// Filled in Awake; if two settings share an ID, the later one wins. Methods that take a type
	/// ID index this directly, so an unknown ID throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, ChallengeGameController.ChallengeSceneSetting> _challengeSceneSettings = new Dictionary<string, ChallengeGameController.ChallengeSceneSetting>();

	public Animation ani_cam;

	public ParticleSystem particle_win;

	public ParticleSystem particle_lose;

	public GameObject effect_win;

	public GameObject effect_lose;

	/// <summary>
	/// Holds only the boost effect most recently made by createBoostEffect.
	/// </summary>
	private GameObject _boostEffect;

	private static ChallengeGameController _Instance;

	private void Awake()
	{
		// FindObjectsOfType counts this object too, so a count above one means a duplicate; the
		// newcomer is destroyed before it can replace _Instance.
		if (UnityEngine.Object.FindObjectsOfType(typeof(ChallengeGameController)).Length > 1)
		{
			UnityEngine.Debug.LogWarning("More than 1 Challenge Game Controller");
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		ChallengeGameController._Instance = this;
		ChallengeGameController.ChallengeSceneSetting[] array = this.challengeSceneSettings;
		for (int i = 0; i < array.Length; i++)
		{
			ChallengeGameController.ChallengeSceneSetting challengeSceneSetting = array[i];
			this._challengeSceneSettings[challengeSceneSetting.challengeTypeID] = challengeSceneSetting;
		}
	}

	private void OnApplicationPause(bool b)
	{
		// b is false when the application resumes, so messages are checked again each time it
		// returns to the foreground.
		if (!b)
		{
			UnityEngine.Debug.Log("Challenge game finish application Pause");
			this.getMunerisMsg();
		}
	}

	public void setCharactersPosition(Transform player, Transform opponent, string challengeTypeID)
	{
		// Each character is reparented under its scene anchor, then takes the anchor's world
		// position and rotation, with its scale reset to one.
		player.parent = this._challengeSceneSettings[challengeTypeID].pt_player;
		player.position = this._challengeSceneSettings[challengeTypeID].pt_player.position;
		player.eulerAngles = this._challengeSceneSettings[challengeTypeID].pt_player.eulerAngles;
		player.localScale = Vector3.one;
		opponent.parent = this._challengeSceneSettings[challengeTypeID].pt_opponent;
		opponent.position = this._challengeSceneSettings[challengeTypeID].pt_opponent.position;
		opponent.eulerAngles = this._challengeSceneSettings[challengeTypeID].pt_opponent.eulerAngles;
		opponent.localScale = Vector3.one;
	}

	public void setCharactersProps(ChallengeStaff[] staffs, string challengeGameTypeID)
	{
		// A setting without a prop prefab leaves the staff empty-handed; otherwise each staff gets
		// its own copy at its grab point, kept in propHolding so removeCharactersProps can find
		// it.
		if (this._challengeSceneSettings[challengeGameTypeID].p_charProp != null)
		{
			ChallengeStaff[] array = staffs;
			for (int i = 0; i < array.Length; i++)
			{
				ChallengeStaff challengeStaff = array[i];
				GameObject gameObject = UnityEngine.Object.Instantiate(this._challengeSceneSettings[challengeGameTypeID].p_charProp) as GameObject;
				challengeStaff.propHolding = gameObject;
				gameObject.transform.parent = challengeStaff.pt_grab.transform;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localEulerAngles = Vector3.zero;
			}
		}
	}

	public void removeCharactersProps(ChallengeStaff[] staffs)
	{
		ChallengeStaff[] array = staffs;
		for (int i = 0; i < array.Length; i++)
		{
			ChallengeStaff challengeStaff = array[i];
			// Staff that hold no prop are skipped.
			if (challengeStaff.propHolding != null)
			{
				UnityEngine.Object.Destroy(challengeStaff.propHolding);
			}
		}
	}

	public void createBoostEffect(string challengeGameTypeID)
	{
		this._boostEffect = (UnityEngine.Object.Instantiate(this._challengeSceneSettings[challengeGameTypeID].effect_boost) as GameObject);
		this._boostEffect.transform.parent = this._challengeSceneSettings[challengeGameTypeID].pt_player;
		this._boostEffect.transform.localPosition = Vector3.zero;
		this._boostEffect.transform.localEulerAngles = Vector3.zero;
	}

	public void removeBoostEffect()
	{
		// Only stops the particle systems; the effect object itself stays in the scene.
		if (this._boostEffect != null)
		{
			ParticleSystem[] componentsInChildren = this._boostEffect.GetComponentsInChildren<ParticleSystem>();
			ParticleSystem[] array = componentsInChildren;
			for (int i = 0; i < array.Length; i++)
			{
				ParticleSystem particleSystem = array[i];
				particleSystem.Stop();
			}
		}
	}

	public void setCharPropList(ChallengeStaff staff, Transform attachedTo, List<SimpleItemData> items, float firstSpawnAfter, float interval, float destroyAfter)
	{
		for (int i = 0; i < items.Count; i++)
		{
			// Spawns are staggered: item i appears at firstSpawnAfter + interval * i seconds, so
			// firstSpawnAfter 1 and interval 0.5 give 1, 1.5 and 2 for three items. Each item is
			// destroyed destroyAfter seconds after its own spawn.
			base.StartCoroutine(this.genCharProp(staff, attachedTo, items[i], firstSpawnAfter + interval * (float)i, destroyAfter));
		}
	}

	private IEnumerator genCharProp(ChallengeStaff staff, Transform attachedTo, SimpleItemData item, float spawnAfter, float destroyAfter)
	{
		yield return new WaitForSeconds(spawnAfter);
		GameObject spawned = GameController.Instantiate(item.categoryIndex, item.itemIndex);
		spawned.transform.parent = attachedTo;
		// This sets world rotation, so the fixed 135-degree yaw does not depend on the parent's
		// rotation.
		spawned.transform.eulerAngles = new Vector3(0f, 135f, 0f);
		spawned.transform.localPosition = Vector3.zero;
		yield return new WaitForSeconds(destroyAfter);
		UnityEngine.Object.Destroy(spawned);
		yield break;
	}

	public void animateCamera()
	{
		this.ani_cam.Play();
	}

	public void showWinEffect()
	{
		this.particle_win.Play();
		this.effect_win.SetActiveRecursively(true);
	}

	public void showLoseEffect()
	{
		this.particle_lose.Play();
		this.effect_lose.SetActiveRecursively(true);
	}

	public static void GetMunerisMsg()
	{
		if (ChallengeGameController._Instance != null)
		{
			ChallengeGameController._Instance.getMunerisMsg();
		}
	}

	private void getMunerisMsg()
	{
		if (GameData.IsCurrentPlayerShop())
		{
			UnityEngine.Debug.Log("Challenge Game - Get Messages -");
			// Asks with a one-element array of the default MessageType; the delegate routes any
			// reply to this object's getVenderPoints method by name.
			Muneris.CheckMessages(new Muneris.MessageType[1], new MunerisMessageDelegate(base.gameObject, "getVenderPoints"));
		}
	}

	public void getVenderPoints(int amount)
	{
		UnityEngine.Debug.Log("challenge game scene add points");
		if (GameData.IsCurrentPlayerShop())
		{
			// Credits the amount, hides the loading page and shows the amount with the premium
			// currency name.
			GameController.AddCoins(CurrencyType.PremiumCoin, amount);
			UnityEngine.Debug.Log("challenge game scene is host player add points");
			this.challengeSystemViewController.enableLoadingPage(false);
			this.challengeSystemViewController.enableMsgDialog(true, string.Concat(new object[]
			{
				Language.Get("STORE_EARNED_SOME_MONEY"),
				":\n ",
				amount,
				" ",
				Language.Get(CurrentPlatformSetting.premiumPointNameID)
			}));
		}
	}
}
