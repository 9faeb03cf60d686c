/*
 * Drives one product through a numbered cycle of visual steps. An integer index selects a state,
 * and each state change swaps in a child progress object, sets a deadline and shows an alert icon.
 * Update polls the deadlines: a waiting product moves on once its preparation time has passed, and
 * a finished one is voided once its void time passes. ProductSystem supplies the durations, and
 * the attached ProductPool receives the item's indices at start.
 */
using UnityEngine;
using System;

public class ProductLifeCycle : MonoBehaviour {
	public delegate void StateDelegate(ProductLifeCycleState plcs);
	/// <summary>
	/// Raised on every call to updateStateFromCycleIndex, even when the state did not change.
	/// </summary>
	public event StateDelegate OnCycleStateChanged;
	
	public ProductPool productPool;
	
	public ProductProgress voidedProductProgress;
	public ProductProgress[] productProgresses;
	
	// i.e. voiding, serving
	public Transform p_voidedIcon;	
	public Transform p_serveIcon;

	[HideInInspector] public int cycleIndex;
	public ProductLifeCycleState state;

	/// <summary>
	/// Only updateTimings sets these deadlines. Start does not recompute them, so values assigned
	/// before it runs stand.
	/// </summary>
	public DateTime voidDateTime;
	public DateTime completePreparationDateTime;

	private ItemData _itemData;

	private GameObject _currentCycleGameObject;
	private ProductProgress _currentProductProgress;
	
	private ProductGenericData _productGenericData;
	
	private bool _isInited;

	public void Start()
	{
		// The Waiting and WaitCompleted states take the last two indices, so fewer than two steps
		// leaves no room for them.
		if (productProgresses.Length < 2)
		{
			Debug.LogError("Not enougth process steps for product creation");
			return;
		}
		
		if (!_isInited)
		{
			_itemData = GetComponent<ItemData>();
			
			// Uses the state as it already stands, since Start never derives it from cycleIndex.
			// The progress object must exist before showAlertIcon calls into it.
			instantiateCurrentStateProgress();
			
			loadDefaultData();
			
			showAlertIcon();
			
			productPool.init(_itemData.categoryIndex, _itemData.itemIndex);
			
			_isInited = true;
		}
	}

	void Update()
	{
		// Only these two states have deadlines. A WaitCompleted product that reaches its void time
		// is voided, so moving it on any other way needs an advanceCycle or changeCycleIndex call
		// before then.
		if (state == ProductLifeCycleState.Waiting)
		{
			checkPreparationCompleted();
		}
		else if (state == ProductLifeCycleState.WaitCompleted)
		{
			checkProductVoided();
		}
	}
	public void loadDefaultData()
	{
		if (_itemData == null)
		{
			_itemData = GetComponent<ItemData>();
		}
		_productGenericData = ProductSystem.GetProductGenericData(_itemData.categoryIndex, _itemData.itemIndex);
	}

	/// <summary>
	/// Order matters: the state comes first because the visuals, deadlines and icon all switch on
	/// it, and the icon comes last because it calls into the progress object just created.
	/// </summary>
	public ProductLifeCycleState changeCycleIndex(int to)
	{
		cycleIndex = to;
		
		updateStateFromCycleIndex();
		
		instantiateCurrentStateProgress();
		
		updateTimings();
		
		showAlertIcon();
		
		return state;
	}

