using UnityEngine;

/// <summary>
/// The point the orbit camera looks at (TouchOrbit.cameraPanAgent). It eases towards its target
/// position, or follows a reference transform while one is set; while enabled, drags pan it over
/// the ground.
/// </summary>
public class TouchLocalMovement : MonoBehaviour
{
	/// <summary>
	/// World units per pixel of drag.
	/// </summary>
	public float panSpeed = 0.02f;
	
	/// <summary>
	/// Share of the remaining way covered per second, scaled by TouchOrbit.NavigationSpeedScaler.
	/// </summary>
	public float moveSpeed = 3f;
	
	private bool _isEnabled = true;
	private Vector3 _targetPosition;
	private Transform _referenceDestination;
	
	void Awake()
	{
		_targetPosition = transform.position;
	}
	
	void Update()
	{
		if(_referenceDestination != null)
		{
			_targetPosition = _referenceDestination.position;
		}
		transform.position = Vector3.Lerp(transform.position, _targetPosition, Mathf.Clamp01(moveSpeed * TouchOrbit.NavigationSpeedScaler * Time.deltaTime));
	}
	
	public void setEnabled(bool b)
	{
		_isEnabled = b;
	}
	
	public void setTargetPosition(Vector3 pos)
	{
		_targetPosition = pos;
	}
	
	/// <summary>
	/// Follows t until it is set back to null.
	/// </summary>
	public void setReferenceDestination(Transform t)
	{
		_referenceDestination = t;
	}
	
	/// <summary>
	/// Pans the target against a drag of screenDelta pixels, seen from a camera turned yaw degrees,
	/// so the ground follows the finger. Returns false while disabled.
	/// </summary>
	public bool pan(Vector2 screenDelta, float yaw)
	{
		if(!_isEnabled)
		{
			return false;
		}
		float rad = yaw * Mathf.PI / 180f;
		Vector3 right = new Vector3(Mathf.Cos(rad), 0f, -Mathf.Sin(rad));
		Vector3 forward = new Vector3(Mathf.Sin(rad), 0f, Mathf.Cos(rad));
		_targetPosition -= (right * screenDelta.x + forward * screenDelta.y) * panSpeed;
		return true;
	}
}
