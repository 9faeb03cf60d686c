using UnityEngine;

/// <summary>
/// Dialog panel button,button class got mangeType so
/// it will execute the logic with diffrent actions in the GameDialogPanel,
/// it is control by the GameDialogPanel,knows it is owner
/// </summary>
public class GameDialogPanel_Button : MonoBehaviour
{
    public enum ManageType
    { 
        Quit,
        BuyPremiumCoins,
        ScaleQuit,
        Yes,
        No
    }
    public GameDialogPanel belongedPanel;
    public ManageType manageType;

    /// <summary>
    /// The panel is closed before the callback runs, so a callback that opens a dialog again on
    /// this panel is not undone by the close.
    /// </summary>
    void FingerEnd()
    {
        switch (manageType)
        {    
            case ManageType.BuyPremiumCoins:
                AudioController.PlayOneShot(AUDIO_ID.FINGER_ACTION);
                belongedPanel.enable(false);
                // The dialog closes before the purchase page opens.
                ConvertAndPurchaseController.ToPurchasePage();
                break;
            case ManageType.Quit: 
                AudioController.PlayOneShot(AUDIO_ID.CLOSE_PAGE);
                belongedPanel.enable(false);
                break;
            case ManageType.ScaleQuit:
                AudioController.PlayOneShot(AUDIO_ID.CLOSE_PAGE);
                belongedPanel.enable(false, TweeningType.Scale);
                break;
            case ManageType.Yes:
                AudioController.PlayOneShot(AUDIO_ID.CLOSE_PAGE);
                belongedPanel.enable(false);
                // Listeners are cleared before the invoke, so a callback that sets new listeners on
                // this panel keeps them.
                var yesAction = belongedPanel.dialogInfo.yesAction;
                belongedPanel.removeListener();
                if (yesAction != null)
                {
                    yesAction.Invoke();
                }
                break;
            case ManageType.No:
                AudioController.PlayOneShot(AUDIO_ID.CLOSE_PAGE);
                belongedPanel.enable(false);
                var noAction = belongedPanel.dialogInfo.noAction;
                belongedPanel.removeListener();
                if (noAction != null)
                {
                    noAction.Invoke();
                }
                
                break;
        }
    }
}
