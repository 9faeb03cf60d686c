/*
 * A counter facility holding at most one product pool, parented at attachPoint. Selecting it makes
 * it ProductSystem's current counter and shows the product with its remaining quantity, or only
 * the furniture name when it has no pool. Acting on it in the player's own shop opens the pool
 * management panel. assignProductPool builds a pool from a product life cycle and fills it with
 * one preparation's plates. Every quantity change goes through setProductPoolQuantity, which
 * clamps at zero, raises OnQuantityChanged and destroys an emptied pool.
 */
using UnityEngine;
using System.Collections.Generic;

public enum ProductCounterManageType{
	ProductPoolManagement,
}

public class ProductCounter : ActionFacility {

	/// <summary>
	/// Panels register here from their own Awake. onActionWillTake indexes the
	/// ProductPoolManagement entry directly, so that panel must already be registered, or the
	/// dictionary throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<ProductCounterManageType, ProductCounterManagePanel> ManagePanelMaps=new Dictionary<ProductCounterManageType, ProductCounterManagePanel>();
	public delegate void ProductCounterIntDelegate(ProductCounter pc, int amount);
	public ProductPool productPool=null;
	public AttachPoint attachPoint;

	public static event ProductCounterIntDelegate OnQuantityChanged;
	
	GameObject _p_refillEffect;
	
	/// <summary>
	/// Unity calls OnEnable before Start, so this flag stops a subscription before Start. Start
	/// subscribes the first time, OnEnable subscribes on each later re-enable, and OnDisable
	/// unsubscribes.
	/// </summary>
	bool _started=false;
	
	void Start (){
		base.Start();
		_started=true;
		actionSelectableItem.OnSetSelected += new SelectableItem.BoolDelegate(onSetSelected);
		actionSelectableItem.OnActionWillTake += new ActionSelectableItem.EmptyDelegate(onActionWillTake);
		
		_p_refillEffect = Resources.Load("prefabs/visual/particle_refill_counter") as GameObject;
	}
	
	public static void SetManagePanel(ProductCounterManageType pcmt, ProductCounterManagePanel pcmp){
		ManagePanelMaps[pcmt]=pcmp;
	}
	
	private void onActionWillTake(){
		if(GameData.IsCurrentPlayerShop()&&productPool!=null){
			ManagePanelMaps[ProductCounterManageType.ProductPoolManagement].enable(true);
		}
	}
	
	private void onSetSelected(bool b){
		if(b){
			ProductSystem.CurrentSelectedProductCounter=this;
			if(productPool!=null){
				showProductOnNote();
			}else{
				showNameOnNote();
			}
		}
	}
	
	void OnEnable(){
		if(_started){
			actionSelectableItem.OnSetSelected += new SelectableItem.BoolDelegate(onSetSelected);
		}
	}
	
	void OnDisable(){
		actionSelectableItem.OnSetSelected -= new SelectableItem.BoolDelegate(onSetSelected);
	}
	
	private void showProductOnNote(){
		actionSelectableItem.setNormalNoteShowable(true);
		actionSelectableItem.setText(0, Language.Get(productPool.product.productData.name, "Product"));
		actionSelectableItem.setText(1, productPool.quantity+" "+Language.Get("STORE_LEFT"));
		if(GameData.IsCurrentPlayerShop()){
			actionSelectableItem.setActionNoteShowable(true);
			actionSelectableItem.setText_actionNote(0,Language.Get("STORE_TAP_AGAIN_TO")+"\n"+Language.Get("STORE_MANAGE"));
		}
	}
	
	private void showNameOnNote(){
		actionSelectableItem.setNormalNoteShowable(true);
		actionSelectableItem.setText(0, Language.Get(facilityData.name, "Furniture"));
		actionSelectableItem.setText(1, string.Empty);
		actionSelectableItem.setActionNoteShowable(false);
	}
	
	public void assignProductPool(ProductLifeCycle plc){
		ProductLifeCycleToPoolMapData plcptmd=ProductSystem.GetProductLifeCycleToPoolMapData(plc.getItemData().categoryIndex, plc.getItemData().itemIndex);
		GameObject productPoolObj=GameController.Instantiate(plcptmd.poolCategoryIndex, plcptmd.poolItemIndex);
		productPool=productPoolObj.GetComponent<ProductPool>();
		productPool.init(plc.getItemData().categoryIndex, plc.getItemData().itemIndex);
		productPool.transform.parent=attachPoint.transform;
		productPool.transform.localPosition=Vector3.zero;
		productPool.transform.localEulerAngles=Vector3.zero;
		// A new pool starts with one preparation's plate count.
		setProductPoolQuantity(ProductSystem.GetProductGenericData(plc.getItemData().categoryIndex, plc.getItemData().itemIndex).numPlatesPerPreparation);
		showRefillEffect();
	}
	
	public void setProductPoolQuantity(int amount){
		// Unity's bool conversion is false for both null and destroyed pools.
		if(productPool){
			productPool.quantity=amount;
			// Quantity never goes below zero. For example, reducing 3 by 5 gives −2, which is set
			// to 0, and the pool is then destroyed.
			if(productPool.quantity<0){
				productPool.quantity=0;
			}
			if(OnQuantityChanged != null){
				OnQuantityChanged(this, productPool.quantity);
			}
			if(productPool.quantity==0){
				Destroy(productPool.gameObject);
			}
			// Destroy takes effect at the end of the frame, so right after it productPool still
			// compares non-null and the product note is shown. clearProductPool follows up with
			// showNameOnNote.
			if(productPool!=null){
				showProductOnNote();
			}else{
				showNameOnNote();
			}
		}
	}
	
	public void reduceProductPoolQuantity(int amount){
		if(productPool){
			setProductPoolQuantity(productPool.quantity-amount);
		}
	}

	public void clearProductPool(){
		setProductPoolQuantity(0);
		showNameOnNote();
	}
	
	/// <summary>
	/// Spawns the refill particle prefab, loaded in Start, at the attach point's world position.
	/// </summary>
	public void showRefillEffect(){
		Instantiate(_p_refillEffect, attachPoint.transform.position, Quaternion.identity);
	}
}
