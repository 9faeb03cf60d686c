/*
 * Component that copies an item's display fields from GameData for a category and item index. If
 * the lookup returns null, the indices are still set but the other fields keep their earlier
 * values.
 */
using UnityEngine;

public class ItemData : MonoBehaviour 
{
	public string categoryIndex;
	public string itemIndex;
	
	public string name;
	public string description;
	public string assetPath;
	public string thumbnailPath;
		
	public void init(string categoryIndex, string itemIndex)
	{
		this.categoryIndex = categoryIndex;
		this.itemIndex = itemIndex;
		
		ItemGenericData data = GameData.GetItemGenericData(categoryIndex, itemIndex);
		
		if(data!=null)
		{
			this.name = data.name;
			this.description = data.description; 
			this.assetPath = data.assetPath;
			this.thumbnailPath = data.thumbnailPath;
		}
	}
}
