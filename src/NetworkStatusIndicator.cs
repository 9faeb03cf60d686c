/*
 * Shows whether the save server is reachable by swapping the renderer's texture, and records a
 * status that a touch turns into a matching tip. A coroutine loops forever: it checks device
 * reachability, requests serverURL when a network exists, then waits interval seconds.
 */
using UnityEngine;
using System.Collections;

public class NetworkStatusIndicator : MonoBehaviour {
	
	public Texture t_networkOn;
	public Texture t_networkOff;
	
	public string serverURL = "http://savecheck.example/api.php";
	public float interval = 30f;
	
	/// <summary>
	/// The status values are -1 for no network, 0 for a failed request, 1 for a successful request
	/// and 2 for a request in flight.
	/// </summary>
	private int _checkStatus = -1;
	
	void Start () {
		StartCoroutine("check");
	}
	
	void OnApplicationPause(bool paused)
	{
		if(!paused)
		{
			// Stopping the coroutine by name before restarting it keeps a single loop running, and
			// the check runs at once on resume.
			StopCoroutine("check");
			StartCoroutine("check");
		}
	}
	
	IEnumerator check()
	{
		while(true)
		{
			// -1 notreachable
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				this.renderer.material.mainTexture = t_networkOff;
				_checkStatus = -1;
			}
			else
			{
				_checkStatus = 2;
				WWW www = new WWW(serverURL);
				
				yield return www;
				
				if(www.error == null)
				{
					this.renderer.material.mainTexture = t_networkOn;
					_checkStatus = 1;
				}
				else
				{
					this.renderer.material.mainTexture = t_networkOff;
					_checkStatus = 0;
				}
			}
			yield return new WaitForSeconds(interval);
		}
	}
		
	void FingerBegin(FingerTouch fingerTouch)
	{
		if(_checkStatus == -1)
		{
			TutorSystem.ShowGameTips(TipsType.NoNetworkReachability,true);
		}
		else if(_checkStatus == 0)
		{
			TutorSystem.ShowGameTips(TipsType.CannotConnectToOnlineSaveAPI,true);
		}
		else if(_checkStatus == 1)
		{
			TutorSystem.ShowGameTips(TipsType.CanConnectToOnlineSaveAPI,true);
		}
		else if(_checkStatus == 2)
		{
			TutorSystem.ShowGameTips(TipsType.CheckingOnlineSaveConnection,true);
		}
		else
		{
			Debug.Log("..");
		}
	}
}
