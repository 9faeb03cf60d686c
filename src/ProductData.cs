using UnityEngine;

//每种菜品的额外数据.
public class ProductData : MonoBehaviour {
	
	//菜品名
	public string name;
	
	
}