	public void updateStateFromCycleIndex()
	{
		// With N progress steps, for example N = 4: an index below 0 is Voided, 0 to N-3 (0, 1) is
		// InProgress, N-2 (2) is Waiting, N-1 (3) is WaitCompleted, N (4) is Prepared and N+1 (5)
		// is Served. Higher indices leave the state unchanged.
		if (cycleIndex < 0)
		{
			state = ProductLifeCycleState.Voided;
		}
		else if (cycleIndex < productProgresses.Length - 2)
		{
			state = ProductLifeCycleState.InProgress;
		}
		else if (cycleIndex == productProgresses.Length - 2)
		{
			state = ProductLifeCycleState.Waiting;
		}
		else if (cycleIndex == productProgresses.Length - 1)
		{
			state = ProductLifeCycleState.WaitCompleted;
		}
		else if (cycleIndex == productProgresses.Length)
		{
			state = ProductLifeCycleState.Prepared;
		}
		else if (cycleIndex == productProgresses.Length + 1)
		{
			state = ProductLifeCycleState.Served;
		}
		
		if (OnCycleStateChanged != null)
		{
			OnCycleStateChanged(state);
		}
	}

	public ProductLifeCycleState advanceCycle()
	{
		// A voided product stays voided here; only a direct changeCycleIndex call can move it.
		if (state == ProductLifeCycleState.Voided)
		{
			return state;
		}
		return changeCycleIndex(cycleIndex + 1);
	}

	private void checkPreparationCompleted()
	{
		if (TimeManager.GetRemainingTime(completePreparationDateTime) <= 0f)
		{
			advanceCycle();
		}
	}
	private void checkProductVoided()
	{
		if (TimeManager.GetRemainingTime(voidDateTime) <= 0f)
		{
			voidProduct();
		}
	}

	public void voidProduct()
	{
		changeCycleIndex(-1);
	}

	/// <summary>
	/// Each deadline counts from the moment its state is entered, using durations from the data
	/// that loadDefaultData loads.
	/// </summary>
	private void updateTimings()
	{
		if (state == ProductLifeCycleState.Waiting)
		{
			completePreparationDateTime = TimeManager.GetTargetDateTime(_productGenericData.preparationTime);
		}
		else if (state == ProductLifeCycleState.WaitCompleted)
		{
			voidDateTime = TimeManager.GetTargetDateTime(_productGenericData.voidTime);
		}
	}

	private void instantiateCurrentStateProgress()
	{
		// Served keeps the previous object, and Prepared reuses the last step's prefab. Other
		// states index productProgresses by cycleIndex, which updateStateFromCycleIndex keeps in
		// 0..N-1 for them.
		switch (state)
		{
		case ProductLifeCycleState.Served:
			break;
		case ProductLifeCycleState.Prepared:
			instantiateProductProgress(productProgresses[productProgresses.Length - 1]);
			break;
		case ProductLifeCycleState.Voided:
			instantiateProductProgress(voidedProductProgress);
			break;
		default:
			instantiateProductProgress(productProgresses[cycleIndex]);
			break;
		}
	}

	private void instantiateProductProgress(ProductProgress pp)
	{
		// Only one progress object exists at a time. The old one is destroyed before its
		// replacement is parented here at this object's world position and rotation.
		if (_currentCycleGameObject)
		{
			Destroy(_currentCycleGameObject);
		}
		
		_currentProductProgress = Instantiate(pp) as ProductProgress;
		_currentCycleGameObject = _currentProductProgress.gameObject;
		
		_currentCycleGameObject.transform.parent = transform;
		_currentCycleGameObject.transform.position = transform.position;
		_currentCycleGameObject.transform.eulerAngles = transform.eulerAngles;
	}
	
	private void showAlertIcon()
	{
		// Waiting and Served add no icon, and showIcon does nothing outside the current player's
		// shop.
		switch (state)
		{
		case ProductLifeCycleState.InProgress:
		case ProductLifeCycleState.WaitCompleted:
			_currentProductProgress.showIcon();
			break;
		case ProductLifeCycleState.Voided:
			_currentProductProgress.showIcon(p_voidedIcon);
			break;
		case ProductLifeCycleState.Prepared:
			_currentProductProgress.showIcon(p_serveIcon);
			break;
		}
	}
	
	public ItemData getItemData()
	{
		return _itemData;
	}
	
	public int getNumInteractiveProgress()
	{
		// Evaluates to productProgresses.Length.
		return productProgresses.Length - 2 + 2;
	}
}
