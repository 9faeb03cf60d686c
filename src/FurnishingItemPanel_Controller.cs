using UnityEngine;

/// <summary>
/// Furnishing item panel controller.
/// </summary>
public class FurnishingItemPanel_Controller : MonoBehaviour 
{
	public GameObject[] btn;
	
	public void switchBtn(int index, bool isOn, bool hideBtnIfOff)
	{
		Color color;
		// Disabling the collider stops taps even while a faded button stays visible.
		btn[index].collider.enabled = isOn;
		float _alpha = 1f;
		if(isOn == false) 
		{
			// Button remains active but faded if the setting of hideBtnIfOff is false.
			if(hideBtnIfOff == true) 
			{
				btn[index].SetActiveRecursively(false);
				return;
			}
			// Off but not hidden: shown at 30% opacity.
			_alpha = 0.3f;
		}
		
		btn[index].SetActiveRecursively(true);
		color = btn[index].renderer.material.color;
		btn[index].renderer.material.color = new Color(color.r, color.g, color.b, _alpha);
	}
	
	/// <summary>
	/// Defaults to fading rather than hiding.
	/// </summary>
	public void switchBtn(int index, bool isOn)
	{
		switchBtn(index, isOn, false);
	}
}
