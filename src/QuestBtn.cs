/*
 * Forwards a 3D button press to the quest dialog controller. The close-complete-dialog button acts
 * on touch begin; every other type acts on touch end.
 */
using UnityEngine;

public class QuestBtn : GUI3D_Button
{
	public QuestBtnType questBtnType;

	public QuestDialogViewController questDialogViewController; 

	public override void TouchEndAction ()
	{
		if(questBtnType != QuestBtnType.CloseQuestCompleteDialog)
			questDialogViewController.clickedBtn(questBtnType);
	}

	public override void TouchBeginAction ()
	{
		if(questBtnType == QuestBtnType.CloseQuestCompleteDialog)
			questDialogViewController.clickedBtn(questBtnType);
	}
}
