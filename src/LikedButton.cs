/*
 * Shows the like count of the player's own shop, fetches the count from the online save API and
 * turns newly received likes into a claimable balance. Awake either hides everything for other
 * shops or shows the stored count and starts sync. sync posts a getvalue request and banks the gap
 * between the server count and the local count in numLikesToClaim. Tapping calls claimLikes, which
 * pays out and clears that balance and stops the pulse animation that runs while likes are
 * waiting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Random = UnityEngine.Random;

public class LikedButton : MonoBehaviour
{	
	public TextMesh tm_numLikes;
	public Renderer r_Likes;
	
	public string serverAPI = "http://game-api.example/api.php";
		
	private Vector3 _originalScale;
	
	/// <summary>
	/// Raised from sync when likes arrive for a shop whose local count was still zero.
	/// </summary>
	public static event Action OnFirstTimeLiked;
	
	void Awake()
	{	
		if(GameData.IsCurrentPlayerShop())
		{
			// Saved so claimLikes can undo the pulse scale; it is set only on this branch, which
			// matches the shop check in claimLikes.
			_originalScale = transform.localScale;
			tm_numLikes.text = GameData.CurrentPlayerData.numBeingLikes.ToString();
			
			StartCoroutine(sync());
			
			// The pulse runs while a balance from an earlier session is still unclaimed.
			if(GameData.CurrentPlayerData.numLikesToClaim > 0)
			{
				iTween.ScaleBy(gameObject, iTween.Hash("amount", new Vector3(1.1f, 1.1f, 1.1f),
														"looptype", iTween.LoopType.pingPong,
														"easetype", iTween.EaseType.linear,
														"time", 0.5f));
				
			}
		}
		else
		{
			renderer.enabled = false;
			tm_numLikes.text = string.Empty;
			r_Likes.enabled = false;
		}
	}
	
	IEnumerator sync()
	{
		// When the network is unreachable, nothing is sent and the stored count stays on screen.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			string UDID = CrossPlatformManager.GetUDID();
			string ver = CurrentPlatformSetting.version;
			
			// The request body is a small JSON object that identifies the device, app and version
			// and asks for the NumLikes value.
			string jsonText = "{" + 
									"\"udid\":" + "\"" +  UDID + "\"" +"," +
									"\"appid\":" + "\"" +  CurrentPlatformSetting.bundleID + "\"" +"," +
									"\"ver\":" + "\"" +  CurrentPlatformSetting.version + "\"" +"," +
									"\"key\":" + "\"" + "NumLikes" + "\"" + 
								"}";
			
			WWWForm form = new WWWForm();
			form.AddField("method", "getvalue");
			form.AddField("data", jsonText);
				
			WWW www = new WWW(serverAPI, form);
				
			yield return www;
				
			if(www.error!=null){
				Debug.Log("Error calling online save API - LikedButton -" + UDID + " - "+ www.error);
				
				yield break;
			}
			
			Dictionary<string, string> jsonDict = JsonSerializer.ToDictionary(www.text);
			

			if(jsonDict!=null){
				if(jsonDict["result"] == "failure")
				{
					Debug.Log("LikedButton failed to be loaded- " + jsonDict["reason"]);
					yield break;
				}
				else if(jsonDict["result"] == "success")
				{
					Debug.Log("- Liked Button successfully loaded -");
					
					if(jsonDict.ContainsKey("data")){
						string onlineSaveText = jsonDict["data"];
						int numLikes = 0;
						if(int.TryParse(onlineSaveText, out numLikes))	// if the jsonSave is in correct format
						{
							// Example: a local count of 3 and a server count of 5 give 2 pending
							// likes, so the claim balance rises by 2 and the stored count becomes
							// 5. A server count of 3 or less changes nothing.
							int pendingExtraLikes = numLikes - GameData.CurrentPlayerData.numBeingLikes;
							
							if(pendingExtraLikes > 0)
							{	
								if(GameData.CurrentPlayerData.numBeingLikes == 0)
								{
									//Give Notification
									if(OnFirstTimeLiked!=null)
									{
										OnFirstTimeLiked();
									}
								}
								
								//Overwrite offline like data by online data
								GameData.CurrentPlayerData.numLikesToClaim += pendingExtraLikes;
								GameData.CurrentPlayerData.numBeingLikes = numLikes;
								GameData.SavePlayerData();
								
								tm_numLikes.text = onlineSaveText;
								
								iTween.ScaleBy(gameObject, iTween.Hash("amount", new Vector3(1.1f, 1.1f, 1.1f),
														"looptype", iTween.LoopType.pingPong,
														"easetype", iTween.EaseType.linear,
														"time", 0.5f));
							}
						}else{
							Debug.Log("- LikedButton: save data is not integer -");
							FlurryController.LogEvent("Sync: LikedButton: save data is not integer");
						}
					}else{
						Debug.LogWarning("=LikedButton: Server response is in wrong format=");
						FlurryController.LogEvent("Sync: LikedButton: Server response is in wrong format", "details", UDID);
						yield break;
					}
				}
			}else{
				Debug.Log("WWW returns wrong format data at LikedButton loading: " + www.text);
				FlurryController.LogEvent("Sync: LikedButton: WWW returns wrong format data", "details", UDID);
				yield break;
			}
		
		}
	}
	
	void FingerEnd( FingerTouch fingerTouch )
	{			
		claimLikes();
	}
	
	public void claimLikes()
	{
		if(GameData.IsCurrentPlayerShop()
			&& GameData.CurrentPlayerData.numLikesToClaim > 0)
		{			
			// The whole pending balance is passed as the count, for example 4 pending likes gives
			// GenPremiumCoin(4); the balance is then zeroed and saved.
			GenOfflineRewardSystem.GenPremiumCoin(GameData.CurrentPlayerData.numLikesToClaim);
			
			GameData.CurrentPlayerData.numLikesToClaim = 0;
			GameData.SavePlayerData();
			
			// Stopping the tween alone would leave the object at a mid-pulse size, so the scale
			// recorded in Awake is restored.
			iTween.Stop(gameObject, "ScaleBy");
			transform.localScale = _originalScale;
				
			AudioController.PlayOneShot(5);
		}
	}
}
