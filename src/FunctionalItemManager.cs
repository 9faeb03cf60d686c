/*
 * Static registry from item type to the list of live items. Items add themselves in Awake and
 * remove themselves in OnDestroy, raising events that the buttons use to refresh. The scene
 * instance listens for button presses, activates every item of the pressed type and then hides the
 * panel. Reset swaps in an empty dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class FunctionalItemManager : MonoBehaviour 
{
	public static Dictionary<FunctionalItemType, List<FunctionalItem>> 
		FunctionalItems = new Dictionary<FunctionalItemType, List<FunctionalItem>>();
	
	public FunctionalItemPanel	functionalItemPanel;
	
	public static event System.Action<FunctionalItem> OnFunctionalItemRegistered;
	public static event System.Action<FunctionalItem> OnFunctionalItemRemoved;
	
	void Awake()
	{
		addListeners();
	}
	
	private void removeListeners()
	{
		FunctionalItemBtn.OnPressed -= OnFunctionalItemBtnPressed;
	}
	
	private void addListeners()
	{
		FunctionalItemBtn.OnPressed += OnFunctionalItemBtnPressed;
	}
	
	public static void Reset()
	{
		FunctionalItems = new Dictionary<FunctionalItemType, List<FunctionalItem>>();
	}
	
	// can have multiple
	public static void RegisterFunctionalItem(FunctionalItem item)
	{
		// Lists are created on first use. A duplicate item is not added again, but the registered
		// event is still raised.
		if (!FunctionalItems.ContainsKey(item.itemType))
		{
			FunctionalItems.Add(item.itemType, new List<FunctionalItem>());
		}
		
		if (!FunctionalItems[item.itemType].Contains(item))
		{
			FunctionalItems[item.itemType].Add(item);
		}
		
		if (OnFunctionalItemRegistered != null)
		{
			OnFunctionalItemRegistered(item);
		}
	}
	
	public static void RemoveFunctionalItem(FunctionalItem item)
	{
		// Keys are never removed, so a type whose items have all gone keeps an empty list.
		// GetFunctionalItems then returns that empty list rather than null.
		if (!FunctionalItems.ContainsKey(item.itemType))
		{
			Debug.LogWarning("Function Item Sys: No such item is registered");
			return;			
		}

		if (FunctionalItems[item.itemType].Contains(item))
		{
			FunctionalItems[item.itemType].Remove(item);
			
			if (OnFunctionalItemRemoved != null)
			{
				OnFunctionalItemRemoved(item);
			}
		}
		else
		{
			Debug.LogWarning("Function Item Sys: No such item is registered");
		}
	}
	
	public static List<FunctionalItem> GetFunctionalItems(FunctionalItemType itemType)
	{
		if (!FunctionalItems.ContainsKey(itemType))
		{
			Debug.Log("No functional item with type: " + itemType+" is registered");
			return null;			
		}
		
		return FunctionalItems[itemType];
	}

	public static FunctionalItem GetFunctionalItem(FunctionalItemType itemType)
	{
		List<FunctionalItem> items = GetFunctionalItems(itemType);
		if (items != null && items.Count > 0)
		{
			return items[0];
		}
		return null;
	}
	
	public static void UseFunctionalItems(FunctionalItemType itemType)
	{
		List<FunctionalItem> items = GetFunctionalItems(itemType);
		// An empty list still logs the event and plays the sound, with nothing activated.
		if (items != null)
		{
			FlurryController.LogEvent("Functional Items - Panel Use", "Item", itemType.ToString());
			// activate itself skips items that are not Ready.
			foreach (FunctionalItem item in items)
			{
				item.activate();
			}
			
			AudioController.PlayOneShot(19);
		}
	}
	
	private void OnFunctionalItemBtnPressed(FunctionalItemType itemType)
	{
		FlurryController.LogEvent("Clicked Functional Item Button", "Item Type", itemType.ToString());
		UseFunctionalItems(itemType);
		
		functionalItemPanel.enable(false);
	}
	
	void OnDestroy()
	{
		removeListeners();
	}
}
