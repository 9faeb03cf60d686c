/*
 * Drives the options page. InitOptionsPage shows the options panel and syncs the SFX, music and
 * high-resolution buttons with the saved settings. A click flips the matching setting and stores
 * it in GameData.OptionsDatas. It also redraws the button's texture and ON/OFF label, raises
 * OnChangeOptionsState and saves the options. A single instance, registered in Awake, serves the
 * static entry point.
 */
using UnityEngine;

/// <summary>
/// Options controller.
/// </summary>
public class OptionsController : MonoBehaviour {
	
	public Texture btnActiveTexture, btnDeactiveTexture;
	
	public GameObject sfxBtn, bgmBtn, highResBtn;
	
	/// <summary>
	/// Assigned by the surviving instance in Awake and called through by InitOptionsPage.
	/// </summary>
	public static OptionsController _Instance;
	
	public static event System.Action<OptionsBtnType, bool> OnChangeOptionsState;
	
	void Awake() {
		
		if (FindObjectsOfType(typeof(OptionsController)).Length > 1) {
			Debug.LogWarning("More than 1 Options Controller");
			DestroyImmediate(gameObject);
			return;	
		}
		
		_Instance = this;
		
	}
	
	public static void InitOptionsPage() {
		
		GameController.ShowManagePanel(GameDialogPanelType.OptionsDialog);
		
		_Instance.initBtn();
		
	}
	
	void initBtn() {
		
		// Calls changeBtnTexture directly, so the opening sync redraws buttons without raising
		// OnChangeOptionsState.
		changeBtnTexture(OptionsBtnType.SFX, GameData.OptionsDatas.canSFX);
		changeBtnTexture(OptionsBtnType.BGM, GameData.OptionsDatas.canBGM);
		changeBtnTexture(OptionsBtnType.HighResolution, GameData.OptionsDatas.isHighRes);
		
	}

	public void updateBtnState(OptionsBtnType qbt, bool isActive) {
		
		changeBtnTexture(qbt, isActive);
		
		if (OnChangeOptionsState != null) OnChangeOptionsState(qbt, isActive);
		
	}

	/// <summary>
	/// Each case stores the new value and also picks the button, so the setting and its visuals
	/// change together.
	/// </summary>
	public void changeBtnTexture(OptionsBtnType qbt, bool isOn) {
		
		GameObject go = null;
		switch (qbt) {
			
			case OptionsBtnType.SFX:
				GameData.OptionsDatas.canSFX = isOn;
				go = sfxBtn;
				break;
			case OptionsBtnType.BGM:
				GameData.OptionsDatas.canBGM = isOn;
				go = bgmBtn;
				break;
			case OptionsBtnType.HighResolution:
				GameData.OptionsDatas.isHighRes = isOn;
				go = highResBtn;
				break;
			
		}
		
		var btnMesh = go.GetComponent<Renderer>();
		
		if (isOn) {
			btnMesh.material.mainTexture = btnActiveTexture;		
		}
		else {
			btnMesh.material.mainTexture = btnDeactiveTexture;
		}
		
		// The label is the first TextMesh found on the button or its children.
		var statusTexMesh = go.GetComponentInChildren<TextMesh>();
		
		statusTexMesh.text = isOn ? Language.Get("ON") : Language.Get("OFF");
		
	}
	
	public void clickedOptionsBtn(OptionsBtnType qbt) {
		
		switch (qbt) {			
			case OptionsBtnType.SFX:
				AudioController.PlayOneShot(SoundType.Btn);
				// Toggles by negating the stored value. For example, canSFX true sends false,
				// which changeBtnTexture then stores.
				updateBtnState(qbt, !GameData.OptionsDatas.canSFX);
				break;
			case OptionsBtnType.BGM:
				AudioController.PlayOneShot(SoundType.Btn);
				updateBtnState(qbt, !GameData.OptionsDatas.canBGM);
				break;
			case OptionsBtnType.HighResolution:
				AudioController.PlayOneShot(SoundType.Btn);
				updateBtnState(qbt, !GameData.OptionsDatas.isHighRes);
				break;
		}
		
		// Persists after every click, once the new value has been stored.
		GameData.SaveOptionsData();
		
	}
	
}
