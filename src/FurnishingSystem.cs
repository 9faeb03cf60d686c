using UnityEngine;
using System;

/// <summary>
/// Design mode: puts the grid objects on the grid systems, and while enabled places a bought or
/// stored item, moves it with the finger, rotates, stores and sells the selected one. The item
/// panels (FurnishingItemPanel_*) and the book (InventorySystem) are its UI.
/// </summary>
public class FurnishingSystem : MonoBehaviour
{
	public static event Action<string, string> OnFinishBuyItemQuest;
	
	public GridSystem[] gridSystems;	// [0] is the floor
	
	private bool _isEnabled;
	private GameObject _selectedItem;
	private bool _isNewItem;		// bought from the market, not paid yet
	private bool _isStoredItem;		// taken from storage, not placed yet
	
	void Awake()
	{
		InventorySystem.OnMarketItemSelected += onMarketItemSelected;
		InventorySystem.OnInventoryStorageSelected += onInventoryStorageSelected;
		FurnishingItemPanel_Button.OnButtonClicked += onButtonClicked;
		MarketSystem.OnItemSold += onItemSold;
		SelectionSystem.OnSetSelected += onSetSelected;
		SelectionSystem.OnDraggingSelectedItem += onDraggingSelectedItem;
	}
	
	void OnDestroy()
	{
		InventorySystem.OnMarketItemSelected -= onMarketItemSelected;
		InventorySystem.OnInventoryStorageSelected -= onInventoryStorageSelected;
		FurnishingItemPanel_Button.OnButtonClicked -= onButtonClicked;
		MarketSystem.OnItemSold -= onItemSold;
		SelectionSystem.OnSetSelected -= onSetSelected;
		SelectionSystem.OnDraggingSelectedItem -= onDraggingSelectedItem;
	}
	
	/// <summary>
	/// On: the grid tiles show and the ground props hide. Off: an item not bought or placed yet is
	/// dropped.
	/// </summary>
	public void enable(bool b)
	{
		_isEnabled = b;
		
		foreach (GridSystem gs in gridSystems)
		{
			gs.showGridHolders(b);
		}
		
		if (b)
		{
			Store.CurrentStore.showGroundProps(false);
		}
		else
		{
			dropUnplacedItem();
			_selectedItem = null;
		}
	}
	
	//============================================================================
	//	Grid
	//============================================================================
	
	/// <summary>
	/// Gives the grid object the grid system its category names; an item that does not occupy the
	/// grid may overlap others.
	/// </summary>
	public void initGrid(GridObject go, CategoryData categoryData)
	{
		foreach (GridSystem gs in gridSystems)
		{
			if (gs.ID == categoryData.gridSystemID)
			{
				go.isPermeable = !categoryData.occupyGrid;
				go.init(gs);
				return;
			}
		}
		Debug.LogWarning("No grid system " + categoryData.gridSystemID);
	}
	
	public void registerGridObject(GameObject go)
	{
		GridObject gridObject = go.GetComponent<GridObject>();
		gridObject.gridSystem.setGridObjectToGrids(gridObject);
	}
	
	public void unregisterGridObject(GameObject go)
	{
		GridObject gridObject = go.GetComponent<GridObject>();
		gridObject.gridSystem.unregisterGridObject(gridObject);
	}
	
	/// <summary>
	/// Moves the object so that its top-left cell is (row, col) and takes those cells; false when
	/// they are not free.
	/// </summary>
	public bool placeGridObject(GridObject go, int row, int col)
	{
		GridSystem gs = go.gridSystem;
		Vector3 from = go.getTopLeftGridPoint();
		Vector3 to = gs.getGridPosition(gs.getGrids()[row, col]);
		go.transform.position += new Vector3(to.x - from.x, 0f, to.z - from.z);
		return gs.setGridObjectToGrids(go, row, col);
	}
	
