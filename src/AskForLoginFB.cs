/*
 * Gives a one-time premium-coin reward for logging in to the social network, and prompts the
 * player to log in once they reach a level threshold. In Awake it subscribes to level-up and
 * login-success events, unless the reward was already claimed. It then pays out at once if the
 * prompt was shown earlier and the player is already logged in. The prompt-shown and
 * reward-claimed flags live in GameData statistics and are saved after each change, so the prompt
 * opens once and the reward is paid once.
 */
using System;
using UnityEngine;

public class AskForLoginFB : MonoBehaviour
{
	/// <summary>
	/// A level-up to this value or higher opens the prompt, but only while the prompt-shown flag is
	/// still false.
	/// </summary>
	public int askForLoginLv = 6;

	private void Awake()
	{
		this.addListener();
		this.checkForFBReward();
	}

	private void checkForFBReward()
	{
		// Covers logins that happen outside this object: the reward is paid at startup only if the
		// prompt was shown before, the reward is unclaimed and the player is already logged in.
		if (!GameData.GameStatisticsDatas.isOpendLoginFBDialog)
		{
			return;
		}
		if (GameData.GameStatisticsDatas.getLoginFBGetReward)
		{
			return;
		}
		if (SocialNetworkingController.IsLoggedIn())
		{
			this.onSuccessedLogin();
		}
	}

	private void addListener()
	{
		// Once the reward is claimed, no listeners are added; removeListener still runs on
		// destroy, and removing a handler that was never added does nothing.
		if (GameData.GameStatisticsDatas.getLoginFBGetReward)
		{
			return;
		}
		GameController.OnFinishLevelUp += new Action<int>(this.onLevelUp);
		SocialNetworkingController.OnSuccessedLogin += new Action(this.onSuccessedLogin);
	}

	private void removeListener()
	{
		GameController.OnFinishLevelUp -= new Action<int>(this.onLevelUp);
		SocialNetworkingController.OnSuccessedLogin -= new Action(this.onSuccessedLogin);
	}

	private void OnDestroy()
	{
		this.removeListener();
	}

	private void onLevelUp(int i)
	{
		if (i >= this.askForLoginLv && !GameData.GameStatisticsDatas.isOpendLoginFBDialog)
		{
			AskForLoginFB.OpenAskForLoginFBDialog();
		}
	}

	private void onSuccessedLogin()
	{
		if (GameData.GameStatisticsDatas.getLoginFBGetReward)
		{
			return;
		}
		// Shows thanks, closes the prompt and credits 30 premium coins, then sets and saves the
		// claimed flag so any later login returns early.
		GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("THANKYOU") + "!" + Language.Get("STORE_REWARDED") + " 30 " + Language.Get(CurrentPlatformSetting.premiumPointNameID) + "! ");
		GameController.CloseManagePanel(GameDialogPanelType.AskForLoginFacebook);
		GameController.AddCoins(CurrencyType.PremiumCoin, 30);
		GameData.GameStatisticsDatas.getLoginFBGetReward = true;
		GameData.SaveGameStatisticsData();
	}

	public static void OpenAskForLoginFBDialog()
	{
		FlurryController.LogEvent("Ask for Login facebook at Level 4");
        GameController.ShowManagePanel(GameDialogPanelType.AskForLoginFacebook, Language.Get("STORE_FB_LOGIN_ALERT") + " !");
		GameData.GameStatisticsDatas.isOpendLoginFBDialog = true;
		GameData.SaveGameStatisticsData();
	}
}
