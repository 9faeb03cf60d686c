/*
 * Like control shown only in a neighbour's shop. A tap sends the shop's like count plus one, swaps
 * in the liked texture and disables the collider, so the control takes no more taps while this
 * object lasts.
 */
using UnityEngine;

public class LikeButton : MonoBehaviour 
{
	public Texture t_liked;
	public Renderer r_Like;
	
	void Awake()
	{
		if(!GameData.IsNeighbourShop())
		{
			renderer.enabled = false;
			collider.enabled = false;
			r_Like.enabled = false;
		}
	}
	
	void FingerEnd( FingerTouch fingerTouch )
	{
		if(GameData.IsNeighbourShop())
		{
			GameController.LikeNeighbourShop(GameData.CurrentPlayerData.ID, GameData.CurrentPlayerData.numBeingLikes + 1);
			renderer.material.mainTexture = t_liked;
			collider.enabled = false;
		}
	}
}
