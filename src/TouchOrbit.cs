using UnityEngine;

/// <summary>
/// Puts its camera on an orbit around cameraPanAgent: yaw x and pitch y in degrees, at distance.
/// Drags reach it through TouchOrbitControl.
/// </summary>
public class TouchOrbit : MonoBehaviour
{
	/// <summary>
	/// Scales how fast the pan agent travels (0.3 while a VIP is shown).
	/// </summary>
	public static float NavigationSpeedScaler = 1f;
	
	public TouchLocalMovement cameraPanAgent;
	
	public float x = 45f;
	public float y = 30f;
	public float distance = 10f;
	
	public float minDistance = 3f;
	public float maxDistance = 15f;
	public float yMinLimit = 10f;
	public float yMaxLimit = 80f;
	
	/// <summary>
	/// Degrees per pixel of drag.
	/// </summary>
	public float rotateSpeed = 0.3f;
	
	public bool lockXRotation = false;
	public bool lockYRotation = false;
	
	private float _initX, _initY, _initDistance;
	private bool _isCamRotateEnabled = true;
	
	void Awake()
	{
		_initX = x;
		_initY = y;
		_initDistance = distance;
	}
	
	void LateUpdate()
	{
		updateAttributes();
	}
	
	/// <summary>
	/// Places the camera for the current angles and distance now.
	/// </summary>
	public void updateAttributes()
	{
		// Back from the target by distance along the view turned by pitch y, then yaw x.
		float radX = x * Mathf.PI / 180f;
		float radY = y * Mathf.PI / 180f;
		Vector3 offset = new Vector3(-Mathf.Cos(radY) * Mathf.Sin(radX), Mathf.Sin(radY), -Mathf.Cos(radY) * Mathf.Cos(radX));
		transform.eulerAngles = new Vector3(y, x, 0f);
		transform.position = cameraPanAgent.transform.position + offset * distance;
	}
	
	public void setDistance(float d)
	{
		distance = Mathf.Clamp(d, minDistance, maxDistance);
	}
	
	/// <summary>
	/// Back to the angles and distance the camera started with.
	/// </summary>
	public void reset()
	{
		x = _initX;
		y = _initY;
		distance = _initDistance;
	}
	
	/// <summary>
	/// Touches turn and pan the camera again (dialogs switch this off).
	/// </summary>
	public void enableCamRotate()
	{
		_isCamRotateEnabled = true;
		cameraPanAgent.setEnabled(true);
	}
	
	public void disableCamRotate()
	{
		_isCamRotateEnabled = false;
		cameraPanAgent.setEnabled(false);
	}
	
	/// <summary>
	/// Turns by a drag of screenDelta pixels on the unlocked axes. Returns false when nothing may
	/// turn.
	/// </summary>
	public bool rotate(Vector2 screenDelta)
	{
		if(!_isCamRotateEnabled || (lockXRotation && lockYRotation))
		{
			return false;
		}
		if(!lockXRotation)
		{
			x += screenDelta.x * rotateSpeed;
		}
		if(!lockYRotation)
		{
			y = Mathf.Clamp(y - screenDelta.y * rotateSpeed, yMinLimit, yMaxLimit);
		}
		return true;
	}
}
