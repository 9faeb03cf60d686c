/*
 * Shows news pages as a scene singleton. Awake loads every NewsData entry from the XML/NewsDatas
 * resource into the static list. createNewsPage builds the prefab for currentPage under
 * genNewsPos, replaces the previous page, and updates the target and paging buttons. Buttons come
 * in through clickedBtn and go either to paging or to clickedGoTarget, which opens the screen that
 * matches the news type and then closes the news dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewsSystem : MonoBehaviour
{
	public static List<NewsData> NewsDatas = new List<NewsData>();
	
	public GameObject nextPageBtn;
	public GameObject prevPageBtn;
	public GameObject goToTargetPageBtn;
	
	/// <summary>
	/// Index into NewsDatas. createNewsPage reads NewsDatas[currentPage] without a bounds check, so
	/// it throws ArgumentOutOfRangeException if the list is empty or the index is out of range.
	/// </summary>
	public int currentPage;
	
	public static NewsSystem _Instance;
	
	public TextMesh btnWording;
	
	public Transform genNewsPos;
	private GameObject genNews;
	
	private static Dictionary<string, int> dh;
	
	public static bool _IsInited = false;
	
	public void Awake()
	{
		if(FindObjectsOfType(typeof(NewsSystem)).Length > 1)
		{
			Debug.LogWarning("More than 1 news system");
			DestroyImmediate(gameObject);
			return;
		}
		_Instance = this;
		
		initXML();
		_IsInited = true;
	}
	
	public void initXML()
	{
		TextAsset ta = (TextAsset)Resources.Load("XML/NewsDatas");
		// Replaces the whole static list each time it runs.
		NewsDatas = new List<NewsData>(GameSerializer.DeserializeObject2<NewsData[]>(ta.text));
	}
	
	public static void initNewsPage()
	{
		_Instance.createNewsPage();
	}
	
	public void createNewsPage()
	{
		NewsData nd = NewsDatas[currentPage];
		// The previous page object is destroyed first, so only one page exists under genNewsPos.
		if(genNews != null)
		{
			Destroy(genNews);
		}
		genNews = (GameObject)Instantiate(Resources.Load(nd.newsPrefabPath));
		genNews.transform.parent = genNewsPos;
		genNews.transform.localPosition = Vector3.zero;
		// Position zero and unit scale place the prefab exactly at genNewsPos, whatever transform
		// the prefab has.
		genNews.transform.localScale = new Vector3(1f,1f,1f);
		
		// The go-to-target button is hidden when the entry has no wording.
		goToTargetPageBtn.SetActiveRecursively(nd.wordingOfNewsBtn!=string.Empty);
		btnWording.text = nd.localizedBtnWordings;
		
		checkPage();	
	}
	
	public void clickedBtn(NewsBtnType nbt)
	{
		switch(nbt)
		{
		case NewsBtnType.GoTarget:
			clickedGoTarget();
			break;
		case NewsBtnType.NextPage:
			turnNextPage();
			break;
		case NewsBtnType.PrevPage:
			turnPrevPage();
			break;
		}
	}
	
	public void clickedGoTarget()
	{
		NewsData nd = NewsDatas[currentPage];
		switch(nd.newsType)
		{
		case NewsType.ProductNews:
			// Product news needs both indices. If the product creator is not owned, the message
			// names the book only for Stove, Grill or Oven; any other book type gets an empty key.
			if(nd.categoryIndex != string.Empty && nd.itemIndex != string.Empty)
			{
				if(ProductSystem.checkOwnProductCreator(ProductSystem.GetBookType(nd.categoryIndex)))
				{
					ProductSystem.InitProductBook(ProductSystem.GetBookType(nd.categoryIndex), nd.itemIndex);
				}
				else
				{
					string bookType = ProductSystem.GetBookType(nd.categoryIndex);
					string bookTypeLocalizedString = string.Empty;
					
					switch( bookType )
					{
					case "Book_Stove":
						bookTypeLocalizedString = "Stove";
						break;
					case "Book_Grill":
						bookTypeLocalizedString = "Grill";
						break;
					case "Book_Oven":
						bookTypeLocalizedString = "Oven";
						break;
					}
					GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_NOT_AVAILABLE") + " " + Language.Get(bookTypeLocalizedString) + Language.Get("STORE_IN_RESTAURANT"));
				}
			}
			break;
		case NewsType.StaffNews:
			if(nd.staffID != string.Empty)
			{
				StaffBookController.initStaffBook(nd.staffID);
			}
			else
			{
				StaffBookController.initStaffBook();
			}
			break;
		case NewsType.StoreNews:
			if(nd.categoryIndex != string.Empty)
			{
				InventorySystem.PresetItemIndex = nd.itemIndex;
				// uint.Parse throws on non-numeric or negative text; the result is then cast to
				// int.
				InventorySystem.PresetCategoryIndex = (int)uint.Parse(nd.categoryIndex);
				
				// While any VIP data is in effect, the market opens only through the callback
				// handed to the confirmation panel.
				if( VIPSystem.CurrentVIPDatasInEffect.Count > 0 )
				{
					GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel,Language.Get("STORE_KICK_VIP_ALERT"),string.Empty,InventorySystem.OpenMarketInventoryWithSelectedCategory,null);
				}
				else
				{
					InventorySystem.OpenMarketInventoryWithSelectedCategory();
				}
			}
			else
			{
				if( VIPSystem.CurrentVIPDatasInEffect.Count > 0 )
				{
					GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel,Language.Get("STORE_KICK_VIP_ALERT"),string.Empty,InventorySystem.OpenMarketInventory,null);
				}
				else
				{
					InventorySystem.OpenMarketInventory();
				}
			}
			break;
		case NewsType.URLNews:
			if(nd.url != string.Empty)
			{
				Application.OpenURL(nd.url);
			}
			break;
		case NewsType.QuestNews:
			QuestDialogViewController.OpenQuest();
			break;
		}
		
		// The news dialog is closed for every news type, even when nothing was opened.
		GameController.CloseManagePanel(GameDialogPanelType.NewsDialog);
	}
	
	/// <summary>
	/// The next button is hidden on the last page and the previous button on the first, so a single
	/// page hides both. With three pages on page 2, next is hidden and previous is shown.
	/// </summary>
	private void checkPage()
	{
		if(currentPage == NewsDatas.Count - 1)
		{
			nextPageBtn.SetActiveRecursively(false);
		}
		else
		{
			nextPageBtn.SetActiveRecursively(true);
		}
		
		if(currentPage > 0)
		{
			prevPageBtn.SetActiveRecursively(true);
		}
		else
		{
			prevPageBtn.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Stops at the last page but still rebuilds it. Assets are unloaded only when the page
	/// actually changed.
	/// </summary>
	public void turnNextPage()
	{
		int prevPage = currentPage;
		if(currentPage != NewsDatas.Count - 1)
		{
			currentPage++;
		}
		createNewsPage();
		if(prevPage != currentPage)
		{
			if(currentPage % 1 == 0)
			{
				OptimizationUtils.UnloadResourceAssets(60*4+20);
			}
		}
	}
	
	/// <summary>
	/// Mirrors turnNextPage: it stops at page 0, rebuilds the page, and unloads only after a real
	/// page change.
	/// </summary>
	public void turnPrevPage()
	{
		int prevPage = currentPage;
		if(currentPage > 0)
		{
			currentPage--;
		}
		createNewsPage();
		if(prevPage != currentPage)
		{
			if(currentPage % 1 == 0)
			{
				OptimizationUtils.UnloadResourceAssets(60*4+20);
			}
		}
	}
}
