/*
 * Maps each CameraType to its configured Camera in a static dictionary filled in Awake, so
 * EnableCam can switch a camera on or off by its type. If two units share a type, the later one
 * wins, and an unregistered type makes EnableCam throw KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour
{
	[System.Serializable]
	public class CameraUnit
	{
		public CameraType camType;
		public Camera cam;
	}
	
	public CameraUnit[] cameraUnits;
	
	private static Dictionary<CameraType, CameraUnit> CameraUnitMaps = new Dictionary<CameraType, CameraUnit>();
	
	private void Awake()
	{
		// A second manager destroys itself before registering, so the first manager's entries stay
		// in place.
		if(FindSceneObjectsOfType(typeof(CameraManager)).Length > 1)
		{
			Debug.LogWarning("More than 1 CameraManager?");
			DestroyImmediate(gameObject);
			return;
		}
		
		foreach(CameraUnit unit in cameraUnits)
		{
			CameraUnitMaps[unit.camType] = unit;
		}
	}
	
	public static void EnableCam(CameraType ct, bool b)
	{
		CameraUnitMaps[ct].cam.enabled = b;
	}
}
