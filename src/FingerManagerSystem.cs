using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the enabled FingerManagers once a frame in the order of their passLayer (0 first, e.g. the
/// UI in front of the facilities). A touch belongs to the first manager whose raycast hits
/// something when it begins; the managers behind never see it.
/// </summary>
public static class FingerManagerSystem
{
	private static List<FingerManager> _managers = new List<FingerManager>();
	private static int _processedFrame = -1;
	
	public static void register(FingerManager fm)
	{
		// Managers of an unloaded scene may be gone without unregistering. When none is left the
		// frame count may have started over, so the next frame must be processed.
		_managers.RemoveAll(m => m == null);
		if(_managers.Count == 0)
		{
			_processedFrame = -1;
		}
		if(!_managers.Contains(fm))
		{
			_managers.Add(fm);
			_managers.Sort((a, b) => a.passLayer.CompareTo(b.passLayer));
		}
	}
	
	public static void unregister(FingerManager fm)
	{
		_managers.Remove(fm);
	}
	
	/// <summary>
	/// True when no current touch belongs to a manager at this layer or in front of it, i.e. the
	/// touches passed through those layers without hitting anything.
	/// </summary>
	public static bool CanPassTest(int layer)
	{
		processTouches();
		foreach(FingerManager fm in _managers)
		{
			if(fm.passLayer <= layer && fm.hasTouch())
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Called by every manager's Update (and by CanPassTest); only the first call of a frame works.
	/// </summary>
	public static void processTouches()
	{
		if(_processedFrame == Time.frameCount)
		{
			return;
		}
		_processedFrame = Time.frameCount;
		
		List<FingerManager> managers = new List<FingerManager>(_managers);
		foreach(Touch touch in Input.touches)
		{
			if(touch.phase == TouchPhase.Began)
			{
				MultiTapController.registerTap(touch.position);
				foreach(FingerManager fm in managers)
				{
					if(fm.beginTouch(touch))
					{
						break;
					}
				}
			}
			else
			{
				foreach(FingerManager fm in managers)
				{
					fm.updateTouch(touch);
				}
			}
		}
	}
}
