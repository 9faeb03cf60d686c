/*
 * Holds the two text meshes that make up a product book category title.
 */
using UnityEngine;

public class ProductBookCategoryTitle : MonoBehaviour {
	
	public TextMesh categoryTitle;
	public TextMesh categoryTitleBg;
	
}
