/*
 * Two editor context-menu commands work on the inspector-assigned quests array: one sorts it in
 * place, the other collects it into an ID-keyed dictionary and writes that as XML to the
 * configured path.
 */
using System;
using System.IO;

using UnityEngine;

public class GenDefaultQuestFile : MonoBehaviour
{
	
	public Quest[] quests;
	
	
	public string defaultResDataPath = "Assets/Resources/XML/DefaultQuestsData.xml";
	
	
	[ContextMenu("Sort Quests")]
	void sort()
	{
		// Array.Sort uses Quest's own comparison, so Quest must implement IComparable or this
		// throws.
		Array.Sort(quests);
	}
	
	/// <summary>
	/// Editor-only export. A duplicate ID is logged, and the later entry replaces the earlier one.
	/// </summary>
	[ContextMenu("Generate Default Quest File")]
	void genDefault()
	{
		SerializableDictionary<string, Quest> defaultQuestDictionary = new SerializableDictionary<string, Quest>();
		
		foreach (Quest q in quests)
		{
			if (defaultQuestDictionary.ContainsKey(q.ID))
			{
				Debug.LogWarning("Alert. Same Quest ID: " + q.ID);
			}
			defaultQuestDictionary[q.ID] = q;
		}
		
		
		if (!File.Exists(defaultResDataPath))
		{
			// The stream returned by File.Create is closed at once so its file handle is released
			// before the serializer writes.
			File.Create(defaultResDataPath).Close();
		}
		
		XMLSerializer_Backup.SerializeObject(defaultQuestDictionary, defaultResDataPath, false);
	}
}
