/*
 * Shows a queue of challenge news pages one at a time, and also a separate news page picked at
 * random. showNews stores the list and displays its first entry. Each Close click removes the
 * shown entry and, after 0.2 s, shows the next one; once the queue is empty it clears the
 * background material and unloads assets. A flag set by showRandomNews sends the Close click to
 * closeRandomNews instead. Text and icons come from a map built in Awake and keyed by news type,
 * and Michelin pages also show the reward icons that the current level adds over the previous one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeNewsViewController : MonoBehaviour {
	public ShopInfoViewController shopInfoViewController;

	public GameObject go_CategorySet;
	public TextMesh tm_CategorySetTips;
	public TextMesh tm_CategorySetTitle;
	public TextMesh tm_CategoryShopName;
	public Renderer ren_CategorySetIcon;

	public GameObject go_MichelinSet;
	public TextMesh tm_MichelinSetTips;
	public TextMesh tm_MichelinSetTitle;
	public TextMesh tm_MichelinShopName;
	public Renderer ren_MichelinSetIcon;
	public List<ChallengeNewsMichelinRewardInfo> challengeNewsRewardInfo;

	public GameObject go_NormalNewsSet;
	public TextMesh tm_NormalNewsSetTitle;
	public TextMesh tm_NormalNewsSubTitle;
	public Renderer ren_NewsPhotoBg;
	public Renderer ren_NewsPhotoObj;
	public Renderer ren_VIPPhoto;
	public Renderer ren_NewsPic;
	public AudioClip ac_MichelinUp;
	public AudioClip ac_MichelinDown;

	private List<ChallengeNewsClass> _newsList = new List<ChallengeNewsClass>();
	private List<List<RewardData>> rewardDataList = new List<List<RewardData>>();
	private List<VIPData> vipDatas = new List<VIPData>();

	/// <summary>
	/// Filled in Awake from challengeNewsList; setupNewsSet looks up every news type here, so each
	/// type that is shown needs an entry.
	/// </summary>
	private Dictionary<ChallengeNewsType,ChallengeNewsDisplayInfo> challengeNewsDisplayInfoMaps = new Dictionary<ChallengeNewsType, ChallengeNewsDisplayInfo>();
	public List<ChallengeNewsDisplayInfo> challengeNewsList;

	public List<RandomNewsInfo> randomNewsInfo;
	public List<NewsValueInfo> foodNewsInfo;
	public List<NewsValueInfo> vipNewsInfo;
	public List<NewsValueInfo> shopNewsInfo;
	private bool _isInRandomNews;

	private string newsCategoryPath = "UI/Materials/newspaper_challengeCategory";
	private string newsMichelinPath = "UI/Materials/newspaper_michelin";
	private string newsNormalPath = "UI/Materials/newspaper_normalNews";

	private void Awake(){
		for(int i=0; i<challengeNewsList.Count;i++){
			// If a type appears more than once, only its first entry is kept.
			if(!challengeNewsDisplayInfoMaps.ContainsKey(challengeNewsList[i].challengeNewsType)){
				challengeNewsDisplayInfoMaps.Add(challengeNewsList[i].challengeNewsType,challengeNewsList[i]);
			}
		}

		// Runs after the map is built and fetches the VIP data and the per-level reward lists
		// once, for initMichelin and the VIP news page.
		init();
	}

	private void init(){
		vipDatas = VIPSystem.VIPDatas;
		rewardDataList = shopInfoViewController.getRewardDataList();
	}

	public void showNews(List<ChallengeNewsClass> lcnc){
		// The queue is the caller's own list, so RemoveAt in closeChallengeNews also shrinks the
		// list the caller passed in.
		_newsList = lcnc;
		Debug.Log(lcnc);
		// An empty list returns without opening the panel.
		if(_newsList.Count <= 0){
			return;
		}
		enableChallengeNews(true);
		createNews(_newsList[0]);

	}

	private void createNews(ChallengeNewsClass cnc){
		setupNewsSet(cnc);
		// NewMichelin and RaiseMichelin play the rising sound, DropMichelin plays the falling one,
		// and all other types play nothing.
		if(cnc.challengeNewsType == ChallengeNewsType.NewMichelin ||
		   cnc.challengeNewsType == ChallengeNewsType.RaiseMichelin){
			AudioController.PlayOneShot(ac_MichelinUp);
		}else if(cnc.challengeNewsType == ChallengeNewsType.DropMichelin){
			AudioController.PlayOneShot(ac_MichelinDown);
		}
	}

	private void setupNewsSet(ChallengeNewsClass cnc){
		
		// desc is indexed by toLevel, so a type's desc array needs an entry for every level it can
		// report. The description wraps at 30 and the tips at 50.
		string desc = LocalizedTextUtils.WordWrap(Language.Get(challengeNewsDisplayInfoMaps[cnc.challengeNewsType].desc[cnc.toLevel],"News"),30);
		string tips = LocalizedTextUtils.WordWrap(Language.Get(challengeNewsDisplayInfoMaps[cnc.challengeNewsType].tips,"News"),50);
		string shopName = GameData.CurrentPlayerData.playerName;
		string iconPath = string.Empty;
		// New* types show the icon of the level reached, while Raise and Drop types always use the
		// first icon.
		if(cnc.challengeNewsType == ChallengeNewsType.NewEnv ||
		   cnc.challengeNewsType == ChallengeNewsType.NewMichelin ||
		   cnc.challengeNewsType == ChallengeNewsType.NewProduct ||
		   cnc.challengeNewsType == ChallengeNewsType.NewStaff){
			iconPath = challengeNewsDisplayInfoMaps[cnc.challengeNewsType].levelIconPath[cnc.toLevel];
		}else{
			// use the lv 1 icon
			iconPath = challengeNewsDisplayInfoMaps[cnc.challengeNewsType].levelIconPath[0];
		}

		string bgPath = string.Empty;

		// The nine Env, Product and Staff types share the category layout, and the three Michelin
		// types use the Michelin layout with its reward row; each case turns on one set and turns
		// off the other two.
		switch(cnc.challengeNewsType){
		
		case ChallengeNewsType.NewProduct:
		case ChallengeNewsType.NewStaff:
		case ChallengeNewsType.NewEnv:
		case ChallengeNewsType.DropProduct:
		case ChallengeNewsType.DropStaff:
		case ChallengeNewsType.DropEnv:
		case ChallengeNewsType.RaiseProduct:
		case ChallengeNewsType.RaiseStaff:
		case ChallengeNewsType.RaiseEnv:
			bgPath = newsCategoryPath;
			go_CategorySet.SetActiveRecursively(true);
			go_MichelinSet.SetActiveRecursively(false);
			go_NormalNewsSet.SetActiveRecursively(false);
			tm_CategorySetTitle.text = desc;
			tm_CategorySetTips.text = tips;
			tm_CategoryShopName.text = shopName;
			ren_CategorySetIcon.material.mainTexture = Resources.Load(iconPath) as Texture;
			break;
		
		case ChallengeNewsType.NewMichelin:
		case ChallengeNewsType.DropMichelin:
		case ChallengeNewsType.RaiseMichelin:
			bgPath = newsMichelinPath;
			go_CategorySet.SetActiveRecursively(false);
			go_MichelinSet.SetActiveRecursively(true);
			go_NormalNewsSet.SetActiveRecursively(false);
			tm_MichelinSetTitle.text = desc;
			tm_MichelinSetTips.text = tips;
			tm_MichelinShopName.text = shopName;
			// Fills the reward slots for the Michelin level that is current now.
			initMichelin();
			ren_MichelinSetIcon.material.mainTexture = Resources.Load(iconPath) as Texture;
			break;
		}

		ren_NewsPic.material = Resources.Load(bgPath) as Material;
	}
	
	/// <summary>
	/// Works out what the current Michelin level newly grants. A reward counts as new when no
	/// reward one level lower has the same additionalInfo. For example, level 2 rewards A, B, C
	/// against level 1 rewards A, B give only C. VIPs whose unlockedLevel equals this level are
	/// then added, and the list is laid out over the fixed reward slots.
	/// </summary>
	private void initMichelin(){
		int currLv = MichelinController.sharedInstance.getLevel(); 
		List<RewardData> currRewards = cloneRewardData(rewardDataList[currLv]);
		// currLv must be at least 1, because index currLv - 1 is read.
		List<RewardData> lastRewards = cloneRewardData(rewardDataList[currLv -1]);
		List<RewardData> michelinRewards = new List<RewardData>();
		foreach(RewardData rd in currRewards){
			// Matches on additionalInfo only, so a reward whose amount alone changed is not
			// treated as new.
			RewardData findData = lastRewards.Find(
				delegate(RewardData obj)
				{
					return obj.additionalInfo == rd.additionalInfo;
				});
			if( findData == null){
				// add reward;
				michelinRewards.Add(rd);
			}
		}

		List<string> rewardIconList = new List<string>();
		for(int i =0; i<michelinRewards.Count;i++){
			string iconPath = GameData.GetItemGenericData(michelinRewards[i].additionalInfo).thumbnailPath;
			rewardIconList.Add(iconPath);
		}

		for(int i=0; i<vipDatas.Count;i++){
			if(vipDatas[i].unlockedLevel == currLv){
				rewardIconList.Add(vipDatas[i].thumbnailPath);
			}
		}

		// Slot i shows icon i. Slots with no icon are hidden, and icons beyond the number of slots
		// are not shown.
		for(int i=0 ;i < challengeNewsRewardInfo.Count ; i++){
			if(i < rewardIconList.Count){
				challengeNewsRewardInfo[i].gameObject.SetActiveRecursively(true);
				challengeNewsRewardInfo[i].ren_ItemIcon.material.mainTexture = Resources.Load(rewardIconList[i]) as Texture;
			}else{
				challengeNewsRewardInfo[i].gameObject.SetActiveRecursively(false);
			}
		}
		Debug.Log(rewardIconList.Count);
	}

	/// <summary>
	/// Builds a new list of new RewardData objects, copying only additionalInfo, amount and
	/// rewardType from each entry.
	/// </summary>
	public List<RewardData> cloneRewardData(List<RewardData> lrd){
		List<RewardData> newL = new List<RewardData>();
		for(int i=0;i<lrd.Count;i++){
			RewardData tempRd = new RewardData();
			tempRd.additionalInfo = lrd[i].additionalInfo;
			tempRd.amount = lrd[i].amount;
			tempRd.rewardType = lrd[i].rewardType;
			newL.Add(tempRd);
		}
		return newL;
	}
	
	/// <summary>
	/// Does nothing on an empty queue. Otherwise it drops the page just shown and closes the panel,
	/// then either releases the background or schedules the next page.
	/// </summary>
	public void closeChallengeNews(){
		if(_newsList.Count <= 0 ){
			return;
		}
		_newsList.RemoveAt(0);
		enableChallengeNews(false);

		if(_newsList.Count <= 0){
			// release bg material;
			_newsList = new List<ChallengeNewsClass>();

			ren_NewsPic.material = null;
			OptimizationUtils.UnloadResourceAssets(260f);
		}else{
			// open Other news;
			Invoke("openOtherNews",0.2f);
		}
	}

	public void openOtherNews(){
		enableChallengeNews(true);
		createNews(_newsList[0]);
	}

	/// <summary>
	/// Both queued and random news use the same ChallengeNewsPaper panel.
	/// </summary>
	public void enableChallengeNews(bool b){
		if(b){
			GameController.ShowManagePanel(GameDialogPanelType.ChallengeNewsPaper);
		}else{
			GameController.CloseManagePanel(GameDialogPanelType.ChallengeNewsPaper);
		}
	}

	/// <summary>
	/// Only Close is handled, and any other button type is ignored. _isInRandomNews decides which
	/// kind of page is being closed.
	/// </summary>
	public void clickedBtn(ChallengeNewsBtnType cnbt){
		ChallengeNewsBtnType _cnbt = cnbt;

		switch(_cnbt){
		case ChallengeNewsBtnType.Close:
			AudioController.PlayOneShot(0);

			if(_isInRandomNews){
				closeRandomNews();
				// Cleared so that the next Close goes back to the queued news.
				_isInRandomNews = false;
			}else{
				closeChallengeNews();
			}
			break;
		}
	}
	
	/// <summary>
	/// Clears the photo textures before unloading so those assets can be released. It leaves the
	/// news queue and _isInRandomNews unchanged.
	/// </summary>
	public void closeRandomNews(){
		enableChallengeNews(false);
		
		ren_NewsPhotoBg.material.mainTexture = null;
		ren_NewsPhotoObj.material.mainTexture = null;
		OptimizationUtils.UnloadResourceAssets(260f);
	}
	
	/// <summary>
	/// Sets the flag, opens the panel and picks one randomNewsInfo entry uniformly; the integer
	/// Random.Range excludes its upper bound, so the list needs at least one entry. The sub-page
	/// setup depends on the entry's type, and the title wraps at 24.
	/// </summary>
	public void showRandomNews(){
		_isInRandomNews = true;
		enableChallengeNews(true);

		int rnNum = Random.Range(0,randomNewsInfo.Count);
		RandomNewsInfo rni = randomNewsInfo[rnNum];

		switch(rni.randomNewsType){
		case RandomNewsType.Food:
			setAsFoodNewspaper(rni);
			break;

		case RandomNewsType.Shop:
			setAsShopNewspaper(rni);
			break;

		case RandomNewsType.VIP:
			setAsVIPNewspaper(rni);
			break;
		}
		go_CategorySet.SetActiveRecursively(false);
		go_MichelinSet.SetActiveRecursively(false);
		ren_NewsPic.material = Resources.Load(newsNormalPath) as Material;
		tm_NormalNewsSetTitle.text = LocalizedTextUtils.WordWrap(Language.Get(rni.title,"News"),24);
	}
	
	/// <summary>
	/// nvi.name is used as an item ID to look up the product whose name and thumbnail are shown.
	/// The background path is nvi.background with "UI/" in front.
	/// </summary>
	private void setAsFoodNewspaper(RandomNewsInfo rni){
		NewsValueInfo nvi = foodNewsInfo[Random.Range(0,foodNewsInfo.Count)];
		ItemGenericData igd = GameData.ItemGenericDataIDMaps[nvi.name] as ItemGenericData;
		tm_NormalNewsSubTitle.text = LocalizedTextUtils.WordWrap(Language.Get(igd.name,"Product"),30);
		ren_NewsPhotoObj.enabled = true;
		ren_NewsPhotoObj.material.mainTexture = Resources.Load(igd.thumbnailPath) as Texture;
		ren_NewsPhotoBg.material.mainTexture = Resources.Load("UI/" + nvi.background) as Texture;
		ren_VIPPhoto.enabled = false;
	}
	
	/// <summary>
	/// Shows only a subtitle and a background, with both photo renderers hidden.
	/// </summary>
	private void setAsShopNewspaper(RandomNewsInfo rni){
		NewsValueInfo nvi = shopNewsInfo[Random.Range(0,shopNewsInfo.Count)];
		tm_NormalNewsSubTitle.text = LocalizedTextUtils.WordWrap(Language.Get(nvi.name,"News"),30);
		ren_NewsPhotoObj.enabled = false;
		ren_NewsPhotoBg.material.mainTexture = Resources.Load("UI/" + nvi.background) as Texture;
		ren_VIPPhoto.enabled = false;
	}
	
	/// <summary>
	/// The subtitle and photo come from a random VIP chosen apart from nvi, which only supplies the
	/// background.
	/// </summary>
	private void setAsVIPNewspaper(RandomNewsInfo rni){
		NewsValueInfo nvi = vipNewsInfo[Random.Range(0,vipNewsInfo.Count)];
		VIPData vd = vipDatas[Random.Range(0,vipDatas.Count)];
		tm_NormalNewsSubTitle.text = LocalizedTextUtils.WordWrap(Language.Get(vd.vipName,"VIP"),30);
		ren_NewsPhotoObj.enabled = false;
		ren_NewsPhotoObj.material.mainTexture = null;
		ren_NewsPhotoBg.material.mainTexture = Resources.Load("UI/" + nvi.background) as Texture;
		ren_VIPPhoto.enabled = true;
		ren_VIPPhoto.material.mainTexture = Resources.Load(vd.thumbnailPath) as Texture;
	}
}
