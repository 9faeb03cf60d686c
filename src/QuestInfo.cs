using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuestInfo : IComparable
{
	public string ID;

	/// <summary>
	/// Type of the quest, for categorizing the quests.
	/// </summary>
	public string type;

	/// <summary>
	/// Sub type of the quest, for category the progressing and target ID, e.g. pass on island, progress increase, target ID is Phuket
	/// </summary>
	public string subType;

	public string targetID;

	/// <summary>
	/// No. of completion to make ths quest complete,  default is 1.
	/// </summary>
	public int totalSteps = 1;

	public int minLV;

	public int maxLV;

	public string desc;

	public List<RewardData> rewards;

	/// <summary>
	/// Some quest can not be completed more than once, like learn a skill
	/// </summary>
	public bool canBeCompletedOnceOnly;

	public bool isPresetActive;

	/// <summary>
	/// If quest is to be displayed in order, this ID inidcating the required ordering
	/// </summary>
	public int order = -1;

	#region Methods

	#region IComparable implementation

	/// <summary>
	/// Orders quest infos by ID alone, with null sorting first; other fields do not take part.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return 1;
		}
		else
		{
			if(string.Compare(((QuestInfo)obj).ID, ID) > 0)
			{
				return - 1;
			}
			else if(string.Compare(((QuestInfo)obj).ID, ID) == 0)
			{
				return 0;
			}
			else
			{
				return 1;
			}

		}	
		
	}

	#endregion

	/// <summary>
	/// The text is looked up by quest ID in the "Quest" section, not taken from desc.
	/// </summary>
	public string localizedDesc
	{
		get
		{
			return Language.Get(ID, "Quest");
		}
	}

	#endregion
}
