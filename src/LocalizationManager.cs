/*
 * On iPhone only, matches the game's localization to the device language at start-up: it reads the
 * system language and the current localization, and switches only when they differ.
 */
using UnityEngine;
using System.Collections.Generic;


public class LocalizationManager : MonoBehaviour 
{
	public static SystemLanguage CurrentPlatformLanguage;
	public static LanguageCode CurrentLocalizationSysLanguage;
	
	private static Dictionary <string, int> cq;
	
	
	void Start () 
	{
		
		
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return;
		}
		
		languageChecking();
		updateLanguage();
		
	}
	

	
	private void languageChecking()
	{
		
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return;
		}
		
		
		CurrentPlatformLanguage = Application.systemLanguage; 
		CurrentLocalizationSysLanguage = Language.currentLanguage;  
	}
	
	
	private void updateLanguage()
	{
		
		
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return;
		}
		
		// Languages with no case below, or whose case sets nothing, stay on English; e.g. French
		// maps to EN.
		LanguageCode toLanguage = LanguageCode.EN;
		
		switch (CurrentPlatformLanguage.ToString ()) 
		{
				case "English":
				toLanguage = LanguageCode.EN;
				break;
				
				case "Japanese":
				toLanguage = LanguageCode.JA;
				break;
				
				case "Italian":
				break;
				
				case "Spanish":
				break;
				
				case "German":
				break;
				
				case "Portuguese":
				break;
				
				case "French":
				break;
				
				case "Korean":
				toLanguage = LanguageCode.KO;
				break;
				
				case "Chinese":
				break;
				
				default:
				toLanguage = LanguageCode.EN;
				break;
				
		}
		
		
		switchLanguage(toLanguage);
		
	}
	
	
	
	private void switchLanguage(LanguageCode toLanguage)
	{
		
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return;
		}
		
		
		// Skips the switch when the localization already matches; e.g. a Japanese device already
		// showing JA only logs.
		if (toLanguage != CurrentLocalizationSysLanguage)
		{
			Debug.Log("change language to " + toLanguage);
			Language.SwitchLanguage(toLanguage); 
		}
		else
		{
			Debug.Log("no need change language");
		}
	}
	
}
