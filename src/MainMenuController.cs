/*
 * Shows and closes the main menu panel and sends each menu button type to the page or dialog it
 * opens. Each type except Support and RenameCafe plays the click sound. VIP and RenameCafe close
 * the menu first; the others open their page on top of it. Any type not listed does nothing.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
	public static void InitMainMenuPage()
	{
		GameController.ShowManagePanel(GameDialogPanelType.MainMenuDialog);
	}
	
	public static void CloseMainMenu()
	{
		GameController.CloseManagePanel(GameDialogPanelType.MainMenuDialog);
	}
	
	public void clickedMainMenuBtn(MainMenuBtnType mmbt)
	{
		switch(mmbt)
		{
		case MainMenuBtnType.Options:
			AudioController.PlayOneShot(0);
			OptionsController.InitOptionsPage();
			break;
		case MainMenuBtnType.VIP:
			CloseMainMenu();
			AudioController.PlayOneShot(0);
			
			VIPDialogController.InitVipDialog();
			break;
		case MainMenuBtnType.Notification:
			AudioController.PlayOneShot(0);
			NotificationOptionsController.InitNotificationPage();
			break;
		case MainMenuBtnType.Facebook:
			AudioController.PlayOneShot(0);
			FacebookOptionsController.InitFacebookOptionsPage();
			break;
		case MainMenuBtnType.Support:
			Muneris.ShowCustomerSupport();
			break;
		case MainMenuBtnType.RenameCafe:
			CloseMainMenu();
			
			InputCafeNameViewController.ShowRenameDialog(true);
			break;
		}
	}
}
