/*
 * A touch button that drives a TouchOrbit camera according to its ControlMode. The zoom modes act
 * for as long as the finger stays or moves, while the rotate, free-camera, pan and reset modes act
 * once, when the finger lifts. Each finger handler sets _isFingerOn. When
 * changeTextureOnTouchOnOFf is set, Update compares that flag with the previous frame's value and
 * swaps the selected and unselected textures only when the touch state changes.
 */
using UnityEngine;

public class Btn_TouchOrbitControl : MonoBehaviour
{
	public enum ControlMode
	{
		RotateC,
		RotateCC,
		Free,
		Reset,
		OpenFreeCamPanel,
		FreePan,
		ZoomIn,
		ZoomOut
	}
	
	public TouchOrbit touchOrbit;
	public ControlMode controlMode;
	public Texture2D t_onNotSelected;
	public Texture2D t_onSelected;
	public bool changeTextureOnTouchOnOFf;
	
	/// <summary>
	/// Holds the value _isFingerOn had at the end of the last Update, so Update can detect when a
	/// touch starts or ends.
	/// </summary>
	private bool _isPreviousFingerOn;
	private bool _isFingerOn;
	
	private void FingerBegin()
	{
		_isFingerOn = true;
		switch(controlMode)
		{
		case ControlMode.ZoomIn:
			AudioController.PlayOneShot(0);
			break;
		case ControlMode.ZoomOut:
			AudioController.PlayOneShot(0);
			break;
		}
	}
	
	private void FingerStay()
	{
		fingerStayAction();
	}
	
	private void FingerMove()
	{
		fingerStayAction();
	}
	
	/// <summary>
	/// A cancelled touch only clears the flag and runs none of the release actions, so it does not
	/// rotate the camera or toggle a mode.
	/// </summary>
	private void FingerCancel()
	{
		_isFingerOn = false;
	}
	
	private void FingerEnd()
	{
		_isFingerOn = false;
		switch(controlMode)
		{
		case ControlMode.RotateC:
			AudioController.PlayOneShot(0);
			// The camera turns in quarter steps, so 45 becomes 135. The angle is not wrapped here;
			// ResetCamAngle brings it back into range with a modulo.
			touchOrbit.x += 90;
			break;
		case ControlMode.RotateCC:
			AudioController.PlayOneShot(0);
			touchOrbit.x	-= 90;
			break;
		case ControlMode.OpenFreeCamPanel:
			AudioController.PlayOneShot(0);
			FreeCamController.ToggleFreeCamMode();
			break;
		case ControlMode.Free:
			AudioController.PlayOneShot(0);
			FreeCamController.GetInstance().switchFreeModeToCamRotation();
			break;
		case ControlMode.FreePan:
			AudioController.PlayOneShot(0);
			FreeCamController.GetInstance().switchFreeModeToCamPan();
			break;
		case ControlMode.Reset:
			AudioController.PlayOneShot(0);
			FreeCamController.ResetCamAngle();
			break;
		}
	}
	
	public void switchToOnSelectedTexture(bool b)
	{
		if(b)
		{
			renderer.material.mainTexture = t_onSelected;
		}
		else
		{
			renderer.material.mainTexture = t_onNotSelected;
		}
	}
	
	/// <summary>
	/// Zooming is time-based at 4 units per second, so holding the button for 0.5 s changes the
	/// distance by 2. It also sets _isFingerOn again on every stay or move.
	/// </summary>
	private void fingerStayAction()
	{
		_isFingerOn = true;
		switch(controlMode)
		{
		case ControlMode.ZoomIn:
			touchOrbit.setDistance(touchOrbit.distance - Time.deltaTime * 4 );
			touchOrbit.updateAttributes();
			break;
		case ControlMode.ZoomOut:
			touchOrbit.setDistance(touchOrbit.distance + Time.deltaTime * 4 );
			touchOrbit.updateAttributes();
			break;
		}
	}
	
	private void Update()
	{
		if(changeTextureOnTouchOnOFf)
		{
			// The texture changes only on a transition, so a texture set through
			// switchToOnSelectedTexture is not overwritten every frame while the state stays the
			// same.
			if(_isPreviousFingerOn && !_isFingerOn)
			{
				renderer.material.mainTexture = t_onNotSelected;
			}
			else if(!_isPreviousFingerOn && _isFingerOn)
			{
				renderer.material.mainTexture = t_onSelected;
			}
		}
		_isPreviousFingerOn = _isFingerOn;
	}
}
