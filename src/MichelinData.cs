/*
 * Holds the trophy IDs and per-category trophy data that MichelinController assembles.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MichelinData {
	
	public List<string> trophyFullIDs;
	public Dictionary<ChallengeCategory, ChallengeTrophyData> challengeTrophies;
	
}
