using UnityEngine;

/// <summary>
/// What a touch message (FingerBegin, FingerMove, FingerStay, FingerEnd, FingerCancel) carries.
/// FingerManager keeps one per finger from its start to its end.
/// </summary>
public class FingerTouch
{
	public int fingerId;
	
	/// <summary>
	/// Screen position of the finger.
	/// </summary>
	public Vector2 position;
	
	/// <summary>
	/// World point under the finger: on the touched object's collider, or at the depth of the first
	/// hit once the finger has left it.
	/// </summary>
	public Vector3 hitPt;
	
	/// <summary>
	/// The object hit when the touch began; it gets every message of this touch.
	/// </summary>
	public GameObject hitObject;
	
	public float hitDistance;
}
