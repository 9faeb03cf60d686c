/*
 * Runs the paged VIP selection dialog and opens a VIP's info page. Awake registers the singleton.
 * On the first load only, it reads the VIP list and VIP data from XML into static collections and
 * computes the page count. updateVIPBtn fills one page of buttons, tinted by whether each VIP has
 * appeared and marked by its unlock level, and then rebuilds the page dots and the arrows. Clicks
 * arrive through clickedBtn and clickedSelectionBtn.
 */
using UnityEngine;
using System.Collections.Generic;

public class VIPDialogController : MonoBehaviour {
	public VIPInfoController vipInfoController;
	
	public GameObject vipSelectionDialog;
	public GameObject vipInfoDialog;

	public static VIPDialogController _Instance;

	public GameObject prevPageBtn;
	public GameObject nextPageBtn;
	public GameObject[] vipSelectionBtn;

	public GameObject displayPageIcon;
	public GameObject displaySelectPageIcon;

	public GameObject displayBar;

	public Color enableColor;
	public Color disableColor;

	public int currentPage;
	
	public static int numOfVIPPage;
	
	/// <summary>
	/// Spacing between page dots, in the display bar's local units.
	/// </summary>
	private float btnDistance = 0.03f;
	
	/// <summary>
	/// Static, so it outlives a scene reload and stops the XML from being parsed again.
	/// </summary>
	private static bool _IsInited = false;

	public static List<VIPDialogList> VIPDialogList = new List<VIPDialogList>();
	public static Dictionary<string,VIPData> VIPDatas = new Dictionary<string, VIPData>();
	public static SerializableDictionary<string,bool> VIPUnlockStats = new SerializableDictionary<string, bool>();
	// Use this for initialization

