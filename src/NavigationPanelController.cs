/*
 * Singleton that holds the navigation buttons. The static helpers show or hide the clockwise,
 * counterclockwise and free-navigation buttons, either animated or instantly, through the
 * tweenElement entries at indices 0, 1 and 2. ShowFreeCamBtnsGroup shows or hides the free-camera
 * button group, and it can show the group only while the open-panel button is active. Each
 * one-argument overload defaults to the animated path.
 */
using UnityEngine;

public class NavigationPanelController : MonoBehaviour
{
	/// <summary>
	/// The order matters: index 0 is the clockwise button, 1 is the counterclockwise button and 2
	/// is the free-navigation button, so the array needs at least three entries.
	/// </summary>
	public TweenElement[] tweenElement;
	
	public GameObject freeCamBtnsGroup;
	public GameObject openFreeCamPanelBtn;
	public Btn_TouchOrbitControl openPanelBtn;
	public Btn_TouchOrbitControl freeCamBtn;
	public Btn_TouchOrbitControl panCamBtn;
	
	public static NavigationPanelController _Instance;
	
	private void Awake()
	{
		if(FindObjectsOfType(typeof(NavigationPanelController)).Length > 1)
		{
			Debug.LogWarning("More than 1 Cam Btn Controller");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
	}
	
	public static NavigationPanelController GetInstance()
	{
		return _Instance;
	}
	
	public static void ShowNavigationBtns(bool isOn, bool isImmediate)
	{
		_Instance.showClockwiseRotateBtn(isOn, isImmediate);
		_Instance.showCounterClockwiseRotateBtn(isOn, isImmediate);
		_Instance.showFreeNavigationBtn(isOn, isImmediate);
	}
	
	public static void ShowNavigationBtns(bool isOn)
	{
		ShowNavigationBtns(isOn, false);
	}
	
	public static void ShowFixedRotationBtns(bool isOn, bool isImmediate)
	{
		_Instance.showClockwiseRotateBtn(isOn, isImmediate);
		_Instance.showCounterClockwiseRotateBtn(isOn, isImmediate);
	}
	
	public static void ShowFixedRotationBtns(bool isOn)
	{
		ShowFixedRotationBtns(isOn, false);
	}
	
	public static void ShowFreeRotationBtn(bool isOn, bool isImmediate)
	{
		_Instance.showFreeNavigationBtn(isOn, isImmediate);
	}
	
	public static void ShowFreeRotationBtn(bool isOn)
	{
		ShowFreeRotationBtn(isOn, false);
	}
	
	public void showClockwiseRotateBtn(bool isOn, bool isImmediate)
	{
		showBtn(0, isOn, isImmediate);
	}
	
	public void showCounterClockwiseRotateBtn(bool isOn, bool isImmediate)
	{
		showBtn(1, isOn, isImmediate);
	}
	
	public void showFreeNavigationBtn(bool isOn, bool isImmediate)
	{
		showBtn(2, isOn, isImmediate);
	}

	/// <summary>
	/// Covers four cases. The animated path uses MoveDisplay or MoveHide, and the instant path uses
	/// ActiveDisplay or DeactiveDisplay through NoTweenMovementDispaly.
	/// </summary>
	private void showBtn(int index, bool isOn, bool isImmediate)
	{
		if(isOn)
		{
			if(!isImmediate)
			{
				TweenController.TweenMovement(tweenElement[index], TweenType.MoveDisplay);
			}
			else
			{
				TweenController.NoTweenMovementDispaly(tweenElement[index], TweenType.ActiveDisplay);
			}
		}
		else
		{
			if(!isImmediate)
			{
				TweenController.TweenMovement(tweenElement[index], TweenType.MoveHide);
			}
			else
			{
				TweenController.NoTweenMovementDispaly(tweenElement[index], TweenType.DeactiveDisplay);
			}
		}
	}
	
	public static void ShowFreeCamBtnsGroup(bool b)
	{
		// Acts only when the requested state differs from the current one. Hiding is always
		// allowed, but showing also requires openFreeCamPanelBtn to be active, so a hidden group
		// stays hidden while that button is inactive.
		if(b != _Instance.freeCamBtnsGroup.active)
		{
			if(_Instance.openFreeCamPanelBtn.active || !b)
			{
				_Instance.freeCamBtnsGroup.SetActiveRecursively(b);
			}
		}
	}
}
