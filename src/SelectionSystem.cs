/*
 * Tracks the one selected item in static state and cancels the selection when the first touch
 * drags too far from where it was made. Items call SetSelectedItem from setSelected, which
 * deselects the prior item through that item's own setSelected before storing the new one.
 * LateUpdate compares touch movement with a threshold fixed in Awake. getDisplayIcon reads the
 * instance stored in Awake, so an instance must have awoken first.
 */
using UnityEngine;

public class SelectionSystem : MonoBehaviour
{
    public delegate void EmptyDelegate(SelectableItem item);
    public static event EmptyDelegate OnSetSelected;

    public static bool MasterEnabled = true;
    public static bool DragToCancelSelection = true;
    public static event EmptyDelegate OnDraggingSelectedItem;

    public static SelectableItem SelectedItem;
    private static Vector2 _lastSelectItemTouchPos;

    public static Shader OnSelectedShader;
    public static Color OnSelectedShaderColor;
    public static Shader OnDeselectedShader;

    public Shader onSelectedShader;
    public Shader onDeelectedShader;
    public Color onSelectedShaderColor;


    private float _dragManitude;

    public GameObject displayIcon;

    void Awake()
    {

        OnSelectedShader = onSelectedShader;
        OnDeselectedShader = onDeelectedShader;
        OnSelectedShaderColor = onSelectedShaderColor;


        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (iPhoneSettings.generation == iPhoneGeneration.iPhone4
                 || iPhoneSettings.generation == iPhoneGeneration.iPodTouch4Gen)
                _dragManitude = 480;
            else
                _dragManitude = 120;
        }
        else
        {
            // Example: Screen.width 960 gives 960 / 480 = 2 in integer math, times 120 = 240.
            _dragManitude = Screen.width / 480 * 120;
        }

        _Instance = this;
    }

    public static void SetSelectedItem(SelectableItem item)
    {
        if (MasterEnabled)
        {
            // Trace: with A selected, B.setSelected(true) calls here; A.setSelected(false)
            // re-enters with null and skips this branch because A's flag is already false. Null is
            // announced, then B is stored and announced.
            if (SelectedItem != null && SelectedItem != item && SelectedItem.isSelected)
            {
                SelectedItem.setSelected(false);
            }

            SelectedItem = item;

            if (SelectedItem != null)
            {
                _lastSelectItemTouchPos = Input.touches[0].position;
            }


            if (OnSetSelected != null)
                OnSetSelected(SelectedItem);
        }
    }

    void LateUpdate()
    {
        if (MasterEnabled)
        {
            if (SelectedItem != null && Input.touches.Length > 0)
            {
                // This compares squared distances in pixels: a threshold of 120 is crossed once
                // the touch moves about 11 pixels.
                if ((_lastSelectItemTouchPos - Input.touches[0].position).sqrMagnitude > _dragManitude)
                {
                    if (DragToCancelSelection)
                        SetSelectedItem(null);
                    // After a cancel, SelectedItem is already null, so listeners receive null.
                    if (OnDraggingSelectedItem != null)
                        OnDraggingSelectedItem(SelectedItem);
                }
            }
        }
    }

    static SelectionSystem _Instance;
    public static GameObject getDisplayIcon()
    {
        return _Instance.displayIcon;
    }
}
