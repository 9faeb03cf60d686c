using UnityEngine;

/// <summary>
/// Shows a customer's mood over its head: r_icon gets the texture of the emotion, indexed by
/// EmotionType (the None slot is unused: None hides the icon).
/// </summary>
public class EmoticonSwitcher : MonoBehaviour
{
	public Renderer r_icon;
	
	public Texture[] t_emoticons;
	
	public void setEmoticon(EmotionType et)
	{
		if(et == EmotionType.None)
		{
			r_icon.enabled = false;
			return;
		}
		r_icon.material.mainTexture = t_emoticons[(int)et];
		r_icon.enabled = true;
	}
}
