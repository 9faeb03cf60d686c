/*
 * Runs the cafe-name dialog: it opens the naming panel, shows the device keyboard, mirrors typed
 * text into the label, and on confirm saves the name to the player data and raises OnFinishNaming.
 * Text input comes from KeyboardController, which calls onKeyboardValueDidChange and
 * onKeyboardDidStop on this object by message name. _isDisplayKeyboard guards against starting or
 * stopping the keyboard twice.
 */
using UnityEngine;
using System.Collections;
using System;

public class InputCafeNameViewController : MonoBehaviour 
{
	bool _isDisplayKeyboard = false;
	
	public TextMesh nameLabel;
	
	private string _currentName;
	
	public static event Action OnFinishNaming;
	
	/// <summary>
	/// Set in Start; ShowRenameDialog calls through it, so Start must have run first.
	/// </summary>
	private static InputCafeNameViewController _Instance;
	
	public void clickedBtn(InputCafeNameBtnType icnbt)
	{
		switch(icnbt)
		{
			case InputCafeNameBtnType.Cancel:
				Debug.Log("!!!!!!!!!!!!!!!!!!!!!!cancel!!!!!!!!!!!!!!!!!!!!!!!!");
				disableKeyboard();
			break;
			case InputCafeNameBtnType.Confirm:
				Debug.Log("!!!!!!!!!!!!!!!!!!!!!!confirm!!!!!!!!!!!!!!!!!!!!!!!!");
				clickedConfirmName();
			break;
			case InputCafeNameBtnType.InputName:
				Debug.Log("!!!!!!!!!!!!!!!!!!!!!!Naming!!!!!!!!!!!!!!!!!!!!!!!!");
				displayKeyboard();
			break;

			
		}
	}
	
	void Start()
	{
		if(FindObjectsOfType(typeof(InputCafeNameViewController )).Length > 1)
		{
			Debug.LogWarning("More than 1 InputCafeNameViewController");
			DestroyImmediate(this.gameObject );
			return;
		}
		_Instance = this;
	}
	
	
	
	public static void ShowRenameDialog(bool b)
	{
		_Instance.showInputCafeNameDialog(b);
	}
	
	
	
	
	public void showInputCafeNameDialog(bool b)
	{
		// In the editor the dialog is neither opened nor closed.
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			return;
		}
		
		if(b)
		{
			
			
			// With no saved name the label shows a prompt while the working name stays empty, so
			// confirming straight away is refused.
			if(GameData.CurrentPlayerData.playerName == string.Empty)
			{
				nameLabel.text = "Input Your Cafe Name";
				_currentName = string.Empty;
			}
			else
			{
				nameLabel.text = GameData.CurrentPlayerData.playerName;
				_currentName = GameData.CurrentPlayerData.playerName;
			}
			GameController.ShowManagePanel(GameDialogPanelType.InputCafeName);
			displayKeyboard();
		}
		else
		{
			GameController.CloseManagePanel(GameDialogPanelType.InputCafeName);
		}
	}
	
	
	public void displayKeyboard()
	{
		// Already showing, so a second request would start another input session.
		if(_isDisplayKeyboard) return;
		_isDisplayKeyboard = true;
		StartCoroutine("delayShowKeyboard");
	}
	
	
	private void disableKeyboard()
	{
		if(!(_isDisplayKeyboard)) return;
		KeyboardController.sharedInstance.stopGettingInput();
		_isDisplayKeyboard = false;
	}
	
	private IEnumerator delayShowKeyboard()
	{
		StopCoroutine("delayShowKeyboard");
		// Input starts a tenth of a second after the request.
		yield return new UnityEngine.WaitForSeconds(0.1f);
		_isDisplayKeyboard = true;
		Debug.Log("delayShowKeyboard");	
		
		// Names are capped at 8 characters by KeyboardController.
		KeyboardController.sharedInstance.lengthMax = 8;
		string s = GameData.CurrentPlayerData.playerName  == string.Empty ?"Input Your Cafe Name": GameData.CurrentPlayerData.playerName;
		KeyboardController.sharedInstance.startGettingInput(this, s);
		
		yield return new WaitForSeconds(0.8f);
	}
	
	// Keyboard delegate methods
	private void onKeyboardValueDidChange(KeyboardController sender)
	{
		nameLabel.text = sender.text;
		_currentName = nameLabel.text;
	}
	
	private void onKeyboardDidStop(KeyboardController sender)
	{
		_isDisplayKeyboard = false;
	}
	
	private void clickedConfirmName()
	{
		
		Debug.Log("clicked confirm");
		// An empty name only shows a message and leaves the dialog and keyboard open.
		if(_currentName == string.Empty)
		{
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, "At Least 1 char");
		}
		else
		{
			// The keyboard is stopped before saving, then the panel closes and listeners are told.
			disableKeyboard();
			saveName();
			showInputCafeNameDialog(false);
			Debug.Log("have name");
			if(OnFinishNaming != null)
			{
				Debug.Log("send finishing naming");
				OnFinishNaming.Invoke();
			}
		}
	}
	
	
	private void saveName()
	{
		GameData.CurrentPlayerData.playerName = _currentName;
		GameData.SavePlayerData();
	}
	
}
