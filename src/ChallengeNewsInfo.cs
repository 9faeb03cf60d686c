/*
 * Serializable display records for news: each news type's title, descriptions, level icon paths
 * and tip; titles for random news; and named backgrounds.
 */
using System;

[Serializable]
public class ChallengeNewsDisplayInfo
{
	public ChallengeNewsType challengeNewsType;

	public string title;

	public string[] desc;

	public string[] levelIconPath;

	public string tips;
}

[Serializable]
public class RandomNewsInfo
{
	public RandomNewsType randomNewsType;

	public string title;
}

[Serializable]
public class NewsValueInfo
{
	public string name;

	public string background;
}
