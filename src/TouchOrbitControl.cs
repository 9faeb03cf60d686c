using UnityEngine;

/// <summary>
/// Turns drags that touch no UI into camera moves: modeWithTouchCount[n - 1] says what a drag with
/// n fingers does first, ORBIT turning touchOrbit and PAN moving its pan agent; when that is locked
/// or disabled the drag does the other.
/// </summary>
public class TouchOrbitControl : MonoBehaviour
{
	public enum ManiputeMode
	{
		ORBIT,
		PAN
	}
	
	public TouchOrbit touchOrbit;
	
	public ManiputeMode[] modeWithTouchCount = new ManiputeMode[] { ManiputeMode.ORBIT, ManiputeMode.PAN };
	
	void Update()
	{
		int count = Input.touchCount;
		if(count == 0 || count > modeWithTouchCount.Length || !FingerManagerSystem.CanPassTest(0))
		{
			return;
		}
		
		// The fingers' mean movement this frame.
		float dx = 0f, dy = 0f;
		foreach(Touch touch in Input.touches)
		{
			if(touch.phase == TouchPhase.Moved)
			{
				dx += touch.deltaPosition.x / count;
				dy += touch.deltaPosition.y / count;
			}
		}
		if(dx == 0f && dy == 0f)
		{
			return;
		}
		Vector2 delta = new Vector2(dx, dy);
		
		if(modeWithTouchCount[count - 1] == ManiputeMode.ORBIT)
		{
			if(!touchOrbit.rotate(delta))
			{
				touchOrbit.cameraPanAgent.pan(delta, touchOrbit.x);
			}
		}
		else
		{
			if(!touchOrbit.cameraPanAgent.pan(delta, touchOrbit.x))
			{
				touchOrbit.rotate(delta);
			}
		}
	}
}
