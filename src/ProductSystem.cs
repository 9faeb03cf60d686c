/*
 * Loads the product tables from XML resources once, indexes them by full item id and groups
 * products by book type. It also keeps per-product drill counts that measure experience. Awake
 * runs the load only on the first surviving instance, and Reset clears the static state so that
 * the next Awake reloads it. Static methods use the single instance to reach the book controller
 * and raise book and product events. Each finished product increments its count, is checked for a
 * level-up and is saved.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ProductSystem : MonoBehaviour
{
	public static event Action OnProductBookClose;
	
	public static event Action OnProductBookOpen;
	
	public static event Action<string, string> OnProductSelected;
	
	public static event Action<string, string> OnFinishMakeProduct;
	
	public static List<ProductGenericData> ProductGenericDatas;
	
	/// <summary>
	/// Maps each book type to the products whose category that book lists; prepareProductBook fills
	/// it.
	/// </summary>
	public static Dictionary<string, List<ProductGenericData>> CategorizedProductGenericDatas = new Dictionary<string, List<ProductGenericData>>();
	public static Dictionary<string, ProductGenericData> ProductGenericDataMaps = new Dictionary<string, ProductGenericData>();
	
	public static List<ProductBookData> ProductBookDatas;
	public static Dictionary<string,ProductBookData> ProductBookGenericDatas= new Dictionary<string,ProductBookData>();

	public static List<ProductCreatorData> ProductCreatorDatas;
	public static Dictionary<string, ProductCreatorData> ProductCreatorDataMaps = new Dictionary<string, ProductCreatorData>();
	
	public static List<ProductLifeCycleToPoolMapData> ProductLifeCycleToPoolMapDatas = new List<ProductLifeCycleToPoolMapData>();
	public static Dictionary<string, ProductLifeCycleToPoolMapData> ProductLifeCycleToPoolMapDataMaps = new Dictionary<string, ProductLifeCycleToPoolMapData>();

	/// <summary>
	/// Drill count per full item id, saved to disk. initProductDrillData points the _host map at
	/// this same dictionary, and the getters and the _host percentage read the _host map.
	/// </summary>
	public static SerializableDictionary<string, int> CurrentProductDrillDatas = new SerializableDictionary<string, int>();
	public static SerializableDictionary <string, int> CurrentProductDrillDatas_host = new SerializableDictionary<string, int>();
	
	public static ProductCounter CurrentSelectedProductCounter;
	public static ProductCreator CurrentSelectedProductCreator;
	
	public static string CurrentProductBookType;
	
	public ProductBookController productBookController;
	
	private static ProductSystem _Instance;
	
	
	/// <summary>
	/// Static, so it outlives any single instance. While it is set, initXML and prepareProductBook
	/// are skipped.
	/// </summary>
	private static bool _IsInitedOnce = false;
	
	/// <summary>
	/// Empties the tables and selections and clears the init flag, so the next Awake reloads
	/// everything. initXML rebuilds ProductGenericDataMaps, and initProductDrillData reassigns the
	/// _host map.
	/// </summary>
	public static void Reset()
	{
		ProductGenericDatas = new List<ProductGenericData>();
		ProductBookDatas = new List<ProductBookData>();
		ProductCreatorDatas = new List<ProductCreatorData>();
		ProductLifeCycleToPoolMapDatas = new List<ProductLifeCycleToPoolMapData>();
		
		ProductCreatorDataMaps = new Dictionary<string, ProductCreatorData>();
		ProductBookGenericDatas = new Dictionary<string, ProductBookData>();
		CategorizedProductGenericDatas = new Dictionary<string, List<ProductGenericData>>();
		ProductLifeCycleToPoolMapDataMaps = new Dictionary<string, ProductLifeCycleToPoolMapData>();
		
		CurrentSelectedProductCounter = null;
		CurrentSelectedProductCreator = null;
		
		CurrentProductBookType = string.Empty;
		
		CurrentProductDrillDatas = new SerializableDictionary<string, int>();
		
		_IsInitedOnce = false;
	}

	void Awake()
	{
		// The count includes this object, so any later instance destroys itself and _Instance
		// stays on the first.
		if (FindObjectsOfType(typeof(ProductSystem)).Length > 1)
		{
			Debug.LogWarning("More than 1 product system");
			DestroyImmediate(gameObject);
			return;
		}
	
		_Instance = this;
		initXML();
		// initXML must run first, because grouping reads the lists it loads.
		if (!_IsInitedOnce) { prepareProductBook(); }
		_IsInitedOnce = true;
	}
	void initProductDrillData()
	{
		// Prefers the versioned save. With neither file present, it starts every count at zero and
		// writes the versioned file; otherwise it reads the older file. Later saves always go to
		// the versioned name.
		if (File.Exists(CrossPlatformManager.DocumentRoot() + "ProductDrill_versioned.xml"))
		{		
			CurrentProductDrillDatas = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, int>>("ProductDrill_versioned.xml");
		}
		else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "ProductDrill.xml"))
		{
			newProductDrillData();
			saveProductDrillDatas();		
		}
		else
		{
			CurrentProductDrillDatas = GameSerializer.DeserializeObject<SerializableDictionary<string, int>>(CrossPlatformManager.DocumentRoot() + "ProductDrill.xml", true, true);
		}
		
		// A null result means the load failed: the data is flagged as corrupted, the versioned
		// save is marked dirty and the counts are rebuilt at zero.
		if( CurrentProductDrillDatas == null)
		{
			GameData.IsCriticalDataCorrupted = true;
			ServerSyncController.MarkVersionedSaveAsDirty("ProductDrill_versioned.xml");
			CurrentProductDrillDatas = new SerializableDictionary<string, int>();
			newProductDrillData();
			
			FlurryController.LogEvent("Data Recovery", "Data Type", "Porudct Drill Data");
		}
		
		// Reference assignment, so both names then point at the same dictionary.
		CurrentProductDrillDatas_host = CurrentProductDrillDatas;
	}
	/// <summary>
	/// Always writes the versioned name, which initProductDrillData reads first next time.
	/// </summary>
	public static void saveProductDrillDatas()
	{
		GameSerializer.SerializeObject<SerializableDictionary<string, int>>(CurrentProductDrillDatas, CrossPlatformManager.DocumentRoot()	+ "ProductDrill_versioned.xml", true);
	}	
	void newProductDrillData()
	{
		for( int i=0; i<ProductSystem.ProductGenericDatas.Count; i++ )
		{
			// A product whose category_item key is already present is skipped with a warning
			// instead of being added again.
			if( !ProductSystem.CurrentProductDrillDatas.ContainsKey( ProductSystem.ProductGenericDatas[i].categoryIndex + "_" + ProductSystem.ProductGenericDatas[i].itemIndex ) )
			{
				CurrentProductDrillDatas.Add( GameData.GetFullItemID(ProductSystem.ProductGenericDatas[i].categoryIndex, ProductSystem.ProductGenericDatas[i].itemIndex ) , 0 );
			}
			else
			{
				Debug.LogWarning("repeated Current Product Drill Data");
			}
		}		
	}
	void initXML()
	{
		// Runs once per init cycle; Reset clears the flag.
		if (_IsInitedOnce){return;}
		
		ProductGenericDataMaps = new Dictionary<string, ProductGenericData>();
		
		TextAsset ta;
		ta = (TextAsset)Resources.Load("XML/ProductGenericData");
		ProductGenericDatas = new List<ProductGenericData>(GameSerializer.DeserializeObject2<ProductGenericData[]>(ta.text));
		
		
		int count = ProductGenericDatas.Count;
		
		// Each table is indexed right after loading. Dictionary.Add throws on a repeated key, so
		// the ids in each table must be unique.
		for (int i=0; i<count; ++i)
		{
			ProductGenericDataMaps.Add(GameData.GetFullItemID(ProductGenericDatas[i].categoryIndex, ProductGenericDatas[i].itemIndex), 
									ProductGenericDatas[i]);
		}
		
		ta = (TextAsset)Resources.Load("XML/ProductBookData");
		ProductBookDatas = new List<ProductBookData>(GameSerializer.DeserializeObject2<ProductBookData[]>(ta.text));
		
		count = ProductBookDatas.Count;
		for (int i=0; i<count; ++i)
		{
			// Books are keyed by their book type.
			ProductBookGenericDatas.Add(ProductBookDatas[i].productBookType,		ProductBookDatas[i]);
		}
		
		ta = (TextAsset)Resources.Load("XML/ProductCreatorData");
		ProductCreatorDatas = new List<ProductCreatorData>(GameSerializer.DeserializeObject2<ProductCreatorData[]>(ta.text));
		
		count = ProductCreatorDatas.Count;
		for (int i=0; i<count; ++i)
		{
			ProductCreatorDataMaps.Add(GameData.GetFullItemID(ProductCreatorDatas[i].categoryIndex, ProductCreatorDatas[i].itemIndex), 
									ProductCreatorDatas[i]);
		}
		
		ta = (TextAsset)Resources.Load("XML/ProductLifeCycleToPoolMapData");
		ProductLifeCycleToPoolMapDatas = new List<ProductLifeCycleToPoolMapData>(GameSerializer.DeserializeObject2<ProductLifeCycleToPoolMapData[]>(ta.text));
		
		count = ProductLifeCycleToPoolMapDatas.Count;
		for (int i=0; i<count; ++i)
		{
			// Keyed by the life-cycle ids, which GetProductLifeCycleToPoolMapData looks up.
			ProductLifeCycleToPoolMapDataMaps.Add(GameData.GetFullItemID(ProductLifeCycleToPoolMapDatas[i].lifeCycleCategoryIndex, ProductLifeCycleToPoolMapDatas[i].lifeCycleItemIndex), 
									ProductLifeCycleToPoolMapDatas[i]);
		}
		// Must follow the product table load, because a fresh drill map is built from
		// ProductGenericDatas.
		initProductDrillData();
	}
	
	void prepareProductBook()
	{
		int productBookDataCount = ProductBookDatas.Count;
		int productGenericDataCount = ProductGenericDatas.Count;
		// For book A listing categories [1, 2], every product in category 1 or 2 is appended to
		// A's list. A category listed twice adds its products twice, and a book with no matching
		// products gets no entry.
		for (int i=0; i<productBookDataCount; ++i)
		{
			for (int j=0; j<productGenericDataCount; ++j)
			{
				int count = ProductBookDatas[i].productAvailableCategory.Length;
				for (int k=0; k<count; ++k)
				{
					if (ProductBookDatas[i].productAvailableCategory[k] == ProductGenericDatas[j].categoryIndex)
					{
						if (!CategorizedProductGenericDatas.ContainsKey(ProductBookDatas[i].productBookType))
						{
							CategorizedProductGenericDatas.Add(ProductBookDatas[i].productBookType, new List<ProductGenericData>());	
						}
						CategorizedProductGenericDatas[ProductBookDatas[i].productBookType].Add(ProductGenericDatas[j]);
					}
				}
			}	
		}
	}
	
	public static void InitProductBook(string pbt)
	{
		InitProductBook(pbt, string.Empty);
	}
	
	/// <summary>
	/// Needs Awake to have set _Instance. The open event fires after the controller builds the
	/// book.
	/// </summary>
	public static void InitProductBook(string pbt, string itemIndex)
	{
		CurrentProductBookType = pbt;
		
		_Instance.productBookController.initProductBook(pbt, itemIndex);
		
		if (OnProductBookOpen != null)
		{
			OnProductBookOpen();
		}
	}
	
	/// <summary>
	/// Selects the first creator in the current store that has this book type and no life cycle
	/// attached. On false, the previous selection is kept.
	/// </summary>
	public static bool checkOwnProductCreator( string openPbt)
	{
		for( int i=0; i<Store.CurrentStore.productCreators.Count; i++ )
		{
			if( openPbt == Store.CurrentStore.productCreators[i].getProductBookType() )
			{
				if( Store.CurrentStore.productCreators[i].productLifeCycle == null )
				{
					CurrentSelectedProductCreator = Store.CurrentStore.productCreators[i];
					return true;
				}
				
			}
		}
		
		return false;
	}
	
	public static bool CheckEnoughMoneyForPorduct( string categoryIndex, string itemIndex )
	{
		bool isEnough = false;
		
		// The indexer throws for an unknown id, and a fee equal to the coins counts as enough.
		if( ProductGenericDataMaps[ GameData.GetFullItemID(categoryIndex, itemIndex ) ].productionFee <=  GameData.CurrentPlayerData.basicCoins)
		{
			isEnough = true;
		}
			
		return isEnough;
	}
	
	public static void checkProductCurrentExpPercentage ( ProductGenericData pgd, ref float currentPercentage, ref int displayProductLv)
	{
		// A product never made before gets a zero count, which is saved at once.
		if( !CurrentProductDrillDatas.ContainsKey (GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex)) )
		{
			CurrentProductDrillDatas.Add (GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex), 0);
			saveProductDrillDatas();
		}
		
		int nowProductExp = CurrentProductDrillDatas[GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex)];
		int nowLv = 0;
		int nextLv = 0;
		int next = 0;
		bool full = false;
		
		// Each threshold the count meets overwrites the result, so the last one met in array order
		// wins. It gives level k, a base of that threshold and a target of the next threshold, or
		// full at the last one.
		for( int k=0; k<pgd.productLevelUpInfo.Length; k++ )
		{
			if( nowProductExp >= pgd.productLevelUpInfo[k].ToNextLvExp )
			{								
				displayProductLv = k;
				
				nowLv = pgd.productLevelUpInfo[k].ToNextLvExp;
				
				next = k+1;
				
				if( next >= pgd.productLevelUpInfo.Length )
				{
					next = pgd.productLevelUpInfo.Length-1;
					full = true;
				}
				
				nextLv = pgd.productLevelUpInfo[next].ToNextLvExp;
				
			}
		}
		
		// Example with thresholds [0, 10, 30]: a count of 15 meets 0 and 10, giving level 1 and
		// (15 - 10) / (30 - 10) = 0.25, while a count of 30 meets the last threshold and gives
		// full, so 1. If none is met, the target becomes the first threshold and displayProductLv
		// keeps the caller's value.
		if( !full )
		{
			if( nextLv == 0 )
			{
				nextLv = pgd.productLevelUpInfo[0].ToNextLvExp;
			}
			
			currentPercentage = ((float)nowProductExp - nowLv)/(nextLv-nowLv);
			
			// A ratio of 1 or more is shown as 0.
			if( currentPercentage >= 1 )
			{
				currentPercentage = 0;
			}
		}
		else
		{
			currentPercentage = 1;
		}				
	}	
	/// <summary>
	/// Same calculation over the _host map. A missing key is added there, while the save writes
	/// CurrentProductDrillDatas, which is the same dictionary after initProductDrillData.
	/// </summary>
	public static void checkProductCurrentExpPercentage_host ( ProductGenericData pgd, ref float currentPercentage, ref int displayProductLv)
	{
		if( !CurrentProductDrillDatas_host.ContainsKey (GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex)) )
		{
			CurrentProductDrillDatas_host.Add (GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex), 0);
			saveProductDrillDatas();
		}
		
		int nowProductExp = CurrentProductDrillDatas_host[GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex)];
		int nowLv = 0;
		int nextLv = 0;
		int next = 0;
		bool full = false;
		
		for( int k=0; k<pgd.productLevelUpInfo.Length; k++ )
		{
			if( nowProductExp >= pgd.productLevelUpInfo[k].ToNextLvExp )
			{								
				displayProductLv = k;
				
				nowLv = pgd.productLevelUpInfo[k].ToNextLvExp;
				
				next = k+1;
				
				if( next >= pgd.productLevelUpInfo.Length )
				{
					next = pgd.productLevelUpInfo.Length-1;
					full = true;
				}
				
				nextLv = pgd.productLevelUpInfo[next].ToNextLvExp;
				
			}
		}
		
		if( !full)
		{
			if( nextLv == 0)
			{
				nextLv = pgd.productLevelUpInfo[0].ToNextLvExp;
			}
			
			currentPercentage = ((float)nowProductExp - nowLv)/(nextLv-nowLv);
			
			if( currentPercentage >= 1 )
			{
				currentPercentage = 0;
			}
		}
		else
		{
			currentPercentage = 1;
		}				
	}	
	public static void SelectedProduct(string categoryIndex, string itemIndex)
	{
		if (OnProductSelected != null)
		{
			OnProductSelected(categoryIndex, itemIndex);
		}
	}
	
	public static void CloseProductBook()
	{
		if (OnProductBookClose != null)
		{
			OnProductBookClose();
		}
	}
	
	public static void FinishProduct(string categoryIndex, string itemIndex)
	{
		string fullItemID = GameData.GetFullItemID(categoryIndex, itemIndex);
				
		if (!CurrentProductDrillDatas.ContainsKey(fullItemID))
		{
			CurrentProductDrillDatas.Add(fullItemID, 0);
		}
		
		// Listeners run before the increment and see the old count; the level check then sees the
		// new one.
		if (OnFinishMakeProduct != null)
		{
			OnFinishMakeProduct(categoryIndex, itemIndex);
		}	
		
		// Example: a count of 9 with a threshold of 10 becomes 10, and the check below opens the
		// level-up dialog.
		CurrentProductDrillDatas[GameData.GetFullItemID(categoryIndex, itemIndex)]++;
		
		checkProductLevelUp(categoryIndex, itemIndex);	
		
		saveProductDrillDatas();
	}
	
	// API
	public static ProductGenericData GetProductGenericData(string categoryIndex, string itemIndex)
	{
		string fullItemID = GameData.GetFullItemID(categoryIndex, itemIndex);
		
		// An unknown id logs a warning and yields null, unlike the other lookups here, whose
		// indexers throw.
		if(ProductGenericDataMaps.ContainsKey(fullItemID))
		{
			return ProductGenericDataMaps[fullItemID];
		}
		else
		{
			Debug.LogWarning("Do not have the product data: "+fullItemID);
			return null;
		}
	}
	
	public static ProductLifeCycleToPoolMapData GetProductLifeCycleToPoolMapData(string lifeCycleCategoryIndex, string lifeCycleItemIndex)
	{
		return ProductLifeCycleToPoolMapDataMaps[GameData.GetFullItemID(lifeCycleCategoryIndex, lifeCycleItemIndex)];
	}
	
	public static int GetCurrentProductDrillData( string categoryIndex, string itemIndex )
	{
		return GetCurrentProductDrillData( GameData.GetFullItemID(categoryIndex, itemIndex) );
	}
	
	public static int GetCurrentProductDrillData( string name )
	{
		// Reads the _host map; the indexer throws for an id that has no count.
		return CurrentProductDrillDatas_host[name];
	}
	
	
	
	public static void checkProductLevelUp( string categoryIndex, string  itemIndex)
	{
		
		ProductGenericData pgd = ProductGenericDataMaps[ GameData.GetFullItemID(categoryIndex, itemIndex) ];
				
		for( int i=0; i<pgd.productLevelUpInfo.Length; i++ )
		{
			// The test is equality, not >=, so the dialog and sound fire only when a finish lands
			// exactly on a threshold. Equal thresholds fire once each.
			if( CurrentProductDrillDatas[GameData.GetFullItemID(categoryIndex, itemIndex)] == pgd.productLevelUpInfo[i].ToNextLvExp )
			{
				ProductLevelUpDialog( categoryIndex, itemIndex );
				
				AudioController.PlayOneShot(12);
			}
		}			
	}	
	
	public static void ProductLevelUpDialog( string categoryIndex, string  itemIndex )
	{	
		GameController.ProductLevelUp( categoryIndex, itemIndex );
	}
	
	public static void UpdateStats()
	{
		// Needs an initialized instance.
		_Instance.productBookController.updateStats();
	}
	
	public static string GetBookType(string categoryIndex)
	{
		// Returns the first book in table order that lists the category, or null if none does.
		for (int i=0; i<ProductBookDatas.Count; ++i)
		{
			for (int j=0; j<ProductBookDatas[i].productAvailableCategory.Length; ++j)
			{
				if (categoryIndex == ProductBookDatas[i].productAvailableCategory[j])
				{
					return ProductBookDatas[i].productBookType;
				}
			}
		}
		return null;
	}
}
