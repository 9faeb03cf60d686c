/*
 * A button for choosing a staff member for a challenge. initStaffBtn fills the ability bars, icon,
 * level and name using the staff's level from StaffManager's save data. enableStaffBtn switches
 * between the filled look and an empty, locked look. A finger touch sends the staff to
 * challengeSystemViewController unless the slot is marked empty.
 */
using UnityEngine;

public class ChallengeStaffSelectionBtn : GUI3D_Button {

	// Staff Ability
	public 	StaffAbilityBar sab_Speed;
	public 	StaffAbilityBar sab_Happiness;
	public	StaffAbilityBar sab_Tips;
	public 	StaffAbilityBar sab_Health;
	public 	Renderer ren_StaffIcon;
	public 	Renderer ren_SelectionBg;
	public	TextMesh tm_StaffLv;
	public	TextMesh tm_StaffName;
	private StaffData _staffData;
	public ChallengeSystemViewController challengeSystemViewController;

	// This is use when there is no staff.
	public TextMesh tm_Empty;
	public Renderer ren_bg;
	public GameObject go_unlockSet;

	public Texture t_SelectedBg;
	public Texture t_UnselectedBg;

	public Color c_LockedBg;
	public Color c_UnlockedBg;

	private bool _IsEmpty;

	public void initStaffBtn(StaffData sd){
		_staffData = sd;

		// get Staff Lv from SessaveData
		int lv = getStaffCurrentLv();
		// lv indexes staffLvData, so the saved level must be a valid index into that array.
		sab_Speed.initBar(_staffData.staffLvData[lv].speed,0,false);
		sab_Happiness.initBar(_staffData.staffLvData[lv].bonusHappiness,0,false);
		sab_Tips.initBar(_staffData.staffLvData[lv].bonusTips,0,false);
		sab_Health.initBar(_staffData.staffLvData[lv].health,0,false);
		ren_StaffIcon.material.mainTexture = Resources.Load(sd.normalThumbnailPath) as Texture; 
		tm_StaffLv.text = lv.ToString();
		tm_StaffName.text =  Language.Get(sd.staffName,"Staff");

		ren_SelectionBg.material.mainTexture = t_UnselectedBg;
	}

	// This is trigger by ChallengeSystemViewController while there is staff or not.
	public void enableStaffBtn(bool b){
		// Set only here; a button that has never had enableStaffBtn called counts as not empty.
		_IsEmpty = !b;

		if(b){
			tm_Empty.text = string.Empty;
			go_unlockSet.SetActiveRecursively(true);
			ren_bg.material.color = c_UnlockedBg ;
		}else{
			go_unlockSet.SetActiveRecursively(false);
			tm_Empty.text = Language.Get("CHALLENGE_EMPTY","Challenge");
			ren_bg.material.color = c_LockedBg;
		}
	}

	private int getStaffCurrentLv(){
		return StaffManager.StaffSaveDatas_host[_staffData.staffID].currentLv;
	}

	private void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	private void ClickButton(){
		// Empty slots ignore touches, so no null staff is passed on.
		if(_IsEmpty){
			return;
		}
		challengeSystemViewController.clickedSelectStaff(_staffData);
	}
}
