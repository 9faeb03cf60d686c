using UnityEngine;


/// <summary>
/// Furnishing item panel button.
/// </summary>
public class FurnishingItemPanel_Button:GUI3D_Button
{
	public FurishingItemPanel_ButtonType furishingItemPanel_BtnType;
	
	// Cell3D selected.
	void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	/// <summary>
	/// Clicks The button.
	/// </summary>
	void ClickButton()
	{
		// Plays the click sound before any listener runs.
		AudioController.PlayOneShot (0);
		
		// Clicked.
		System.Action<FurishingItemPanel_ButtonType> _onClicked = OnButtonClicked;
		if(_onClicked != null) _onClicked(furishingItemPanel_BtnType);
	}
	
	public static event System.Action<FurishingItemPanel_ButtonType> OnButtonClicked;
}