	/// <summary>
	/// Lays out the floor grid for the shop's size; cells already there keep their items. The tiles
	/// of the old size are hidden, the grid lays new ones.
	/// </summary>
	public void resizeFloorGrid(int numRows, int numCols)
	{
		GridSystem gs = gridSystems[0];
		GridSystemSpace.Grid[,] cells = gs.getGrids();
		float half = Store.GridSize * 0.5f;
		
		gs.showGridHolders(false);
		gs.init(numRows, numCols, -half, numCols * Store.GridSize - half, numRows * Store.GridSize - half, -half, cells);
		gs.showGridHolders(_isEnabled);
	}
	
	//============================================================================
	//	Placing
	//============================================================================
	
	private void onMarketItemSelected(string categoryIndex, string itemIndex)
	{
		takeUnplacedItem(categoryIndex, itemIndex);
		_isNewItem = true;
		InventorySystem.ShowExternalItemPanel(true, true, GameData.GetCategoryData(categoryIndex).isRotatable);
	}
	
	private void onInventoryStorageSelected(string categoryIndex, string itemIndex)
	{
		takeUnplacedItem(categoryIndex, itemIndex);
		_isStoredItem = true;
		InventorySystem.ShowExternalItemPanel(true, false, GameData.GetCategoryData(categoryIndex).isRotatable);
	}
	
	/// <summary>
	/// The item is made and put on the first free cells, where the player can move it before
	/// buying or placing it.
	/// </summary>
	private void takeUnplacedItem(string categoryIndex, string itemIndex)
	{
		dropUnplacedItem();
		InventorySystem.ShowSelectedItemPanel(false);
		
		_selectedItem = GameController.Instantiate(categoryIndex, itemIndex);
		GridObject gridObject = _selectedItem.GetComponent<GridObject>();
		if (gridObject)
		{
			foreach (int[] rowCol in gridObject.gridSystem.getAllAvailableGrids())
			{
				if (gridObject.gridSystem.areGridsAvailable(gridObject, gridObject.rotationState, rowCol[0], rowCol[1]) != null)
				{
					placeGridObject(gridObject, rowCol[0], rowCol[1]);
					break;
				}
			}
		}
	}
	
	private void dropUnplacedItem()
	{
		if (_selectedItem && (_isNewItem || _isStoredItem))
		{
			if (_selectedItem.GetComponent<GridObject>())
			{
				unregisterGridObject(_selectedItem);
			}
			Destroy(_selectedItem);
			_selectedItem = null;
			InventorySystem.ShowExternalItemPanel(false);
		}
		_isNewItem = false;
		_isStoredItem = false;
	}
	
	/// <summary>
	/// The item stays only where it holds its cells.
	/// </summary>
	private bool isOnGrid(GameObject go)
	{
		GridObject gridObject = go.GetComponent<GridObject>();
		return !gridObject || gridObject.occupyingGrids.Length > 0;
	}
	
	private void finishPlacing()
	{
		_selectedItem = null;
		_isNewItem = false;
		_isStoredItem = false;
		InventorySystem.ShowExternalItemPanel(false);
		InventorySystem.ChangeInventoryDisplayMode(InventoryDisplayMode.Open);
		InventorySystem.FinishBoughtOrPlaceMarketItem();
	}
	
	//============================================================================
	//	Selecting and moving
	//============================================================================
	
	/// <summary>
	/// A placed item touched in design mode becomes the one the panel acts on; while a new or
	/// stored item waits to be placed, other items are not taken.
	/// </summary>
	private void onSetSelected(SelectableItem item)
	{
		if (!_isEnabled || _isNewItem || _isStoredItem)
		{
			return;
		}
		
		if (item != null && item.belongTo && item.belongTo.GetComponent<GridObject>())
		{
			_selectedItem = item.belongTo;
			ItemData itemData = _selectedItem.GetComponent<ItemData>();
			bool isMarketItem = InventorySystem.MarketingItemDatas.ContainsKey(GameData.GetFullItemID(itemData.categoryIndex, itemData.itemIndex));
			InventorySystem.ShowSelectedItemPanel(true, isMarketItem && GameData.GetCategoryData(itemData.categoryIndex).isRotatable, isMarketItem);
		}
		else
		{
			_selectedItem = null;
			InventorySystem.ShowSelectedItemPanel(false);
		}
	}
	
