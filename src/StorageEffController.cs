/*
 * Spawns the storage effect prefab at a position and gives it one upward push of 25. It then
 * starts its timed fade and removal through StorageEffInfo.init.
 */
using UnityEngine;

/// <summary>
/// Storage eff controller.
/// </summary>
public class StorageEffController:MonoBehaviour
{
		
		public static string StorageDisplayPath = "prefabs/visual/StoreEff";
	
		public static int YPower = 25;
	
		public static void CreateStoreEff (Vector3 v)
		{
		 	var go = (GameObject)Instantiate(Resources.Load(StorageDisplayPath));
		 	go.transform.position = v;
		 	
		 	var coinsDis = go.GetComponent<StorageEffInfo>();
			
			var pushForceYV3 = new Vector3(0, YPower, 0);
			 	
		 	go.rigidbody.AddForce(pushForceYV3);
	
		 	coinsDis.init();
		}
		
}
