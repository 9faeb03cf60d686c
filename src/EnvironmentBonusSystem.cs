/*
 * Shows a one-time gift object that grants premium coins when tapped. Start removes the gift if
 * the saved bonus count has already reached underNumToGetBonus. clickedActive plays a sound,
 * grants bonusGift coins with an effect, saves the raised count, removes the gift, and removes the
 * particle after giftAfterActiveStayTime seconds.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentBonusSystem : MonoBehaviour {
	public GameObject giftObj;
	public GameObject particleObj;
	public float giftAfterActiveStayTime = 2;
	public int bonusGift = 30;
	public int underNumToGetBonus = 1;
	
	public string effect = "particle/event/particle_gift";
	// Use this for initialization
	public void Start () {
		checkDisplayBonus();
	}
	
	public void checkDisplayBonus(){
		if(GameData.GameStatisticsDatas.numOfGetBonus>=underNumToGetBonus){
			destoryBonusGiftObj();
		}
	}
	
	public void clickedActive(){
		AudioController.PlayOneShot(0);
		// createBonusIcon must run before destoryBonusGiftObj, because it reads the gift's
		// position and grants nothing once the gift is gone.
		createBonusIcon();
		GameData.GameStatisticsDatas.numOfGetBonus++;
		GameData.SaveGameStatisticsData();
		destoryBonusGiftObj();
		StartCoroutine(destoryParticle());
		
	}
	
	public IEnumerator destoryParticle(){
		yield return new WaitForSeconds(giftAfterActiveStayTime);
		destoryParticleObj();
	}
	
	public void destoryBonusGiftObj(){
		if(giftObj!=null){
			Destroy(giftObj);
		}
	}
	
	public void destoryParticleObj(){
		if(particleObj!=null){
			Destroy(particleObj);
		}
	}
	
	public void createBonusIcon(){
		if(giftObj!=null){
			RecieveAndSpendCoinEffController.CreateGainPremiumCoinsEff(giftObj.transform.position,bonusGift);
			GameController.AddCoins(CurrencyType.PremiumCoin,bonusGift);
			particleObj = (GameObject)Instantiate(Resources.Load(effect));
			particleObj.transform.position = giftObj.gameObject.transform.position;
		}
	}
}