	/// <summary>
	/// The item follows the finger over the floor, cell by cell, wherever its cells are free.
	/// </summary>
	private void onDraggingSelectedItem(SelectableItem item)
	{
		if (!_isEnabled || !_selectedItem || item == null || item.belongTo != _selectedItem)
		{
			return;
		}
		
		GridObject gridObject = _selectedItem.GetComponent<GridObject>();
		GridSystem gs = gridObject.gridSystem;
		Ray ray = Camera.main.ScreenPointToRay(Input.touches[0].position);
		Vector3 pt = ray.origin + ray.direction * ((gs.transform.position.y - ray.origin.y) / ray.direction.y);
		GridSystemSpace.Grid grid = gs.getNearestGrid(pt.x, pt.z);
		
		if (gs.areGridsAvailable(gridObject, gridObject.rotationState, grid.row, grid.col) != null)
		{
			placeGridObject(gridObject, grid.row, grid.col);
		}
	}
	
	//============================================================================
	//	Panel buttons
	//============================================================================
	
	private void onButtonClicked(FurishingItemPanel_ButtonType type)
	{
		if (!_isEnabled || !_selectedItem)
		{
			return;
		}
		
		ItemData itemData = _selectedItem.GetComponent<ItemData>();
		
		switch (type)
		{
		case FurishingItemPanel_ButtonType.Rotate:
			_selectedItem.GetComponent<GridObject>().rotateAroundPivot(true);
			break;
			
		case FurishingItemPanel_ButtonType.Buy:
			if (_isNewItem && isOnGrid(_selectedItem) && GameController.BuyItem(_selectedItem))
			{
				GameController.RegisterItem(_selectedItem);
				GameController.GainExp(MarketSystem.GetItemExpGranted(itemData.categoryIndex, itemData.itemIndex));
				if (OnFinishBuyItemQuest != null)
				{
					OnFinishBuyItemQuest(itemData.categoryIndex, itemData.itemIndex);
				}
				finishPlacing();
			}
			break;
			
		case FurishingItemPanel_ButtonType.Place:
			if (_isStoredItem && isOnGrid(_selectedItem))
			{
				InventorySystem.ReleaseStoreItem(itemData.categoryIndex, itemData.itemIndex);
				InventorySystem.SaveInventoryItemStoreDatas();
				GameController.RegisterItem(_selectedItem);
				finishPlacing();
			}
			break;
			
		case FurishingItemPanel_ButtonType.Store:
			if (!_isNewItem && !_isStoredItem
				&& InventorySystem.MarketingItemDatas.ContainsKey(GameData.GetFullItemID(itemData.categoryIndex, itemData.itemIndex))
				&& InventorySystem.StoreItem(itemData.categoryIndex, itemData.itemIndex))
			{
				InventorySystem.SaveInventoryItemStoreDatas();
				GameController.DestroyItem(_selectedItem);
				_selectedItem = null;
				InventorySystem.ShowSelectedItemPanel(false);
			}
			break;
			
		case FurishingItemPanel_ButtonType.Sell:
			if (!_isNewItem && !_isStoredItem
				&& InventorySystem.MarketingItemDatas.ContainsKey(GameData.GetFullItemID(itemData.categoryIndex, itemData.itemIndex)))
			{
				// the item goes once the player says yes (onItemSold)
				MarketSystem.ClickedSellItem(_selectedItem);
			}
			break;
		}
	}
	
	private void onItemSold(GameObject go)
	{
		GameController.DestroyItem(go);
		if (go == _selectedItem)
		{
			_selectedItem = null;
			InventorySystem.ShowSelectedItemPanel(false);
		}
	}
}
