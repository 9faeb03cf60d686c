/*
 * Serializable data for a challenge type and for a target, whose challengeTypeID the long-term
 * page compares against staff IDs.
 */
using UnityEngine;
using System;

[Serializable]
public class ChallengeType
{
	public string ID;
	public string[] names;
	public string[] thumbnailPaths;
	public string bannerPath;
	public ChallengeCategory category;
}

[Serializable]
public class ChallengeTarget
{
	public string challengeTypeID;
	public string thumbnailPath;
}
