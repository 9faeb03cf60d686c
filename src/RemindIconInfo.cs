/*
 * Pulses selected remind icons: on Start it records the icon's scale, and for the OpenAidan and
 * ShortChallenge types only, iTween loops x and y linearly between the original and 1.5 times that
 * size. Each half-cycle takes 0.5 seconds, and z stays unchanged.
 */
using UnityEngine;

public class RemindIconInfo : MonoBehaviour {

	public RemindIconType remindIconType;

	private Vector3 _OrgScale;

	private float scaleRatio = 1.5f;
	private float scaleTime = 0.5f;
	private iTween.LoopType	loopType = iTween.LoopType.pingPong;
	private iTween.EaseType	easeType = iTween.EaseType.linear;

	// Use this for initialization
	void Start () 
	{
		// Must be captured before the tween starts, because scaleIcon multiplies this value.
		_OrgScale = gameObject.transform.localScale;

		scaleIcon();
	}

	#region function

	public void scaleIcon()
	{
	
			if(remindIconType == RemindIconType.OpenAidan || remindIconType == RemindIconType.ShortChallenge)
			iTween.ScaleTo(gameObject, iTween.Hash ("x", _OrgScale.x * scaleRatio, "y", _OrgScale.y * scaleRatio, "time", scaleTime, "looptype", loopType, "easetype", easeType));
	}

	#endregion
}
