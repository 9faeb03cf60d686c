using UnityEngine;

/// <summary>
/// One staff card of the staff book: shows a staff member and passes its buttons
/// (StaffSelectionBtn) to StaffBookController. While the staff member's paths are being checked
/// (isPreparing) the block page covers the card and its buttons do nothing.
/// </summary>
public class StaffSelection : MonoBehaviour
{
	public bool isPreparing;
	public GameObject preparingBlockPage;
	
	public TextMesh tm_staffName;
	public TextMesh tm_staffLv;
	public TextMesh tm_hirePrice;
	public Renderer ren_staffIcon;
	
	/// <summary>
	/// Hire button and price, shown until the staff member is hired.
	/// </summary>
	public GameObject go_hireSet;
	
	/// <summary>
	/// Train and duty buttons, shown once hired.
	/// </summary>
	public GameObject go_hiredSet;
	
	public GameObject go_recoverBtn;
	public GameObject go_wakeUpBtn;
	
	private StaffData _staffData;
	
	public void initSelection(StaffData sd)
	{
		_staffData = sd;
		tm_staffName.text = Language.Get(sd.staffName, "Staff");
		
		bool isHired = StaffManager.StaffSaveDatas.ContainsKey(sd.staffID);
		go_hireSet.SetActiveRecursively(!isHired);
		go_hiredSet.SetActiveRecursively(isHired);
		
		StaffDutyState state = StaffDutyState.FullPowerAndOffDuty;
		if(isHired)
		{
			StaffSaveData ssd = StaffManager.GetStaffSaveData(sd);
			state = ssd.staffDutyState;
			tm_staffLv.text = ssd.currentLv.ToString();
		}
		else
		{
			tm_staffLv.text = "0";
			tm_hirePrice.text = sd.hirePrice.ToString();
		}
		// Resting or sleeping staff can be recovered; staff whose rest is over wait to be woken.
		go_recoverBtn.SetActiveRecursively(isHired && (state == StaffDutyState.Resting || state == StaffDutyState.Sleeping));
		go_wakeUpBtn.SetActiveRecursively(isHired && state == StaffDutyState.WaitWakeUp);
		
		bool isAsleep = state == StaffDutyState.Sleeping || state == StaffDutyState.WaitWakeUp;
		ren_staffIcon.material.mainTexture = Resources.Load(isAsleep ? sd.sleepThumbnailPath : sd.normalThumbnailPath) as Texture;
	}
	
	public void switchBlockPage(bool b)
	{
		preparingBlockPage.SetActiveRecursively(b);
	}
	
	public void clickedSelectionBtn(StaffSelectionBtnType ssbt)
	{
		if(isPreparing)
		{
			return;
		}
		AudioController.PlayOneShot((int)Common.PLAYONESHOT_SOUND.BUTTON);
		switch(ssbt)
		{
		case StaffSelectionBtnType.Hire:
			StaffBookController.HireStaff(_staffData);
			break;
		case StaffSelectionBtnType.Train:
			StaffBookController.TrainStaff(_staffData);
			break;
		case StaffSelectionBtnType.Recover:
			StaffBookController.RecoverStaff(_staffData);
			break;
		case StaffSelectionBtnType.WakeUp:
			StaffBookController.WakeUpStaff(_staffData);
			break;
		case StaffSelectionBtnType.Duty:
			StaffBookController.ClickedDuty(_staffData);
			break;
		}
	}
}
