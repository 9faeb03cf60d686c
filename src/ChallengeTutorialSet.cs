/*
 * Serializable inspector settings for one challenge tutorial: type, sentences, spawn transform,
 * page path and save name.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeTutorialSet {


	public ChallengeTutorialType challengeTutorialType;
	public string[] tutorialSentence;

	public Transform tran_genPosition;

	public string tutorialPagePath;
	public string saveName;
}
