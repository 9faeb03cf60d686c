using UnityEngine;

/// <summary>
/// Plain data record for an item's placement category.
/// </summary>
public class CategoryData
{
	// should not override this system
	public string		categoryIndex;
	
	public bool			occupyGrid;
	public bool			isRotatable;
	
	public string		gridSystemID;
}
