/*
 * Placed facility that shows its name note when selected. When the action is taken, it logs the
 * use, activates its FunctionalItem, clears the selection and plays a sound.
 */
using UnityEngine;

public class FunctionalGameObject : ActionFacility 
{
	public FunctionalItem	functionalItem;
	
	void Start()
	{
		base.Start();
		
		actionSelectableItem.OnSetSelected += onSetSelected;
		actionSelectableItem.OnActionWillTake += onActionWillTake;
	}
	
	private void onSetSelected(bool b)
	{
		if (b)
		{
			showNote();
		}
	}
	
	private void onActionWillTake()
	{
		FlurryController.LogEvent("Functional Items - Individual Use", "Item", functionalItem.itemType.ToString());
		functionalItem.activate();
		SelectionSystem.SetSelectedItem(null);
		AudioController.PlayOneShot(19);
	}
	
	void OnDisable()
	{
		actionSelectableItem.OnSetSelected -= onSetSelected;
	}
	
	private void showNote()
	{	
		actionSelectableItem.setNormalNoteShowable(true);
		actionSelectableItem.setText(0, Language.Get(facilityData.name, "Furniture"));

		// The tap-again-to-activate hint is shown only in the current player's own shop. Its two
		// localized strings are joined on separate lines.
		if (GameData.IsCurrentPlayerShop())
		{
			actionSelectableItem.setActionNoteShowable(true);
			actionSelectableItem.setText_actionNote(0, Language.Get("STORE_TAP_AGAIN_TO")+"\n"+Language.Get("STORE_ACTIVATE"));
		}
	}
}