	public void Awake(){
		if(FindObjectsOfType(typeof(VIPDialogController)).Length>1){
			Debug.LogWarning("More than 1 VIPDialog Controller");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		initXML();
		_IsInited = true;
	}
	
	public void initXML(){
		if(_IsInited){
			return;
		}
		TextAsset textXML;
		
		textXML = (TextAsset)Resources.Load("XML/VIPDialogListData");
		VIPDialogList = new List<VIPDialogList>(GameSerializer.DeserializeObject2<VIPDialogList[]>(textXML.text));
		
		// Number of pages needed to show every VIP; for example, 13 entries with 6 buttons give
		// ceil(13/6) = 3 pages.
		numOfVIPPage = (int)Mathf.Ceil((float)VIPDialogList.Count/(float)vipSelectionBtn.Length);
		
		textXML = (TextAsset)Resources.Load("XML/VIPData");
		List<VIPData> vipDatas = new List<VIPData>(GameSerializer.DeserializeObject2<VIPData[]>(textXML.text));
		
		
		for(int i=0; i<vipDatas.Count;i++){
			// Keyed by assetPath, which is the key later used for the list's vipID and for the
			// buttons' vipName; the first entry for each key wins.
			if(!VIPDatas.ContainsKey(vipDatas[i].assetPath)){
				VIPDatas.Add(vipDatas[i].assetPath,vipDatas[i]);
			}
		}	
	}
	
	public static void InitVipDialog(){
		_Instance.currentPage = 0;
		_Instance.OpenVIPDialog();
	}
	
	public void OpenVIPDialog(){
		GameController.ShowManagePanel(GameDialogPanelType.VIPSelectionDialog);
		_Instance.updateVIPBtn();
	}
	
	public void updateVIPBtn(){
		createPageDisplay();
		
		for(int i=0; i<vipSelectionBtn.Length;i++){
			// Maps a button slot to a list entry; for example, with 6 buttons, slot 2 on page 1
			// shows entry 8. Slots past the end of the list are hidden.
			int _index = i+currentPage*vipSelectionBtn.Length;
			if(_index<VIPDialogList.Count){
				vipSelectionBtn[i].SetActiveRecursively(true);
				VIPDialogSelectionBtn _vowSelBtn = vipSelectionBtn[i].GetComponent<VIPDialogSelectionBtn>();
				VIPData _vd = VIPDatas[VIPDialogList[_index].vipID];
				
				
				_vowSelBtn.vipName = _vd.assetPath;
				#region check fam status
				if(VIPSystem.DidVIPEverAppear(_vd.assetPath)){
					_vowSelBtn.btnIcon.material.color = enableColor;
				}else{
					_vowSelBtn.btnIcon.material.color = disableColor;
				}
				#endregion
				
				#region check unlock lv vs player lv
				// A VIP above the player's level shows stars up to its unlock level; otherwise the
				// lock object is hidden.
				if(MichelinController.sharedInstance.getLevel() <  _vd.unlockedLevel){
					_vowSelBtn.unlockLvByStar(_vd.unlockedLevel);
				}else{
					_vowSelBtn.unlockedLv();
				}
				#endregion
				_vowSelBtn.btnIcon.material.mainTexture = (Texture)Resources.Load(_vd.thumbnailPath);
			}else{
				vipSelectionBtn[i].SetActiveRecursively(false);
			}
		}
		
		checkPage();
	}
	
	private void createPageDisplay(){
		// With 3 pages and 0.03 spacing, the dots sit at x 0.045, 0.015 and -0.015.
		float _startDistance = (float)numOfVIPPage*btnDistance/2;
		
		// Old dots are removed with DestroyImmediate, so they are gone before the new ones are
		// added in the same call.
		if(displayBar.transform.childCount>0){
			DisplayPageIcon[] _dpi = displayBar.GetComponentsInChildren<DisplayPageIcon>();
			for(int i=0; i<_dpi.Length; i++){
				DestroyImmediate(_dpi[i].gameObject);
			}
		}
		
		for(int i=0; i<numOfVIPPage; i++){
			GameObject _selectedIcon;
			if(i==currentPage){
				_selectedIcon = displaySelectPageIcon;
			}else{
				_selectedIcon = displayPageIcon;
			}
			GameObject _pageIcon = (GameObject)Instantiate(_selectedIcon);
			_pageIcon.transform.parent = displayBar.transform;
			_pageIcon.transform.localPosition = new Vector3(_startDistance-(i*btnDistance),displayBar.transform.localPosition.y,0.5f);
		}
	}
	
	private void checkPage(){
		// The arrows hide at the ends: next on the last page and previous on the first.
		if(currentPage==numOfVIPPage-1){
			nextPageBtn.SetActiveRecursively(false);
		}else{
			nextPageBtn.SetActiveRecursively(true);
		}
		
		if(currentPage>0){
			prevPageBtn.SetActiveRecursively(true);
		}else{
			prevPageBtn.SetActiveRecursively(false);
		}
	}
	
	public void turnNextPage(){
		int _oldPage = currentPage;
		// Paging stays within the valid range but still refreshes the buttons.
		if(currentPage!=numOfVIPPage-1){
			currentPage++;
		}
		updateVIPBtn();
	}
	
	public void turnPrevPage(){
		int _oldPage = currentPage;
		if(currentPage>0){
			currentPage--;
		}
		updateVIPBtn();
	}
	
	public static void CloseVIPSelectionDialog(){
		GameController.CloseManagePanel(GameDialogPanelType.VIPSelectionDialog);	
	}
	
	public void backMainMenu(){
		CloseVIPSelectionDialog();
		MainMenuController.InitMainMenuPage();
	}
	
	public void clickedBtn(VIPDialogBtnType vdt){
		switch(vdt){
			case VIPDialogBtnType.NextPage:
				AudioController.PlayOneShot(4);
				turnNextPage();
				break;
			case VIPDialogBtnType.PreviousPage:
				AudioController.PlayOneShot(4);
				turnPrevPage();
				break;
			case VIPDialogBtnType.InfoPageClose:
				AudioController.PlayOneShot(2);
				returnVIPSelectionDialog();
				break;
			case VIPDialogBtnType.SelectionPageClose:
				AudioController.PlayOneShot(2);
				backMainMenu();
				break;
		}
	}
	
	public void returnVIPSelectionDialog(){
		closeVIPInfoDialog();
		OpenVIPDialog();
	}
	
	public void closeVIPInfoDialog(){
		vipInfoController.closeVIPInfo();
	}
	
	public void clickedSelectionBtn(string vipID){
		// Only VIPs that have appeared open the info page; the others get a message made of the
		// localized text followed by their unlock level.
		if(VIPSystem.DidVIPEverAppear(vipID)){
			CloseVIPSelectionDialog();
			AudioController.PlayOneShot(0);
			vipInfoController.initVIPInfo(VIPDatas[vipID]);
		}else{
			VIPData _vd = VIPDatas[vipID];
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog
				,Language.Get("CHALLENGE_UNLOCKBYKITCHELIN","Challenge")+_vd.unlockedLevel);
		}
	}
}
