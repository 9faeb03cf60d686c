/*
 * Item record whose name is used as a localization key, resolved per sheet through Language.Get.
 */
using UnityEngine;

public class ItemGenericData
{
	public string categoryIndex;
	public string itemIndex;
	
	public string name;
	public string description;
	public string assetPath;
	public string thumbnailPath;
		
	public string getLocalizedName(string sheetName)
	{
		return Language.Get(name, sheetName);
	}
}
