using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Raycasts the touches from cam and sends the touch messages, with a FingerTouch, to the object a
/// touch began on: FingerBegin, then FingerMove or FingerStay each frame, and FingerEnd when the
/// finger lifts over it or FingerCancel when it lifts elsewhere, is cancelled, or this manager is
/// disabled. Receivers may declare the handlers with or without the FingerTouch parameter.
/// </summary>
public class FingerManager : MonoBehaviour
{
	public Camera cam;
	
	/// <summary>
	/// Layers the raycast can hit.
	/// </summary>
	public LayerMask layers = -1;
	
	/// <summary>
	/// Order among the managers (see FingerManagerSystem): 0 is tried first.
	/// </summary>
	public int passLayer;
	
	private Dictionary<int, FingerTouch> _fingerTouches = new Dictionary<int, FingerTouch>();
	
	void OnEnable()
	{
		FingerManagerSystem.register(this);
	}
	
	void OnDisable()
	{
		FingerManagerSystem.unregister(this);
		foreach(FingerTouch ft in new List<FingerTouch>(_fingerTouches.Values))
		{
			send(ft, "FingerCancel");
		}
		_fingerTouches.Clear();
	}
	
	void Update()
	{
		FingerManagerSystem.processTouches();
	}
	
	public bool hasTouch()
	{
		return _fingerTouches.Count > 0;
	}
	
	/// <summary>
	/// Takes the touch when its ray hits something on this manager's layers.
	/// </summary>
	public bool beginTouch(Touch touch)
	{
		RaycastHit rch;
		Ray ray = cam.ScreenPointToRay(touch.position);
		if(!Physics.Raycast(ray, out rch, Mathf.Infinity, layers.value))
		{
			return false;
		}
		FingerTouch ft = new FingerTouch();
		ft.fingerId = touch.fingerId;
		ft.position = touch.position;
		ft.hitPt = rch.point;
		ft.hitObject = rch.collider.gameObject;
		ft.hitDistance = Vector3.Distance(ray.origin, rch.point);
		_fingerTouches[touch.fingerId] = ft;
		send(ft, "FingerBegin");
		return true;
	}
	
	public void updateTouch(Touch touch)
	{
		FingerTouch ft;
		if(!_fingerTouches.TryGetValue(touch.fingerId, out ft))
		{
			return;
		}
		ft.position = touch.position;
		bool isOver = updateHitPoint(ft);
		
		switch(touch.phase)
		{
		case TouchPhase.Moved:
			send(ft, "FingerMove");
			break;
		case TouchPhase.Stationary:
			send(ft, "FingerStay");
			break;
		case TouchPhase.Ended:
			_fingerTouches.Remove(touch.fingerId);
			send(ft, isOver ? "FingerEnd" : "FingerCancel");
			break;
		case TouchPhase.Canceled:
			_fingerTouches.Remove(touch.fingerId);
			send(ft, "FingerCancel");
			break;
		}
	}
	
	/// <summary>
	/// Moves hitPt under the finger; returns whether the finger is still over the touched object.
	/// Off the object the point stays at the depth of the first hit, so drags keep going.
	/// </summary>
	private bool updateHitPoint(FingerTouch ft)
	{
		Ray ray = cam.ScreenPointToRay(ft.position);
		RaycastHit rch;
		if(Physics.Raycast(ray, out rch, Mathf.Infinity, layers.value) && rch.collider.gameObject == ft.hitObject)
		{
			ft.hitPt = rch.point;
			return true;
		}
		ft.hitPt = ray.origin + ray.direction * ft.hitDistance;
		return false;
	}
	
	private void send(FingerTouch ft, string message)
	{
		// The object may have been destroyed by an earlier message of this touch.
		if(ft.hitObject != null)
		{
			ft.hitObject.SendMessage(message, ft, SendMessageOptions.DontRequireReceiver);
		}
	}
}
