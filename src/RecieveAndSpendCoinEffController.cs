/*
 * Spawns floating coin labels. The four public helpers choose the basic or premium prefab and a
 * plus or minus sign. GenerateEff instantiates that prefab at the given position, writes the sign
 * and amount, and pushes it upward. It then starts the label's fade-and-destroy timers through
 * CoinsDisplayInfo.init.
 */
using UnityEngine;

/// <summary>
/// Recieve and spend coin eff controller.
/// </summary>
public class RecieveAndSpendCoinEffController : MonoBehaviour
{
		
		public static string CoinsDisplayPath = "prefabs/visual/coinsDisplay";
		public static string PremiumuCoinsDisplayPath = "prefabs/visual/premiumCoinsDisplay";
	
		public static int YPower = 25;
		
		public static void CreateGainCoinsEff(Vector3 v, int coins)
		{
			
			GenerateEff(Resources.Load(CoinsDisplayPath) as GameObject, v, coins, "+");
	
		}
		
		public static void CreateGainPremiumCoinsEff(Vector3 v, int coins)
		{
			
			GenerateEff(Resources.Load(PremiumuCoinsDisplayPath) as GameObject, v, coins, "+");
	
		}

		public static void CreateSpendCoinsEff(Vector3 v, int coins)
		{
			
			GenerateEff(Resources.Load(CoinsDisplayPath) as GameObject, v, coins, "-");
			
		}

		public static void CreateSpendPremiumCoinsEff(Vector3 v, int coins)
		{

			GenerateEff(Resources.Load(PremiumuCoinsDisplayPath) as GameObject, v, coins, "-");
	
		}
		
		/// <summary>
		/// The prefab needs a CoinsDisplayInfo and a Rigidbody. The upward push is a single
		/// AddForce of YPower (25) along y.
		/// </summary>
		static void GenerateEff(GameObject prefab, Vector3 v, int amount, string sign) {
			
			var go = (GameObject)Instantiate(prefab);
		 	go.transform.position = v;
		 	
		 	var coinsDis = go.GetComponent<CoinsDisplayInfo>();
		 	coinsDis.gainOrSpendIconText.text= sign;
		 	// The sign and amount sit in separate text meshes, so a gain of 30 shows "+" beside
		 	// "30".
		 	coinsDis.coinsText.text = amount.ToString();
			
			var pushForceYV3 = new Vector3(0, YPower, 0);
			 	
		 	go.rigidbody.AddForce(pushForceYV3);
	
		 	coinsDis.init();
			
		}
		
}
