/*
 * Plain data record, not a component, pairing a category and item index with a row, column and
 * angle vector.
 */
using UnityEngine;

public class ParkingItemData {
	
	public string categoryIndex = null;
	public string itemIndex = null;
	public int row;
	public int col;
	public Vector3 angle;
}
