/*
 * Holds the renderer that shows the item icon of a Michelin reward.
 */
using UnityEngine;

public class ChallengeNewsMichelinRewardInfo : MonoBehaviour
{
	public Renderer ren_ItemIcon;
}
