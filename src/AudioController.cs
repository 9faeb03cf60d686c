using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The one sound player, reached through static calls. Effects are played by id (an index into
/// soundEffects, see AudioIDs.cs), by clip or by clip name; music by index into musics on the BGM
/// source. isSoundOn and isMusicOn (set from the options by GameController) silence effects and
/// music; switching one back on resumes the music or loops that were asked for.
/// Looped sounds on other sources (street, cars, appliances, host events) count as effects.
/// </summary>
public partial class AudioController : MonoBehaviour
{
	public AudioClip[] soundEffects;
	public AudioClip[] musics;
	
	public AudioSource bgmAudioSource;
	public AudioSource sfxAudioSource;
	
	public bool isMusicOn = true;
	public bool isSoundOn = true;
	
	public float fadeOutTime = 1f;
	
	private static AudioController _Instance;
	
	/// <summary>
	/// Whether music was asked for (PlayMusic/FadeInMusic) and not stopped since.
	/// </summary>
	private bool _isMusicWanted = false;
	
	/// <summary>
	/// Sources started by PlayMusic(AudioSource, AudioClip) and not stopped since.
	/// </summary>
	private List<AudioSource> _loopSources = new List<AudioSource>();
	
	private float _fadeTime;
	private float _fadeToVolume;
	private bool _stopAfterFade;
	
	void Awake()
	{
		if(_Instance != null && _Instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		DontDestroyOnLoad(gameObject);
		if(bgmAudioSource == null)
		{
			bgmAudioSource = gameObject.AddComponent<AudioSource>();
		}
		if(sfxAudioSource == null)
		{
			sfxAudioSource = gameObject.AddComponent<AudioSource>();
		}
	}
	
	/// <summary>
	/// The scene's AudioController, or a new one kept across scenes when there is none.
	/// </summary>
	public static AudioController GetAudioController()
	{
		if(_Instance == null)
		{
			new GameObject("AudioController").AddComponent<AudioController>();
		}
		return _Instance;
	}
	
	public static AudioSource GetBGMAudioSource()
	{
		return GetAudioController().bgmAudioSource;
	}
	
	public static bool IsMusicOn()
	{
		return GetAudioController().isMusicOn;
	}
	
	public static bool IsSoundOn()
	{
		return GetAudioController().isSoundOn;
	}
	
	public static void PlayOneShot(int id)
	{
		AudioController ac = GetAudioController();
		if(ac.soundEffects != null && id >= 0 && id < ac.soundEffects.Length)
		{
			PlayOneShot(ac.soundEffects[id]);
		}
	}
	
	public static void PlayOneShot(string clipName)
	{
		AudioController ac = GetAudioController();
		if(ac.soundEffects == null) return;
		foreach(AudioClip clip in ac.soundEffects)
		{
			if(clip != null && clip.name == clipName)
			{
				PlayOneShot(clip);
				return;
			}
		}
	}
	
	public static void PlayOneShot(AudioClip clip)
	{
		AudioController ac = GetAudioController();
		if(ac.isSoundOn && clip != null)
		{
			ac.sfxAudioSource.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// Plays clip on source, which may loop it; StopSoundEff(source) ends it.
	/// </summary>
	public static void PlayOneShot(AudioSource source, AudioClip clip)
	{
		if(GetAudioController().isSoundOn)
		{
			source.clip = clip;
			source.Play();
		}
	}
	
	public static void StopSoundEff()
	{
		GetAudioController().sfxAudioSource.Stop();
	}
	
	public static void StopSoundEff(AudioSource source)
	{
		source.Stop();
	}
	
	public static void PlayMusic(int index)
	{
		AudioController ac = GetAudioController();
		ac.StopCoroutine("fadeMusic");
		ac.bgmAudioSource.clip = ac.musics != null && index >= 0 && index < ac.musics.Length ? ac.musics[index] : null;
		ac.bgmAudioSource.loop = true;
		ac.bgmAudioSource.volume = 1f;
		ac._isMusicWanted = true;
		ac.updateMusic();
	}
	
	/// <summary>
	/// Loops clip on source while sound is on.
	/// </summary>
	public static void PlayMusic(AudioSource source, AudioClip clip)
	{
		AudioController ac = GetAudioController();
		source.clip = clip;
		source.loop = true;
		if(!ac._loopSources.Contains(source))
		{
			ac._loopSources.Add(source);
		}
		if(ac.isSoundOn)
		{
			source.Play();
		}
	}
	
	public static void StopMusic()
	{
		AudioController ac = GetAudioController();
		ac._isMusicWanted = false;
		ac.StopCoroutine("fadeMusic");
		ac.bgmAudioSource.Stop();
	}
	
	public static void StopMusic(AudioSource source)
	{
		GetAudioController()._loopSources.Remove(source);
		source.Stop();
	}
	
	/// <summary>
	/// Starts the current music from silence, reaching full volume after time seconds.
	/// </summary>
	public static void FadeInMusic(float time)
	{
		AudioController ac = GetAudioController();
		ac._isMusicWanted = true;
		ac.bgmAudioSource.volume = 0f;
		ac.updateMusic();
		ac.startFade(time, 1f, false);
	}
	
	/// <summary>
	/// Lowers the music to silence over fadeOutTime, then stops it.
	/// </summary>
	public static void FadeOutMusic()
	{
		AudioController ac = GetAudioController();
		ac._isMusicWanted = false;
		ac.startFade(ac.fadeOutTime, 0f, true);
	}
	
	public static void ToggleMusic()
	{
		AudioController ac = GetAudioController();
		ac.isMusicOn = !ac.isMusicOn;
		ac.updateMusic();
	}
	
	public static void ToggleSound()
	{
		AudioController ac = GetAudioController();
		ac.isSoundOn = !ac.isSoundOn;
		if(!ac.isSoundOn)
		{
			ac.sfxAudioSource.Stop();
		}
		// Sources of destroyed objects drop out of the list.
		ac._loopSources.RemoveAll(s => s == null);
		foreach(AudioSource source in ac._loopSources)
		{
			if(ac.isSoundOn)
			{
				source.Play();
			}
			else
			{
				source.Stop();
			}
		}
	}
	
	private void updateMusic()
	{
		if(isMusicOn && _isMusicWanted)
		{
			if(!bgmAudioSource.isPlaying)
			{
				bgmAudioSource.Play();
			}
		}
		else
		{
			bgmAudioSource.Stop();
		}
	}
	
	private void startFade(float time, float toVolume, bool stopAfter)
	{
		StopCoroutine("fadeMusic");
		_fadeTime = time;
		_fadeToVolume = toVolume;
		_stopAfterFade = stopAfter;
		StartCoroutine("fadeMusic");
	}
	
	private IEnumerator fadeMusic()
	{
		float fromVolume = bgmAudioSource.volume;
		for(float t = 0f; t < _fadeTime; t += Time.deltaTime)
		{
			bgmAudioSource.volume = Mathf.Lerp(fromVolume, _fadeToVolume, t / _fadeTime);
			yield return null;
		}
		bgmAudioSource.volume = _fadeToVolume;
		if(_stopAfterFade)
		{
			bgmAudioSource.Stop();
			bgmAudioSource.volume = 1f;
		}
	}
}
