/*
 * Editor context-menu tool that writes the inspector's QuestInfo array to XML at
 * defaultResDataPath, keyed by ID, creating the file if absent; a separate menu item sorts the
 * array in place first.
 */
using System;
using System.IO;

using UnityEngine;

public class GenDefaultQuestInfoFile : MonoBehaviour
{
	
	public QuestInfo[] questInfos;
	
	
	public string defaultResDataPath = "Assets/Resources/XML/DefaultQuestInfoData.xml";
	
	
	[ContextMenu("Sort QuestsWithInfo")]
	void sort()
	{
		Array.Sort(questInfos);
	}
	
	[ContextMenu("Generate DefaultQuestInfo File")]
	void genDefault()
	{
		
		SerializableDictionary<string, QuestInfo> DefaultQuestInfoDictionary = new SerializableDictionary<string, QuestInfo>();
		
		foreach (QuestInfo qi in questInfos)
		{
			// Unlike the quest export, a duplicate ID here throws on Add, and no file is written.
			DefaultQuestInfoDictionary.Add(qi.ID, qi);
		}
		
		
		if (!File.Exists(defaultResDataPath))
		{
			// File.Create returns an open stream, so closing it releases the file before the
			// serializer writes to it.
			File.Create(defaultResDataPath).Close();
		}
		
		XMLSerializer_Backup.SerializeObject(DefaultQuestInfoDictionary, defaultResDataPath, false);
	}
}
