/*
 * Options page for the food and staff notification toggles, run as a singleton.
 * InitNotificationPage shows the panel and then sets each button from the stored options.
 * changeBtnTexture writes the flag into GameData.OptionsDatas and also sets the button's texture
 * and its ON or OFF label, so the data and the display change together. clickedOptionsBtn flips
 * the flag and saves the options.
 */
using UnityEngine;

public class NotificationOptionsController : MonoBehaviour
{
	public Texture btnActiveTexture;
	public Texture btnDeactiveTexture;
	
	public GameObject foodBtn;
	public GameObject staffBtn;
	
	public static NotificationOptionsController _Instance;
	
	private void Awake()
	{
		if(FindObjectsOfType(typeof(NotificationOptionsController)).Length > 1)
		{
			Debug.LogWarning("More than 1 Notification Options Controller");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
	}
	
	public static void InitNotificationPage()
	{
		GameController.ShowManagePanel(GameDialogPanelType.NotificationPanel);
		_Instance.initBtn();
	}
	
	private void initBtn()
	{
		changeBtnTexture(NotificationBtnType.Food, GameData.OptionsDatas.foodNotification);
		changeBtnTexture(NotificationBtnType.Staff, GameData.OptionsDatas.staffNotification);
	}
	
	/// <summary>
	/// A direct pass-through to changeBtnTexture.
	/// </summary>
	public void updateBtnState(NotificationBtnType nfbt, bool isActive)
	{
		changeBtnTexture(nfbt, isActive);
	}
	
	public void changeBtnTexture(NotificationBtnType nfbt, bool isOn)
	{
		GameObject btn = null;
		switch(nfbt)
		{
		case NotificationBtnType.Food:
			GameData.OptionsDatas.foodNotification = isOn;
			btn = foodBtn;
			break;
		case NotificationBtnType.Staff:
			GameData.OptionsDatas.staffNotification = isOn;
			btn = staffBtn;
			break;
		}
		
		Renderer rdr = btn.GetComponent<Renderer>();
		if(isOn)
		{
			rdr.material.mainTexture = btnActiveTexture;
		}
		else
		{
			rdr.material.mainTexture = btnDeactiveTexture;
		}
		
		// The label is the first TextMesh found on the button or its children.
		TextMesh tm = btn.GetComponentInChildren<TextMesh>();
		if(isOn)
		{
			tm.text = Language.Get("ON");
		}
		else
		{
			tm.text = Language.Get("OFF");
		}
	}
	
	public void clickedOptionsBtn(NotificationBtnType nfbt)
	{
		switch(nfbt)
		{
		case NotificationBtnType.Food:
			AudioController.PlayOneShot(0);
			// Passes the inverse of the stored flag, so on becomes off and off becomes on.
			updateBtnState(nfbt, !GameData.OptionsDatas.foodNotification);
			break;
		case NotificationBtnType.Staff:
			AudioController.PlayOneShot(0);
			updateBtnState(nfbt, !GameData.OptionsDatas.staffNotification);
			break;
		}
		// The options are saved after every click, including clicks on types that are not handled.
		GameData.SaveOptionsData();
	}
}
