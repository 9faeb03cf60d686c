using UnityEngine;
using System.Collections;

public class FacebookOptionsController : MonoBehaviour
{
	public GameObject loginBtn;
	public GameObject logoutBtn;
	
	public GameObject container;
	
	public static FacebookOptionsController _Instance;
	
	private void Awake()
	{
		if(FindObjectsOfType(typeof(FacebookOptionsController)).Length > 1)
		{
			Debug.LogWarning("More than 1 Facebook Options Controller");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
	}
	
	private void OnDestroy()
	{
		removeListener();
	}
	
	public void addListener()
	{
		SocialNetworkingController.OnSuccessedLogin += onSuccessedLogin;
		SocialNetworkingController.OnFailedLogin += onFailedLogin;
	}
	
	public void removeListener()
	{
		SocialNetworkingController.OnSuccessedLogin -= onSuccessedLogin;
		SocialNetworkingController.OnFailedLogin -= onFailedLogin;
	}
	
	private void onSuccessedLogin()
	{
		if( !GameData.GameStatisticsDatas.getLoginFBGetReward )
		{
			return;
		}
		
		GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("LOGIN_SUCCESS") );
		initBtn();
	}
	
	private void onFailedLogin()
	{
		GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("LOGIN_FAIL") );
		initBtn();
	}
	
	public static void InitFacebookOptionsPage()
	{
		GameController.ShowManagePanel(GameDialogPanelType.FacebookOptionsPanel);
		
		#if UNITY_IPHONE
		_Instance.addListener();
		_Instance.initBtn();
		#endif
	}
	
	private void initBtn()
	{
		if(container.active)
		{
			#if UNITY_IPHONE
			if( SocialNetworkingController.IsLoggedIn() )
			{
				loginBtn.SetActiveRecursively(false);
				logoutBtn.SetActiveRecursively(true);
			}
			else
			{
				loginBtn.SetActiveRecursively(true);
				logoutBtn.SetActiveRecursively(false);
			}
			#endif
		}
	}
	
	public void clickedOptionsBtn(FacebookOptionsBtnType fobt)
	{
		switch(fobt)
		{
		case FacebookOptionsBtnType.Login:
			AudioController.PlayOneShot(0);
			SocialNetworkingController.LoginWithRequestedPermissions();
			break;
		case FacebookOptionsBtnType.Logout:
			AudioController.PlayOneShot(0);
			SocialNetworkingController.Logout();
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("LOGOUT_SUCCESS") );
			StartCoroutine( "logoutRefreshBtn" );
			break;
		case FacebookOptionsBtnType.Close:
			AudioController.PlayOneShot(0);
			removeListener();
			break;
		}
		GameData.SaveOptionsData();
	}
	
	public IEnumerator logoutRefreshBtn()
	{
		yield return new WaitForSeconds(0.5f);
		initBtn();
	}
}
