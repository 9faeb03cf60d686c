/*
 * Functional item that grows and enables a reward magnet while active. On deactivation it shrinks
 * the magnet and saves player data and statistics. Each frame it picks its animation from the
 * status.
 */
using UnityEngine;

public class MagneticHelper : FunctionalItem 
{
	public RewardMagnet	rewardMagnet;
	
	void Start()
	{
		// This puts the item in the Ready state with the magnet off, and it also runs the save.
		deactivate();
	}

	public override void activateAction()
	{
		rewardMagnet.activate(true);
	}
	
	public override void deactivateAction()
	{
		rewardMagnet.activate(false);
		
		GameController.SavePlayerData();
		GameData.SaveGameStatisticsData();
	}
	
	void Update()
	{
		switch (_status)
		{
		case FunctionalItemStatus.InActivation:
			animation.CrossFade("active0");
			break;
		case FunctionalItemStatus.Ready:
			animation.CrossFade("idle");
			break;
		}
	}
}
