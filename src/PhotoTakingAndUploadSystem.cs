/*
 * Takes an in-game screenshot, shows it in a dialog, then saves it to the device gallery or posts
 * it to Facebook. takePhoto hides the UI and requests a capture. ReadPhoto waits for the file,
 * loads its bytes into _textureBytes and a texture, and showPhotoDialog sizes the display and
 * opens the panel. savePhoto reuses the file named by currentSaveDataName and sendFaceBook posts
 * _textureBytes, so both depend on a finished capture. Without a login, sendFaceBook starts one,
 * and the login callbacks resume the post through _isRetryingLogin.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System.Collections.Generic;
using System.IO;
using System;

public class PhotoTakingAndUploadSystem : MonoBehaviour {
	/// <summary>
	/// Set in Awake by the surviving instance; GetInstance returns it.
	/// </summary>
	private static PhotoTakingAndUploadSystem _Instance;

	public Renderer DialogDisplay;
	/// <summary>
	/// Base scale of the display, captured once in Awake so showPhotoDialog always scales from the
	/// original instead of compounding earlier resizes.
	/// </summary>
	public Vector3 displayPicScale;
	
	private bool _isLoading = false;
	
	public static event System.Action OnFinishSavePhoto;
	public static event System.Action OnFinishSharePhoto;
	
	private string picFrontName="Pet_Cafe_";
	
	/// <summary>
	/// Set when sendFaceBook had to start a login; the login callbacks act only while it is set,
	/// then clear it.
	/// </summary>
	private bool _isRetryingLogin = false;
	/// <summary>
	/// Set only on the Android upload path; the result handlers close the loading dialog and report
	/// only while it is set.
	/// </summary>
	private bool _isPostingImage = false;

	/// <summary>
	/// Raw image bytes read by ReadPhoto and uploaded by sendFaceBook.
	/// </summary>
	private byte[] _textureBytes;
	
	private JPGEncoder _jpgEncoder;

	/// <summary>
	/// Name of the last capture, relative to CrossPlatformManager.DocumentRoot(); read by ReadPhoto
	/// and savePhoto.
	/// </summary>
	private string currentSaveDataName;

    /// <summary>
    /// Recorded by takePhoto so closing the photo dialog can restore free camera rotation.
    /// </summary>
    private bool _isFreeCamPanelActiveBeforePhotoShot;

	/////////////////////////////////////// Life cycle ////////////////////////////////////////////
	void Awake () {
		// A second instance destroys its own object at once and returns, leaving the first as
		// _Instance.
		if (FindSceneObjectsOfType(typeof(PhotoTakingAndUploadSystem)).Length > 1) {
			Debug.LogError("More than 1 PhotoTakingAndUploadSystem?");
			DestroyImmediate(gameObject);
			return;
		}
		
		_Instance = this;

		// DialogDisplay must be assigned in the scene; its current scale becomes the base for
		// later resizing.
		displayPicScale = DialogDisplay.gameObject.transform.localScale;

	}

	public static PhotoTakingAndUploadSystem GetInstance()
	{
		return _Instance;
	}
	
	// Use this for initialization
	void Start () {
		// Screen-sized placeholder texture, used until a photo is loaded.
		DialogDisplay.material.mainTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		addListener();
	}

	private void addListener(){
		// Subscribed in Start and removed in OnDestroy, so the callbacks stop with this object.
		SocialNetworkingController.OnSuccessedLogin += onSuccessedLogin;
		SocialNetworkingController.OnFailedLogin += onFailedLogin;
	}

	private void removeListener(){
		SocialNetworkingController.OnSuccessedLogin -= onSuccessedLogin;
		SocialNetworkingController.OnFailedLogin -= onFailedLogin;
	}

	void OnDestroy(){
		removeListener();
	}

	void onSuccessedLogin(){
		if(_isRetryingLogin)
		{
			// The flag is cleared before calling sendFaceBook, which is now logged in and posts
			// instead of starting another login.
			_isRetryingLogin = false;
			sendFaceBook();
		}
	}

	void onFailedLogin(){
		if(_isRetryingLogin)
		{
			_isRetryingLogin = false;
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_CONNECTION_FAIL")+"!");
		}
	}

	void onImagePostSucceed(string key, object val){
		Debug.Log(key);
		Debug.Log(val);
		// The plug-in hands an error first; a failed upload is shown as failed.
		if(key != null)
		{
			onImagePostFail();
			return;
		}
		// On iPhone the flag is never set, so a null key leads only to the log lines above.
		if(_isPostingImage)
		{
			// A successful image upload is followed by a separate feed post carrying the link and
			// picture.
			postNewsFeed();
			_isPostingImage = false;
			GameController.CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("UPLOADED")+"!");
			Muneris.CompleteAction("9");
		}
	}
	void onImagePostFail(){
		if(_isPostingImage)
		{
			_isPostingImage = false;
			GameController.CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("UPLOAD_FAIL")+"!");
		}
	}

	
	/// <summary>
	/// Builds a feed post with the localized message, a store link chosen by platform, the access
	/// token from the Android or iOS binding and the configured picture path, then sends it as a
	/// Graph API POST to "feed".
	/// </summary>
	private void postNewsFeed()
	{
		Dictionary<string,object> postParams = new Dictionary<string, object>();
		postParams["message"] = Language.Get("FB_DINER_CITY_POST_3", "Social");
		
		if(CurrentPlatformSetting.currentPlatform == Platform.Amazon){
			postParams["link"] = "http://www.amazon.com/gp/mas/dl/android?p=" + CurrentPlatformSetting.bundleID;
			postParams["access_token"] = Prime31.FacebookAndroid.getAccessToken();
		}else if(CurrentPlatformSetting.currentPlatform == Platform.Android){
			postParams["link"] = "https://play.google.com/store/apps/details?id=" + CurrentPlatformSetting.bundleID;
			postParams["access_token"] = Prime31.FacebookAndroid.getAccessToken();
		}else{
			postParams["link"] = "https://itunes.apple.com/us/app/pet-cafe-2/idYOUR_APP_ID?ls=1&mt=8";
			postParams["access_token"] = Prime31.FacebookBinding.getAccessToken();
		}
		
		postParams["picture"] = CurrentPlatformSetting.facebookPostPicPath;
		Facebook.instance.graphRequest("feed", Prime31.HTTPVerb.POST, postParams, finishPosting);
	}
	
	/// <summary>
	/// Completion callback for the feed post; its result is ignored.
	/// </summary>
	void finishPosting(string s, object o)
	{
		
	}
	
	/////////////////////////////////////// Public Method /////////////////////////////////////////
	// This function can only be called by event
	public void takePhoto(){
		Debug.Log("Start take photo");
		_isLoading = true;
        // Read before any panel is hidden, so it reflects the state the player left.
        _isFreeCamPanelActiveBeforePhotoShot = NavigationPanelController.GetInstance().freeCamBtn.active;
		// Toasts and panels are hidden before the capture is requested; the CloseDialog button
		// turns them back on.
		ToastController.DisplayToastMsg(false);
		GameView.TakePhotoHidePanel(false);
		
		// Slashes and colons in the local time become dashes and spaces become underscores, so the
		// timestamp forms one file name between the prefix and ".JPG".
		currentSaveDataName=picFrontName+DateTime.Now.ToString().Replace("/","-").Replace(":","-").Replace(" ","_")+".JPG";
		Application.CaptureScreenshot(currentSaveDataName);
		
		// The capture is written later, so reading runs in a coroutine that polls for the file.
		StartCoroutine("ReadPhoto");
		FlurryController.LogEvent("Taken Photo");
		Debug.Log("end take photo");
	}
	
	private IEnumerator ReadPhoto()
	{
		Debug.Log("Start read photo");
		// Checked once per frame; if the file never appears, this loop does not end.
		while(!File.Exists(CrossPlatformManager.DocumentRoot() + currentSaveDataName))
			yield return null;

		// The file can exist before it is fully written; the half-second pause comes before its
		// bytes are read.
		yield return new WaitForSeconds(.5f);

		OptimizationUtils.UnloadResourceAssets(260);
		_textureBytes = ReadImage(CrossPlatformManager.DocumentRoot() + currentSaveDataName);
		
		Texture2D tex = DeserializeImage(_textureBytes);
		DialogDisplay.material.mainTexture = tex;
		StartCoroutine("showPhotoDialog");
		Debug.Log("end read photo");
	}
	
	private byte[] ReadImage(string filePath)
	{
		Debug.Log("Start read image");
		using(FileStream fs = new FileStream(filePath, FileMode.Open))
		{
			// Convert.ToInt32 throws OverflowException for a length above int.MaxValue.
			int length = Convert.ToInt32(fs.Length);
			byte [] bytes = new byte[length];
			fs.Read(bytes, 0, length);
			
			return bytes;
		}
	}
	
	private Texture2D DeserializeImage(byte[] imageByteArray)
	{
		// The starting size is provisional; LoadImage resizes the texture to the decoded image.
		Texture2D tex = new Texture2D(Screen.width,Screen.height, TextureFormat.RGB24, false);
		tex.LoadImage(imageByteArray);
		return tex;
	}
	
	private IEnumerator showPhotoDialog()
	{
		yield return null;
		// ratio is height over width: at 1920x1080 it is 1080/1920 = 0.5625, so base x and y
		// shrink to 56.25% while z stays.
		float ratio = 1/((float)Screen.width/Screen.height);
		DialogDisplay.gameObject.transform.localScale = new Vector3(displayPicScale.x*ratio,displayPicScale.y*ratio,displayPicScale.z);
		GameController.ShowManagePanel(GameDialogPanelType.TookPhotoPanel);
		_isLoading = false;
	}
	
	public void savePhoto(){
		
		if(Application.platform == RuntimePlatform.Android)
		{
			// Android saves under the localized app title; other platforms go to the photo album.
			// The event and message follow right after the call returns.
			EtceteraAndroid.saveImageToGallery(CrossPlatformManager.DocumentRoot() + currentSaveDataName, Language.Get(CurrentPlatformSetting.appTitleID));
		}
		else
		{
			EtceteraBinding.saveImageToPhotoAlbum(CrossPlatformManager.DocumentRoot() + currentSaveDataName);
		}

		if(OnFinishSavePhoto != null){
			OnFinishSavePhoto.Invoke();
		}
		FlurryController.LogEvent("Save Photo To Phone");
		GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("STORE_PHOTO_SAVED"));
	}
	
	public void sendFaceBook(){
		Debug.Log("Start send fb");
		if(SocialNetworkingController.IsLoggedIn())
		{
			Debug.Log("is logged in");
            if (Application.platform == RuntimePlatform.Android)
            {
                // Android shows a loading dialog and leaves reporting and the feed post to
                // onImagePostSucceed.
                _isPostingImage = true;
                Facebook.instance.postImage(_textureBytes, getRandomPostMsg(), onImagePostSucceed);
                GameController.ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog, TweeningType.Hide);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("sending fb");
                // iPhone reports success and completes action "9" right after starting the upload,
                // then sends the feed post itself.
                Facebook.instance.postImage(_textureBytes, getRandomPostMsg(), onImagePostSucceed);
                GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("UPLOADED")+"!");
                Muneris.CompleteAction("9");

                System.Collections.Generic.Dictionary<string, object> postParams = new System.Collections.Generic.Dictionary<string, object>();
                postParams["message"] = Language.Get("FB_DINER_CITY_POST_3", "Social");

                postParams["link"] = "https://itunes.apple.com/us/app/pet-cafe-2/idYOUR_APP_ID?ls=1&mt=8";
                postParams["access_token"] = FacebookBinding.getAccessToken();

                postParams["picture"] = CurrentPlatformSetting.facebookPostPicPath;
                Facebook.instance.graphRequest("feed", Prime31.HTTPVerb.POST, postParams, finishPosting);
            }
            // Fires for any logged-in call before the upload result is known, including on
            // platforms that post nothing.
            if (OnFinishSharePhoto != null)
            {
                OnFinishSharePhoto.Invoke();
            }
		}else{
			// onSuccessedLogin resumes the post once this login completes.
			SocialNetworkingController.LoginWithRequestedPermissions();
			_isRetryingLogin = true;
		}
		
		FlurryController.LogEvent("Send Photo To Facebook");
	}
	
	public void clickedBtn(TakePhotoModeBtnType tpmbt){
		switch(tpmbt){
		case TakePhotoModeBtnType.Close:
			AudioController.PlayOneShot(AudioController.AudioSourceType.EFFECT_BUTTON_CLICK);
			GameView.ClosePhotoMode();
			break;
		case TakePhotoModeBtnType.TakePhoto:
			AudioController.PlayOneShot(AudioController.AudioSourceType.EFFECT_EAT_CARROT);
			takePhoto();
			break;
		case TakePhotoModeBtnType.SavePhoto:
			AudioController.PlayOneShot(AudioController.AudioSourceType.EFFECT_BUTTON_CLICK);
			savePhoto();
			break;
		case TakePhotoModeBtnType.PostFaceBook:
			AudioController.PlayOneShot(AudioController.AudioSourceType.EFFECT_BUTTON_CLICK);
			sendFaceBook();
			break;
		case TakePhotoModeBtnType.CloseDialog:
			AudioController.PlayOneShot(AudioController.AudioSourceType.EFFECT_BUTTON_CLICK);
			GameController.CloseManagePanel(GameDialogPanelType.TookPhotoPanel);
            // Free camera rotation comes back only if it was active when the photo was taken.
            if (_isFreeCamPanelActiveBeforePhotoShot)
            {
                FreeCamController.GetInstance().switchFreeModeToCamRotation();
            }
			ToastController.DisplayToastMsg(true);
			GameView.TakePhotoHidePanel(true);
			break;
		}
	}

    public bool isFreeCamPanelActiveBeforePhotoShot
    {
        get
        {
            return _isFreeCamPanelActiveBeforePhotoShot;
        }
    }

    string getRandomPostMsg(){
        // The integer Random.Range excludes its upper bound, so the key suffix is 1 or 2.
        return Language.Get("FB_DINER_CITY_POST_" + UnityEngine.Random.Range(1, 3), "Social");
    }
}
