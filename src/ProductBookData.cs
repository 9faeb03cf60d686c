/*
 * Data pairing a product book type with its available category keys.
 */
using UnityEngine;

public class ProductBookData {
	public string productBookType;
	public string[] productAvailableCategory;

}
