/*
 * Title overlay that survives scene loads. After any scene other than 0 or 1 it fades to
 * transparent, then deactivates itself. enableLoadingScreen turns it back on at full opacity.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour 
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void enableLoadingScreen()
	{
		gameObject.SetActiveRecursively(true);
		gameObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,1);
	}
	
	void OnLevelWasLoaded(int level)
	{
		if(level!=0 && level!=1)
		{
			iTween.ColorTo(gameObject, iTween.Hash("a", 0, "time", 1f, "oncomplete","onFadedOut"));
		}
	}
	
	void onFadedOut()
	{
		gameObject.SetActiveRecursively(false);
	}
	
}
