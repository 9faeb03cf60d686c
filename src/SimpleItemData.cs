/*
 * Serializable pair of category and item indices naming one item.
 */
using UnityEngine;

[System.Serializable]
public class SimpleItemData
{
	public string categoryIndex;
	public string itemIndex;
}
