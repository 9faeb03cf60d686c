/*
 * Pairs one challenge category with its trophy full IDs, serializable for Unity inspector lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChallengeTrophyData {
	
	public ChallengeCategory challengeCategory;
	public List<string> trophyFullIDs;
	
}
