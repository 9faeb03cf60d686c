/*
 * Scene singleton that builds MichelinData from inspector lists and tracks how the overall level
 * changes during a challenge. The overall level is the minimum of the Env, Product and Staff
 * challenge levels. onWillStartChallenge snapshots that level and zeroes the difference. Each
 * category level change then recomputes the difference from the snapshot, which
 * getUpgradeDiffFromLastChallenge returns. Listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MichelinController : MonoBehaviour {
	
	private static MichelinController _sharedInstance;
	public static MichelinController sharedInstance { get { return _sharedInstance; } }
	
	private MichelinData _michelinData = new MichelinData();
	private Dictionary< ChallengeCategory, ChallengeTrophyData> _challengeTrophiesMaps = new Dictionary<ChallengeCategory, ChallengeTrophyData>();
	
	private int _beforeChallengeLevel;
	private int _levelDifferenceFromLastChallenge;
	
	public List<string> trophyFullIDs;
	public List<ChallengeTrophyData> challengeTrophyData;
	
	void Awake() {
		// A duplicate logs, then returns without claiming the singleton or subscribing. Its
		// OnDestroy removal of handlers it never added has no effect on C# events.
		if (FindObjectsOfType(typeof(MichelinController)).Length > 1) {
			Debug.LogError("! More than MichelinController instance");
			return;
		}
				
		_sharedInstance = this;
		
		load();
		addListeners();
	}

	void load() {
		// A repeated category keeps the first entry and logs a warning.
		for (int i = 0; i < challengeTrophyData.Count; ++i) {
			if (!_challengeTrophiesMaps.ContainsKey(challengeTrophyData[i].challengeCategory)) {
				_challengeTrophiesMaps.Add(challengeTrophyData[i].challengeCategory, challengeTrophyData[i]);
			}
			else {
				Debug.LogWarning("Challenge trophies Map doubled");	
			}
		}
		
		// MichelinData holds references to this list and dictionary, so later changes to them show
		// through it.
		_michelinData.trophyFullIDs = trophyFullIDs;
		_michelinData.challengeTrophies = _challengeTrophiesMaps;
	}
	
	void OnDestroy() {
		removeListeners();
	}
	
	void addListeners() {
		ChallengeSystemController.OnChallengeCategoryLevelChanged += onChallengeCategoryLevelChanged;
		ChallengeSystemController.OnWillStartChallenge += onWillStartChallenge;
	}
	
	void removeListeners() {
		ChallengeSystemController.OnChallengeCategoryLevelChanged -= onChallengeCategoryLevelChanged;
		ChallengeSystemController.OnWillStartChallenge -= onWillStartChallenge;
	}
	
	void onChallengeCategoryLevelChanged( int newLevel ) {
		// newLevel is not used; the minimum is recomputed instead. For example, a snapshot of 3
		// with levels now at 4, 5 and 4 gives a minimum of 4 and a difference of 1.
		_levelDifferenceFromLastChallenge = getLevel() - _beforeChallengeLevel;
	}
	
	void onWillStartChallenge() {
		_levelDifferenceFromLastChallenge = 0;
		_beforeChallengeLevel = getLevel();
	}
	
	public int getUpgradeDiffFromLastChallenge() {
		return _levelDifferenceFromLastChallenge;	
	}
	
	public int getLevel( ) {
		Dictionary<ChallengeCategory, int> levelsByCategory = new Dictionary<ChallengeCategory, int>();
		levelsByCategory[ChallengeCategory.Env] = ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Env);
		levelsByCategory[ChallengeCategory.Product] = ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Product);
		levelsByCategory[ChallengeCategory.Staff] = ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Staff);
		
		// Starting bound for the minimum, lowered by any category level below it.
		int levelMin = 99999;
		foreach(KeyValuePair<ChallengeCategory, int> keyValue in levelsByCategory) {
			if(keyValue.Value < levelMin) {
				levelMin = keyValue.Value;
			}
		}
		
		return levelMin;
	}
	
	public MichelinData getMichelinData() {
		return _michelinData;
	}
}
