/*
 * Base for touchable objects that keep their own selected flag and report changes to the static
 * SelectionSystem, which deselects the previous item when another one is selected.
 */
using UnityEngine;

public class SelectableItem : MonoBehaviour
{
    public delegate void BoolDelegate(bool selected);
    public event BoolDelegate OnSetSelected;

    [HideInInspector]
    public GameObject belongTo;

    [HideInInspector]
    public bool isSelected;

    protected Color originalColor;

    public void Start()
    {
        changeToSelectableLayer();
    }

    public void changeToSelectableLayer()
    {
        gameObject.layer = 27;
    }

    public void setBelongTo(GameObject go)
    {
        belongTo = go;
    }

    void FingerBegin()
    {
        setSelected(true);
    }

    public void setSelected(bool b)
    {
        // The whole call is ignored while SelectionSystem.MasterEnabled is false, and isSelected
        // stays unchanged.
        if (SelectionSystem.MasterEnabled)
        {
            // isSelected is written before SetSelectedItem, so the previous item's recursive
            // deselection finds its own flag already cleared.
            isSelected = b;

            if (isSelected)
            {
                SelectionSystem.SetSelectedItem(this);
                OnSelected();
            }
            else
            {
                SelectionSystem.SetSelectedItem(null);
                OnDeselected();
            }

            if (OnSetSelected != null)
                OnSetSelected(isSelected);
        }
    }

    protected virtual void OnSelected()
    {
    }

    protected virtual void OnDeselected()
    {
    }
}
