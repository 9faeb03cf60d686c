/*
 * Defines the data and behaviour of game dialogs: GameDialogInfo holds two text meshes, DialogInfo
 * carries two strings with yes and no callbacks, and GameDialogPanel registers itself with
 * GameController by its panel type on Awake. Showing or hiding a panel runs the chosen tween and
 * adds or removes the panel from GameController's dialog tracking.
 */
using UnityEngine;

public class GameDialogInfo : MonoBehaviour
{
    public TextMesh description1;
    public TextMesh description2;
}

[System.Serializable]
public class DialogInfo
{
    public delegate void EmptyDelegate();

    public string descirption1;
    public string descirption2;
    public EmptyDelegate yesAction;
    public EmptyDelegate noAction;
}

/// <summary>
/// Game dialog panel show in the GameObject,it give info to it
/// and have button control callbacks.
/// </summary>
public class GameDialogPanel : MonoBehaviour 
{
    public GameDialogPanelType panelType;
    public GameObject contentContainer;
    public TweenElement tweenElement;
    public DialogInfo dialogInfo;
    public Renderer dialogBg;

    private GameState _previousGameState;

    void Awake()
    {
        GameController.RegisterManagePanel(panelType, this);
    }

    /// <summary>
    /// The one-argument form shows or hides without animation.
    /// </summary>
    public void enable(bool b)
    {
        enable(b, TweeningType.Hide, true);
    }

    public void enable(bool b, TweeningType tt)
    {
        enable(b, tt, true);
    }

    public void enable(bool b, TweeningType tt, bool isReturnGameState)
    {
        // Returns early when already in the requested state, so AddDialog and DeductDialog calls
        // stay paired.
        if (b == contentContainer.active)
        {
            return;
        }

        if (tt == TweeningType.MoveFrom)
        {
            TweenController.TweenMovement(tweenElement, b ? TweenType.MoveFrom : TweenType.MoveTo);
        }
        else if (tt == TweeningType.Scale)
        {
            TweenController.TweenMovement(tweenElement, b ? TweenType.ScaleFrom : TweenType.ScaleTo);
        }
        else if (tt == TweeningType.Hide)
        {
            TweenController.NoTweenMovementDispaly(tweenElement, b ? TweenType.DisplayTrue : TweenType.DisplayFalse);
        }

        if (b)
        {
            GameController.AddDialog(this.gameObject);
        }
        else
        {
            GameController.DeductDialog(this.gameObject);
            if (dialogBg != null) {
                // The background material is cleared each time the panel hides.
                dialogBg.material = null;
            }
        }
    }

    public void removeListener()
    {
        dialogInfo.yesAction = null;
        dialogInfo.noAction = null;
    }
}
