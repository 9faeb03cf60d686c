/*
 * Switches the camera between orbit mode and free mode as a scene singleton. EnableFreeCamMode is
 * the central switch: it sets the static IsInFreeMode, locks or unlocks TouchOrbit rotation,
 * enables or disables local movement, and sets up the bottom panel, the one-finger manipulation
 * mode and the free-cam buttons. When free mode ends, it stores the orbit angles in the options
 * data. In free mode, a double tap flagged by OnMultiTapDetected is handled in the next
 * LateUpdate, which raycasts the single touch and sets the movement target there. ResetCamAngle
 * snaps the pitch to 30 and the yaw to the diagonal of its current quadrant.
 */
using UnityEngine;

public class FreeCamController : MonoBehaviour
{
	/// <summary>
	/// Layer mask passed to Physics.Raycast, so a double tap can hit only these layers.
	/// </summary>
	private const int TERRAIN_LAYERMASK = 201326592;
	private const int WALKABLE_LAYER = 26;
	
	/// <summary>
	/// This flag is static, so it outlives any one instance; OnDestroy resets it to false when the
	/// registered instance is destroyed.
	/// </summary>
	public static bool IsInFreeMode = false;
	public static bool SaveAfterEdit = true;
	
	private static FreeCamController _Instance;
	
	public TouchOrbit touchOrbit;
	public TouchOrbitControl touchOrbitControl;
	public TouchLocalMovement touchLocalMovement;
	
	public NavigationPanelController navigationPanelController;
	
	/// <summary>
	/// Set by the tap event and always cleared at the end of LateUpdate, so each double tap acts at
	/// most once.
	/// </summary>
	private bool _doMultiTapAction = false;
	
