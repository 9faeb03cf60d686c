/*
 * Shows comic pages one prefab at a time, plays timed sound cues for each page, and goes to the
 * store scene after the last page or on close. Start forces music and sound on for the comic and
 * remembers the earlier settings so leaveComicPage can turn them back. ComicBtn clicks arrive
 * through clickedBtn, which moves the shared page index and calls updateComicPage to swap the page
 * object, restart the audio cues and refresh the page buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class ComicType
{
	public string comicPath;
	public List<ComicTypeAudio> comicTypeAudio;

}



[System.Serializable]
public class ComicTypeAudio
{
	public string audioName;
	public float playTime;
}

public class ComicController : MonoBehaviour 
{
	
	public ComicType[] comicType;
	public GameObject comicObj;
	
	public GameObject nextPageBtn;
	public GameObject previousPageBtn;
	
	/// <summary>
	/// Static, so the page index is shared by every instance and survives between scenes;
	/// startComic resets it to 0.
	/// </summary>
	private static int currentPage;
	
	private bool _canClickBtn = true;
	
	bool _isSwitchOnBGM;
	bool _isSwitchOnSFX;
	
	public static Action OnFinishComic;
	
	void Awake()
	{
		addListener();	
	}	
	
	void OnDestroy()
	{
		removeListener();	
	}
	
	
	void Start () 
	{
		// When another controller exists, this one destroys itself before touching audio or pages.
		if(FindObjectsOfType(typeof(ComicController )).Length > 1)
		{
			Debug.LogWarning("more than 1 Comic Controller");
			DestroyImmediate(this.gameObject);
			return;
		}
		// The settings read here are kept so leaveComicPage can toggle back exactly the ones
		// forced on below.
		_isSwitchOnBGM = AudioController.GetAudioController().isMusicOn;
		_isSwitchOnSFX = AudioController.GetAudioController().isSoundOn;
		if(!_isSwitchOnBGM)
		{
			AudioController.ToggleMusic();
		}
		if(!_isSwitchOnSFX)
		{
			AudioController.ToggleSound();
		}
		if(!AudioController.GetBGMAudioSource().isPlaying)
		{
			AudioController.PlayMusic(0);
		}
		startComic();
	}
	
	public void startComic()
	{
		currentPage = 0;
		updateComicPage();
	}
	
	private void addListener()
	{
	}
	
	private void removeListener()
	{
	}
	
	void onQuestDialogActive(List<string> ls)
	{
		if(ls.Count > 0)
		{
			_canClickBtn = false;
		}
		else
		{
			_canClickBtn = true;
		}
	}
	
	
	
	public void updateComicPage()
	{
		if(comicObj != null)
		{
			UnityEngine.Object.Destroy(comicObj );
		}
		OptimizationUtils.UnloadResourceAssets(260f);
		// Loads the prefab for currentPage and parents it under this object at its origin, with
		// this object's scale.
		comicObj = (GameObject)Instantiate(Resources.Load(comicType[currentPage].comicPath ));
		comicObj.transform.parent = this.gameObject .transform;
		comicObj.transform.localPosition = Vector3.zero;
		comicObj.transform.localScale = this.gameObject.transform.localScale;

		readyAudio(comicType[currentPage].comicTypeAudio);
		updatePageBtn();
	}
	
	public void readyAudio(List<ComicTypeAudio> cta)
	{
		AudioController.StopSoundEff();
		// Stopping by name cancels cues still waiting from the previous page, so they do not play
		// over the new page.
		StopCoroutine("playAudio");
		for(int i = 0; i < cta.Count; i++)
		{
			// Each cue runs in its own coroutine, so every delay counts from when the page is
			// shown; e.g. cues at 0.5 and 2 seconds play 1.5 seconds apart.
			StartCoroutine("playAudio", cta[i]);
		}
	}
	
	public IEnumerator playAudio(ComicTypeAudio cta)
	{
		yield return new WaitForSeconds (cta.playTime);
		AudioController.PlayOneShot(cta.audioName);
	}
	
	public void leaveComicPage()
	{
		if(comicObj != null)
		{
			UnityEngine.Object.Destroy(comicObj );
		}
		
		
		
		if(!_isSwitchOnBGM)
		{
			AudioController.ToggleMusic();
		}
		if(!_isSwitchOnSFX)
		{
			AudioController.ToggleSound();
		}
		
		previousPageBtn.SetActiveRecursively(false);
		nextPageBtn.SetActiveRecursively(false);
		
		FlurryController.LogEvent("Finish Comic");

		// Records in PlayerPrefs that the story has been finished.
		PlayerPrefs.SetInt("FinishStory", 1);
		OptimizationUtils.UnloadResourceAssets(260f);
		LoadScene.LoadLevel("store",true,true);
		
		
		// Listeners are invoked after the scene load has been requested.
		if(OnFinishComic != null)
		{
			OnFinishComic.Invoke();
		}
	}
	
	public void updatePageBtn()
	{
		// The previous button is hidden only on the first page.
		if(currentPage == 0)
		{
			previousPageBtn.SetActiveRecursively(false);
		}
		else
		{
			previousPageBtn.SetActiveRecursively(true);
		}
		
		
		if(comicType.Length > currentPage)
		{
			nextPageBtn.SetActiveRecursively(true);
		}
		else
		{
			nextPageBtn.SetActiveRecursively(false);
		}
	}
	
	public void clickedBtn(ComicBtnType cbt)
	{
		
		switch(cbt)
		{
			case ComicBtnType.Close:
			AudioController.PlayOneShot(6);
			leaveComicPage();
			break;
			
			
			case ComicBtnType.NextPage:
			AudioController.PlayOneShot(6);
			clickNext();
			break;
			
			case ComicBtnType.PreviousPage:
			AudioController.PlayOneShot(6);
			// Going back from page 0 stays at 0 because of the Max clamp and just reloads the
			// first page.
			currentPage--;
			currentPage = Mathf.Max(currentPage, 0);
			updateComicPage();
			break;
		}
	}
	
	public void clickNext()
	{
		// On the last page the next button ends the comic; e.g. with 3 pages, index 2 leaves
		// instead of advancing.
		if(currentPage == comicType.Length - 1)
		{
			leaveComicPage();
		}
		else
		{
			currentPage++;
			currentPage = Mathf.Clamp(currentPage, 0, comicType.Length -1);	
			updateComicPage();
		}
	}
	
}
