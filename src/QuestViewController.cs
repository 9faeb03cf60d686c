/*
 * Fills one quest bar: a word-wrapped localized description, a progress fraction, and four reward
 * slots for coins, pCoins, exp and item. A slot whose reward type the quest has shows the amount
 * and the enabled background. Otherwise its icon and text are hidden and it gets the disabled
 * background. In the complete dialog the fraction shows total over total, because a repeatable
 * quest's steps are already zero when completion is announced.
 */
using UnityEngine;

public class QuestViewController : MonoBehaviour
{
	public TextMesh descText;
	public TextMesh progressingText;
	public TextMesh coinText;
	public TextMesh pcoinText;
	public TextMesh expText;
	public TextMesh giftText;

	public GameObject coinIcon;
	public GameObject pcoinIcon;
	public GameObject expIcon;
	public GameObject giftIcon;

	public Renderer coinBgRen;
	public Renderer pcoinBgRen;
	public Renderer expBgRen;
	public Renderer giftBgRen;
	public Renderer giftIconRen;

	public Texture enableBg;
	public Texture disableBg;

	#region UI
	public void updateQuestInfo(Quest q)
	{
		updateQuestInfo(q, false);
	}

	public void updateQuestInfo(Quest q, bool isCompleteQuest)
	{
		// A null quest leaves the bar showing whatever it showed before; the dialog passes null
		// for empty group slots.
		if(q == null)
		{
			return;
		}
		// desc
		descText.text = LocalizedTextUtils.WordWrap(q.questInfo.localizedDesc, 20);
		// numCompletedStep/totalStep
		if(isCompleteQuest)
			progressingText.text = q.questInfo.totalSteps + "/" + q.questInfo.totalSteps;
		else
			progressingText.text = q.numCompletedSteps + "/" + q.questInfo.totalSteps;
		// reward
		updateCoinsInfo(q);
		// Each reward slot is handled independently, so a quest can show any mix of the four.
		updatePCoinsInfo(q);
		updateExpInfo(q);
		updateItemInfo(q);
	}

	private void updateCoinsInfo(Quest q)
	{
		if(q.containsRewardType("coins"))
		{
			// The float amount is truncated toward zero: 12.7 shows as "+12". The text is set only
			// when the reward exists; otherwise the old text stays, hidden.
			coinText.text = "+" + ((int)q.getRewardAmount("coins")).ToString();
		}
		coinIcon.SetActiveRecursively(q.containsRewardType("coins"));
		coinText.gameObject.SetActiveRecursively(q.containsRewardType("coins"));
		// Renderer.material gives this renderer its own material instance, so swapping the texture
		// does not affect other bars.
		coinBgRen.material.mainTexture = q.containsRewardType("coins") ? enableBg : disableBg;
	}

	private void updatePCoinsInfo(Quest q)
	{
		if(q.containsRewardType("pCoins"))
		{
			pcoinText.text = "+" + ((int)q.getRewardAmount("pCoins")).ToString();
		}
		pcoinIcon.SetActiveRecursively(q.containsRewardType("pCoins"));
		pcoinText.gameObject.SetActiveRecursively(q.containsRewardType("pCoins"));
		pcoinBgRen.material.mainTexture = q.containsRewardType("pCoins") ? enableBg : disableBg;
	}

	private void updateExpInfo(Quest q)
	{
		if(q.containsRewardType("exp"))
		{
			expText.text = "+" + ((int)q.getRewardAmount("exp")).ToString();
		}
		expIcon.SetActiveRecursively(q.containsRewardType("exp"));
		expText.gameObject.SetActiveRecursively(q.containsRewardType("exp"));
		expBgRen.material.mainTexture = q.containsRewardType("exp") ? enableBg : disableBg;
	}

	private void updateItemInfo(Quest q)
	{
		if(q.containsRewardType("item"))
		{
			giftText.text = "+" + ((int)q.getRewardAmount("item")).ToString();
		}
		giftIcon.SetActiveRecursively(q.containsRewardType("item"));
		giftText.gameObject.SetActiveRecursively(q.containsRewardType("item"));
		giftBgRen.material.mainTexture = q.containsRewardType("item") ? enableBg : disableBg;

		if(q.containsRewardType("item"))
		{
			// The first item reward's additionalInfo is the key into
			// GameData.ItemGenericDataIDMaps, and that entry's thumbnailPath is loaded from
			// Resources.
			Texture t = (Texture)UnityEngine.Resources.Load(GameData.ItemGenericDataIDMaps[q.getTargetReward("item").additionalInfo].thumbnailPath);
			if(t)
			{
				giftIconRen.material.mainTexture = t;
			}
			else
			{
				// When the texture is missing, the icon keeps its previous texture.
				Debug.Log("No item texture for quest: " + q.ID);
			}
		}
	}
	#endregion

}