	private void Awake()
	{
		// A duplicate is destroyed before _Instance and the listeners are set, so only the first
		// instance receives events.
		if(FindObjectsOfType(typeof(FreeCamController)).Length > 1)
		{
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		addListeners();
	}
	
	public static FreeCamController GetInstance()
	{
		return _Instance;
	}
	
	private void addListeners()
	{
		GameController.OnCamEnabled += OnCamEnabled;
		MultiTapController.OnMultiTapDetected += OnMultiTapDetected;
	}
	
	private void removeListeners()
	{
		GameController.OnCamEnabled -= OnCamEnabled;
		MultiTapController.OnMultiTapDetected -= OnMultiTapDetected;
	}
	
	private void OnDestroy()
	{
		removeListeners();
		if(_Instance == this) IsInFreeMode = false;
	}
	
	private void OnCamEnabled(bool b)
	{
		// If a camera is enabled while in free mode, local movement is turned off again.
		if(b && IsInFreeMode)
		{
			_Instance.touchLocalMovement.setEnabled(false);
		}
	}
	
	private void OnMultiTapDetected(int tapCount, Vector2 lastTouchPos)
	{
		if(IsInFreeMode && tapCount == 2)
		{
			_doMultiTapAction = true;
		}
	}
	
	private void LateUpdate()
	{
		// Acts only when FingerManagerSystem.CanPassTest(0) allows it and exactly one touch is
		// down.
		if(_doMultiTapAction && FingerManagerSystem.CanPassTest(0))
		{
			if(Input.touchCount == 1)
			{
				RaycastHit rch = new RaycastHit();
				if(Physics.Raycast(touchOrbit.camera.ScreenPointToRay(Input.touches[0].position), out rch, Mathf.Infinity, TERRAIN_LAYERMASK))
				{
					// A hit on WALKABLE_LAYER targets the exact hit point. A hit on any other
					// layer in the mask uses the collider's transform at ground height, so an
					// object at (3, 2, 5) gives the target (3, 0, 5).
					if(rch.collider.gameObject.layer == WALKABLE_LAYER)
					{
						touchLocalMovement.setTargetPosition(rch.point);
					}
					else
					{
						touchLocalMovement.setTargetPosition(new Vector3(rch.transform.position.x, 0f, rch.transform.position.z));
					}
				}
			}
		}
		// Cleared even when the checks failed, so a rejected tap is not retried on later frames.
		_doMultiTapAction = false;
	}
	
	public static void ToggleFreeCamMode()
	{
		EnableFreeCamMode(!IsInFreeMode);
	}
	
	public static void EnableFreeCamMode(bool b)
	{
		IsInFreeMode = b;
		
		_Instance.touchOrbit.lockXRotation = !b;
		_Instance.touchOrbit.lockYRotation = !b;
		_Instance.touchLocalMovement.setEnabled(!b);
		
		_Instance.navigationPanelController.openPanelBtn.switchToOnSelectedTexture(b);
		
		// Outside the current player's shop, both panel flags are false. Inside it, the first flag
		// follows orbit mode and the second follows free mode.
		if(!GameData.IsCurrentPlayerShop())
		{
			GameView.ShowBottomGamePanel(false, false);
		}
		else
		{
			GameView.ShowBottomGamePanel(!b, b);
		}
		
		if(b)
		{
			_Instance.touchOrbitControl.modeWithTouchCount[0] = TouchOrbitControl.ManiputeMode.PAN;
			NavigationPanelController.ShowFreeCamBtnsGroup(true);
			_Instance.navigationPanelController.freeCamBtn.switchToOnSelectedTexture(true);
			_Instance.navigationPanelController.panCamBtn.switchToOnSelectedTexture(false);
		}
		else
		{
			_Instance.touchOrbitControl.modeWithTouchCount[0] = TouchOrbitControl.ManiputeMode.ORBIT;
			NavigationPanelController.ShowFreeCamBtnsGroup(false);
			// The angles are stored on the way out so the next session can restore them, but they
			// are written to disk only when SaveAfterEdit is true.
			GameData.OptionsDatas.camAngleX = _Instance.touchOrbit.x;
			GameData.OptionsDatas.camAngleY = _Instance.touchOrbit.y;
			
			if(SaveAfterEdit)
			{
				GameData.SaveOptionsData();
			}
		}
	}
	
	/// <summary>
	/// Ends by calling EnableFreeCamMode(true), so this also enters free mode if it was not already
	/// active.
	/// </summary>
	public void switchFreeModeToCamRotation()
	{
		touchLocalMovement.setEnabled(false);
		_Instance.touchOrbit.lockXRotation = false;
		_Instance.touchOrbit.lockYRotation = false;
		
		EnableFreeCamMode(true);
		
		navigationPanelController.freeCamBtn.switchToOnSelectedTexture(true);
		navigationPanelController.panCamBtn.switchToOnSelectedTexture(false);
	}
	
	/// <summary>
	/// Does not call EnableFreeCamMode, so IsInFreeMode is unchanged; only the rotation locks,
	/// local movement and button textures change.
	/// </summary>
	public void switchFreeModeToCamPan()
	{
		touchLocalMovement.setEnabled(true);
		_Instance.touchOrbit.lockXRotation = true;
		_Instance.touchOrbit.lockYRotation = true;
		
		navigationPanelController.freeCamBtn.switchToOnSelectedTexture(false);
		navigationPanelController.panCamBtn.switchToOnSelectedTexture(true);
	}
	
	public static void ResetCamAngle()
	{
		_Instance.touchOrbit.y = 30f;
		// In C#, % keeps the sign of the dividend, so -100 % 360 is -100, and adding 360 gives
		// 260. That falls in [180, 270), so the yaw snaps to 225. Likewise 400 becomes 40 and
		// snaps to 45.
		float x = _Instance.touchOrbit.x % 360f;
		if(x < 0)
		{
			x += 360f;
		}
		if(x >= 180 && x < 270)
		{
			_Instance.touchOrbit.x = 225f;
		}
		else if(x >= 270 && x < 360)
		{
			_Instance.touchOrbit.x = 315f;
		}
		else if(x >= 0 && x < 90)
		{
			_Instance.touchOrbit.x = 45f;
		}
		else if(x >= 90 && x < 180)
		{
			_Instance.touchOrbit.x = 135f;
		}
	}
}
