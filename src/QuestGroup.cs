/*
 * Serializable named set of quest types; membership is an exact string match in questTypes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QuestGroup
{
	public string ID;

	public List<string> questTypes;

	#region Methods

	public bool isQuestTypeInGroup(string questType)
	{
		return questTypes.Contains(questType);
	}

	#endregion
}
