/*
 * Drives the quest dialog panel. It subscribes to QuestSystem's static events in Start and
 * unsubscribes in OnDestroy. The active quests are sorted into one slot per quest group and drawn
 * into the quest bars. A completion event opens the complete dialog. The refresh button checks
 * coins, asks for confirmation, spends the coins, refreshes the quests and redraws the bars. The
 * static _Instance set in Awake serves OpenQuest and the static confirm callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestDialogViewController : MonoBehaviour
{
	public List<QuestViewController> displayQuestBar = new List<QuestViewController>();
	public QuestViewController displayCompleteQuest;

	/// <summary>
	/// The slot index is the quest group's position from QuestSystem.GetQuestGroupOrder. A slot is
	/// null when no active quest falls in that group.
	/// </summary>
	private Quest[] currentQuest;

	private int refreshPrice = 1000;

	public TextMesh refreshPriceText;

	private static QuestDialogViewController _Instance;

	#region UNITY_METHODS

	void Awake()
	{
		// Extra copies destroy themselves, so _Instance stays on the first controller.
		if (FindObjectsOfType(typeof(QuestDialogViewController)).Length > 1)
		{
			Debug.LogWarning("More than 1 QuestDialogViewController");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
	}

	void Start()
	{
		addListnerer();
		getCurrentQuest();
	}

	void OnDestroy()
	{
		removeListener();
	}

	#endregion

	#region EVENT_LISTENER

	private void addListnerer()
	{
		QuestSystem.OnActiveQuestsUpdated += onActiveQuestsUpdated;
		QuestSystem.OnQuestCompleted += onQuestCompleted;
		QuestSystem.OnQuestProgressAdvanced += onQuestPorgressAdvanced;
	}

	private void removeListener()
	{
		QuestSystem.OnActiveQuestsUpdated -= onActiveQuestsUpdated;
		QuestSystem.OnQuestCompleted -= onQuestCompleted;
		QuestSystem.OnQuestProgressAdvanced -= onQuestPorgressAdvanced;
	}

	private void onActiveQuestsUpdated(SerializableDictionary<string, Quest> q)
	{
		getCurrentQuest();
	}

	private void onQuestCompleted(Quest q)
	{
		openQuestCompleteDialog(q);
	}

	private void onQuestPorgressAdvanced(Quest q)
	{
		getCurrentQuest();
	}

	#endregion

	private void getCurrentQuest()
	{
		SerializableDictionary<string, Quest> questList = QuestSystem.GetActiveQuests();
		if(questList != null)
		{
			// The array is rebuilt on every call, so quests that are no longer active drop out. If
			// two active quests share a group, the one enumerated later overwrites the earlier.
			currentQuest = new Quest[3];
			foreach(KeyValuePair<string, Quest> q in questList)
			{
				int group = QuestSystem.GetQuestGroupOrder(q.Value.questInfo.type);
				// -1 means the quest type is in no group, and that quest is not shown.
				if(group >= 0)
					currentQuest[group] = q.Value;
			}
		}
	}

	#region Btn events

	public void clickedBtn(QuestBtnType qbt)
	{
		switch(qbt)
		{
		case QuestBtnType.CloseQuestDialog:
			closeQuestDialog();
			break;
		case QuestBtnType.CloseQuestCompleteDialog:
			closeQuestCompleteDialog();
			break;
		case QuestBtnType.RefreshQuest:
			refreshQuest();
			break;
		}
	}

	public static void OpenQuest()
	{
		_Instance.openQuestDialog();
	}
	#endregion

	#region Open/Close Quest Dialog

	public void openQuestDialog()
	{
		GameController.ShowManagePanel(GameDialogPanelType.QuestDialog);
		getCurrentQuest();
		updateQuestInfo();

		refreshPriceText.text = refreshPrice.ToString();
	}

	private void closeQuestDialog()
	{
		GameController.CloseManagePanel(GameDialogPanelType.QuestDialog);
	}
	#endregion

	private void updateQuestInfo()
	{
		for(int i = 0; i < displayQuestBar.Count; i++)
		{
			// Bar i shows slot i. A null slot makes updateQuestInfo return early, leaving that
			// bar's previous text in place.
			displayQuestBar[i].updateQuestInfo(currentQuest[i]);
		}
	}

	#region  Open/Close Quest Complete Dialog

	private void openQuestCompleteDialog(Quest q)
	{
		GameController.ShowManagePanel(GameDialogPanelType.QuestCompleteDialog);
		displayCompleteQuest.updateQuestInfo(q, true);
	}

	private void closeQuestCompleteDialog()
	{
		GameController.CloseManagePanel(GameDialogPanelType.QuestCompleteDialog);
	}
	#endregion

	private void refreshQuest()
	{
		if (GameController.CanSpendCoins(CurrencyType.BasicCoin, refreshPrice))
		{
			// The static confirmRefreshQuest is passed as the Yes callback; it reaches this
			// controller through _Instance.
			GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, Language.Get("STORE_REFRESH_QUESTS"), string.Empty, confirmRefreshQuest, null);
		}
		else
		{
			// diff is the shortfall shown to the player: a price of 1000 with 350 coins gives 650.
			int diff = refreshPrice - GameData.CurrentPlayerData.basicCoins;
			GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, diff);
		}
	}

	public static void confirmRefreshQuest()
	{
		Debug.Log("- confirm refresh -");
		// The order matters: pay, replace the active quests, then rebuild the slots before
		// redrawing the bars.
		GameController.SpendCoins(CurrencyType.BasicCoin, _Instance.refreshPrice);
		QuestSystem.RefleshActiveQuests();
		_Instance.getCurrentQuest();
		_Instance.updateQuestInfo();
	}
}
