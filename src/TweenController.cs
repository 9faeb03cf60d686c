/*
 * Shows and hides panels described by a TweenElement, either instantly or with iTween move, scale
 * and colour tweens. A panel's optional background blocker is enabled by growing its BoxCollider
 * to unit size, and is released by shrinking the collider to zero. Its alpha goes to 0.65 when
 * shown and to 0 when hidden. Each animated call creates a throwaway GameObject with a
 * TweenController that receives iTween's completion message and then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class TweenController : MonoBehaviour {

	private const float alphaValue = 0.65f;
	private const float aspectRatio = 1.5f;

	public GameObject mainObject;
	
	public static TweenController CreateInstance()
	{
		GameObject go = new GameObject();
		return go.AddComponent<TweenController>();
	}

	/// <summary>
	/// Instant variant: ActiveDisplay activates the panel and snaps the blocker to 0.65 alpha,
	/// while DeactiveDisplay shrinks the collider and deactivates the panel. Other tween types do
	/// nothing here.
	/// </summary>
	public static void NoTweenMovementDispaly(TweenElement te, TweenType tt)
	{
		//check bg existed
		if (tt == TweenType.ActiveDisplay)
		{
			float alpha = 0f;

			te.mainObject.SetActiveRecursively(true);
			
			//check maxAlpha
			alpha = alphaValue;
			
			//check background blocker exised
			if (te.backgroundBlocker != null)
			{
				//change blacker size for achieve 'user can't click other thing on the screen'
				BoxCollider bc =  te.backgroundBlocker.GetComponent<BoxCollider>();
				bc.size = new Vector3(1.0f, 1f, 1f);
				
				BlockerCounter.IncreaseCountBlocker();

				//iTween set bacckground alpha for display
				iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", alpha, "time", 0));
			}

		} else if (tt == TweenType.DeactiveDisplay) {

			if (te.backgroundBlocker != null)
			{
				//move blocker part to undisplay place
				BoxCollider bc =  te.backgroundBlocker.GetComponent<BoxCollider>();
				bc.size = Vector3.zero;
			}


			te.mainObject.SetActiveRecursively(false);

			// Decrements only when there is a blocker, matching showing, which only increments when there
			// is one.
			if (te.backgroundBlocker != null)
				BlockerCounter.DecreaseCountBlocker();
		}
	}
	
	public static void TweenMovement(TweenElement te)
	{
		TweenMovement(te, te.tweenType);
	}
	
	
	public static void TweenMovement (TweenElement te, TweenType tt)
	{
		// The helper object exists only to receive the oncomplete message, and each callback
		// destroys it.
		TweenController tc = TweenController.CreateInstance();
		GameObject go = tc.gameObject;

		
		Vector3 position = Vector3.zero;
		float alpha = 0f;
		Vector3 scale = Vector3.zero;
		
		Hashtable htMove = new Hashtable();
		Hashtable htScale = new Hashtable();


		//set Ease Type
		
		iTween.EaseType easeType = iTween.EaseType.linear;
		
		if (tt == TweenType.ActiveDisplay)
		{
			//change colloder
			if (te.backgroundBlocker != null)
			{
				BoxCollider bc =  te.backgroundBlocker.GetComponent<BoxCollider>();
				
				bc.size = new Vector3(1.0f, 1f, 1f);
				
				// Alpha is snapped to 0 first so that the later fade to 0.65 starts from
				// transparent.
				iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", 0, "time", 0));
			}
			
			//check maxAlpha
			alpha = alphaValue;
			
			
			//set position
			position = te.displayPosition;
			
			easeType = iTween.EaseType.easeOutExpo;
			
		}
		else if (tt == TweenType.MoveHide)
		{
			//change colloder
			alpha = 0f;
			position = te.hidePosition;
			
			if (te.backgroundBlocker != null)
			{
				BoxCollider bc =  te.backgroundBlocker.GetComponent<BoxCollider>();
				
				bc.size = Vector3.zero;
			}
			easeType = iTween.EaseType.easeOutExpo;
		}
		else if (tt == TweenType.ScaleDisplay)
		{
			// easeOutBack is used only when a blocker exists; without one the scale tween stays
			// linear.
			if (te.backgroundBlocker != null)
			{
				//set alpha
				iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", 0, "time", 0));
				
				//change easing, for scale change look smooth
				easeType = iTween.EaseType.easeOutBack;
			}
			
			//check maxAlpha
			alpha = alphaValue;
			
			
			//calc widwerscreen
			float widerRatio = ((float)Screen.width / (float)Screen.height) / aspectRatio;
			
			
			//don't change scale on 3:2 or wider
			if (widerRatio > 1.0f)
				widerRatio = 1.0f;
			
			// Scaling starts at scaleMinSize and grows to scaleOrgSize times widerRatio in x and y
			// only. A 1024×768 screen gives 1.333 / 1.5 ≈ 0.889, shrinking the panel, while 16:9
			// gives 1.185, which is clamped to 1.
			te.mainObject.transform.localScale = new Vector3(te.scaleMinSize.x, te.scaleMinSize.y, te.scaleMinSize.z);
			scale = new Vector3(te.scaleOrgSize.x*widerRatio, te.scaleOrgSize.y*widerRatio, te.scaleOrgSize.z);
		}
		else if (tt == TweenType.ScaleHide)
		{
			alpha = 0f;
			scale = te.scaleMinSize;
			
			easeType = iTween.EaseType.easeInCubic;
		}
		
		//setActive on right object
		
		if (tt == TweenType.ActiveDisplay && te.mainObject.active == false
		    || tt == TweenType.ScaleDisplay && te.mainObject.active == false)
		{
			// Only the display types switch the panel on up front; hide types leave it active
			// until their completion callback.
			te.mainObject.SetActiveRecursively(true);
		}
		
		//tween for position
		if (tt == TweenType.MoveHide || tt == TweenType.ActiveDisplay)
		{
			htMove = iTween.Hash("x", position.x,
			                     "y", position.y,
			                     "islocal", true,
			                     "time", te.transitionTime,
			                     "easetype", easeType);
			// The completion message goes to the helper with the panel as its argument.
			// ScaleDisplay reuses the move-complete handler, which only destroys the helper.
			htMove["oncompletetarget"] = go;
			if (tt == TweenType.MoveHide)
				htMove["oncomplete"] = "onTweenControllerMoveComplete_hide";
			else
				htMove["oncomplete"] = "onTweenControllerMoveComplete";
			
			htMove["oncompleteparams"] = te.mainObject;
		}
		else if (tt == TweenType.ScaleHide || tt == TweenType.ScaleDisplay)
		{
			htScale = iTween.Hash("x", scale.x,
			                      "y", scale.y,
			                      "z", scale.z,
			                      "islocal", true,
			                      "time", te.transitionTime,
			                      "easetype", easeType);
			htScale["oncompletetarget"] = go;
			if (tt == TweenType.ScaleHide)
				htScale["oncomplete"] = "onTweenControllerScaleComplete_hide";
			else
				htScale["oncomplete"] = "onTweenControllerMoveComplete";
			
			htScale["oncompleteparams"] = te.mainObject;
		}
		
		
		
		//tween
		
		iTween.Stop(te.mainObject);
		
		
		// Any tween still running on the panel was stopped just above, so a new show or hide
		// replaces one in progress.
		if (tt == TweenType.ActiveDisplay || tt == TweenType.MoveHide)
		{
			iTween.MoveTo(te.mainObject, htMove);
		}
		else if (tt == TweenType.ScaleHide || tt == TweenType.ScaleDisplay)
		{
			iTween.ScaleTo(te.mainObject, htScale);
		}
		if (te.backgroundBlocker != null)
		{
			iTween.Stop(te.backgroundBlocker);
			// The blocker fades linearly to the chosen alpha over the same transitionTime, after
			// any earlier colour tween on it is stopped.
			iTween.ColorTo(te.backgroundBlocker, iTween.Hash("a", alpha, "time", te.transitionTime, "easetype", iTween.EaseType.linear));
		}
		
	}
	
	public void onTweenControllerMoveComplete (GameObject go)
	{
		// Unity's bool test on gameObject is false once the helper has been destroyed.
		if (gameObject)
		{
			Destroy(gameObject);
		}
	}
	public void onTweenControllerMoveComplete_hide (GameObject go)
	{
		if (gameObject)
		{
			go.SetActiveRecursively(false);
			Destroy(gameObject);
		}
	}
	public void onTweenControllerScaleComplete_hide (GameObject go)
	{
		if (gameObject)
		{
			go.SetActiveRecursively(false);
			Destroy(gameObject);
		}
	}
}

/// <summary>
/// Per-panel tween settings set in the inspector: positions and scales for the shown and hidden
/// states, the panel, its optional blocker, the default tween type and the duration.
/// </summary>
[System.Serializable]
public class TweenElement {
	
	public Vector3 displayPosition; 
	public Vector3 hidePosition; 
	public Vector3 scaleOrgSize; 
	public Vector3 scaleMinSize;
	
	public GameObject mainObject;
	public GameObject backgroundBlocker;
	
	public TweenType tweenType;
	public float transitionTime;
}
