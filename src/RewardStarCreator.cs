/*
 * Spawns a reward star from a prefab, pushes it upward with physics and starts it.
 */
using UnityEngine;

public class RewardStarCreator : MonoBehaviour{
	public static string expStarPath = "prefabs/visual/expStar";
	
	public static void CreateRewardStar(Vector3 v)
	{
		CreateRewardStar(v, null);
	}
	
	public static void CreateRewardStar(Vector3 v, ProductLifeCycle productLifeCycle)
	{
		GameObject g = (GameObject)Instantiate(Resources.Load (expStarPath));
		g.transform.position = v;
		
		ProductProgressCompleteRewardStar pr = g.GetComponent<ProductProgressCompleteRewardStar>();
		
		// Without a life cycle, the star's experience event is switched off.
		if (productLifeCycle)
		{
			pr.productLifeCycle = productLifeCycle;
		}
		else
		{
			pr.eventForGetExp = false;
		}
		
		// The integer Range excludes its maximum, so x and z fall in 50..99 beside a fixed upward
		// 500.
		int x = Random.Range(50, 100);
		int y = 500;
		int z = Random.Range(50, 100);
		Vector3 vv = new Vector3(x,y,z);
		g.rigidbody.AddForce(vv);
		pr.initStar();
	}
}
