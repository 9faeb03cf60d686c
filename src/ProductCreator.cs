/*
 * Runs one cooking appliance in a shop. It buys a product when the shared product book reports a
 * choice, parents that product's life-cycle object under itself, and moves it forward each time
 * its progress bar finishes filling. Taps arrive through actionSelectableItem.OnActionWillTake
 * and, depending on the product's state, open the product book, start the progress bar or open a
 * manage panel from the static ManagePanelMaps. Those panels act back on
 * ProductSystem.CurrentSelectedProductCreator. State changes reported by the product update
 * tutorial steps and note texts, and a served product is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProductCreator : ActionFacility
{
	public Transform p_productStateChangeEffect;
	public ProductProgressBar p_productProgressBar;
	
	public Transform p_icon_productBook;
	public Vector3 offset_icon_productBook = new Vector3(0, 1.2f, 0);
	
	/// <summary>
	/// Premium-coin price charged by instantFinishProductCreation; static, so every creator shares
	/// it.
	/// </summary>
	public static int InstantFinishProductCreationFee = 5;
	
	/// <summary>
	/// Premium-coin price charged by recoverVoidedProduct. createTutorial grants 5 premium coins
	/// just before calling it, which at the current value of 5 leaves the balance unchanged.
	/// </summary>
	public static int RecoverVoidedProductFee = 5;
	
	public Transform pt_attachProductLifeCycle;
	public AudioSource audioSource;
	public AudioClip audioClip;
	
	//Tutor
	
	private string tutorPathA = "prefabs/Tutor/ProductCreatorTutorA";
	private string tutorPathB = "prefabs/Tutor/ProductCreatorTutorB";
	private string tutorPathC = "prefabs/Tutor/ProductCreatorTutorC";
	private string tutorPathD = "prefabs/Tutor/ProductCreatorTutorD";	
	public GameObject tutorBtn;
	
	/// <summary>
	/// Filled by each ProductCreatorManagePanel in its Awake, keyed by the state that panel
	/// manages. manipulateProductCreator indexes it for Waiting and Voided, so a panel for each of
	/// those states must be registered by then or the lookup throws.
	/// </summary>
	public static Dictionary<ProductLifeCycleState, ProductCreatorManagePanel> ManagePanelMaps = 
		new Dictionary<ProductLifeCycleState, ProductCreatorManagePanel>();
	
	public ProductLifeCycle productLifeCycle;
	private ItemData _productCreatorItemData;
	private ItemData _productLifeCycleItemData;
	private ProductProgressBar _productProgressBar;
	private Transform _currentIcon_productBook;
	/// <summary>
	/// Cleared when instantiateProductLifeCycle hides a new product, so the next completed bar fill
	/// only reveals it instead of advancing the cycle.
	/// </summary>
	private bool _isShowingProductLifeCycle = true;
	
	// Use this for initialization
	void Start ()
	{
		base.Start();
		
		_productCreatorItemData = GetComponent<ItemData>();
		
		// Creates the product-book icon hidden, before updateNotes decides whether it should show.
		enableProductbookIcon(false);
		actionSelectableItem.setNormalNoteShowable(false);
		updateNotes();
		
		addListeners();
		
		createTutorial();
		// When viewing another player's shop, both notes are turned off and blocked from showing.
		if(!GameData.IsCurrentPlayerShop())
		{
			actionSelectableItem.canShowActionNote = false;
			actionSelectableItem.canShowNormalNote = false;
			actionSelectableItem.showActionNote(false);
			actionSelectableItem.showNormalNote(false);
		}
	}
	
	/// <summary>
	/// ProductSystem's events are static, so every creator in the scene receives each one;
	/// onProductSelected therefore filters on CurrentSelectedProductCreator.
	/// </summary>
	public void addListeners()
	{
		ProductSystem.OnProductSelected += onProductSelected;
		ProductSystem.OnProductBookClose += onProductBookClosed;
		actionSelectableItem.OnSetSelected += onSetSelected;
		actionSelectableItem.OnActionWillTake += manipulateProductCreator;
	}
	
	#region - Manage -
	/// <summary>
	/// A later registration for the same state replaces the earlier one.
	/// </summary>
	public static void SetManagePanel(ProductLifeCycleState plcs, ProductCreatorManagePanel pcmp)
	{
		ManagePanelMaps[plcs] = pcmp;
	}
	#endregion
	
	#region - Event Handlers -
	private void onProductSelected(string categoryIndex, string itemIndex)
	{
		// Only the creator recorded last by onSetSelected buys. The fee comes from the product's
		// generic data, and nothing is created if SpendCoins refuses it.
		if (ProductSystem.CurrentSelectedProductCreator == this)
		{
			int productionFee = ProductSystem.ProductGenericDataMaps[GameData.GetFullItemID(categoryIndex, itemIndex)].productionFee;
			if (GameController.SpendCoins(CurrencyType.BasicCoin, productionFee))
			{
				instantiateProductLifeCycle(categoryIndex, itemIndex);
			}
			else
			{
				Debug.LogWarning("Not enough coins?");
			}
		}
	}
	
	/// <summary>
	/// Deselects this appliance whenever the book closes, whichever creator opened it.
	/// </summary>
	private void onProductBookClosed()
	{
		actionSelectableItem.setSelected(false);
	}
	
	/// <summary>
	/// Served sends the product to the counter and destroys it. If the counter refuses it, the
	/// cycle index is set to productProgresses.Length and an alert is shown. Waiting deselects the
	/// appliance and returns early, skipping updateNotes.
	/// </summary>
	private void onCycleStateChanged(ProductLifeCycleState plcs)
	{
		switch (plcs)
		{
		case ProductLifeCycleState.Served:
			if (Store.CurrentStore.serveProductPoolOnCounter(productLifeCycle))
			{
				finishTutorStep(6);
				ProductSystem.FinishProduct(productLifeCycle.getItemData().categoryIndex, productLifeCycle.getItemData().itemIndex);
				destroyProductLifeCycle();
		        
			} else {
				productLifeCycle.changeCycleIndex(productLifeCycle.productProgresses.Length);
				GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_PRODUCT_COUNTER_ALERT"));
			}           
            break;
		case ProductLifeCycleState.Waiting:
			finishTutorStep(2);
            actionSelectableItem.setSelected(false);
            return;
		case ProductLifeCycleState.Prepared:
			finishTutorStep(5);
			break;
		}
		updateNotes();
	}

	#endregion
	
	#region - Tutor -

	public void createTutorial() {

		if (!GameData.IsCurrentPlayerShop()) {
			return;
		}
		// While tutorials are unfinished, counts the creators in the store that hold a product.
		// For example, with two creators and one busy, count is 1, so the empty one returns below
		// without a button and without starting the poll.
		int count = 0;
		if (!TutorSystem.FinishedAllTutor())
		{
		if (Store.CurrentStore.productCreators.Count > 0)
			{
				//点击只有一个烤箱0步引导才弹出
				for(int i=0; i<Store.CurrentStore.productCreators.Count ; i++)
				{
					if(Store.CurrentStore.productCreators[i].productLifeCycle != null)
					{
						count = count+1;
					}
				}
			}
			if(count>0 && productLifeCycle == null ){
				return ;
			}
		}
		
		
		int currentStep = TutorSystem.checkCurrentTutorStep();
		if (currentStep == 3 && productLifeCycle != null && 
			productLifeCycle.state == ProductLifeCycleState.Voided)
		{
			//如果是3步引导按钮，零食有呆烧的状态时 免费强制清除
			GameController.AddCoins(CurrencyType.PremiumCoin, 5);
			recoverVoidedProduct();
		}
		if (!TutorSystem.isProductCreatorShowingTutorial)
		{
			if (currentStep == 0 || currentStep == 2 || currentStep == 3 || currentStep == 5 || currentStep == 6)
			{ //这些状态下才启动Btn引导
				if (tutorBtn == null) { //按钮集合为空时 强制显示按钮引导
					// Steps map to prefabs: 0 to A, 2 to B, 3 to C, and 5 or 6 to D.
					string s = string.Empty;
					if (currentStep == 0) {
						s = tutorPathA;
					} else if (currentStep == 2){
						s = tutorPathB;
					} else if (currentStep == 3){
						s = tutorPathC;
					} else if (currentStep == 5 || currentStep == 6){
						s = tutorPathD;
					}
					tutorBtn = (GameObject)GameObject.Instantiate(Resources.Load(s));
					TutorIcon ti = tutorBtn.GetComponentInChildren<TutorIcon>();
					TouchLocalMovement tlm = GameController.GetInstance().touchOrbit.cameraPanAgent;
					// Points the camera pan agent at this appliance; finishTutorStep clears it
					// again.
					tlm.setReferenceDestination(gameObject.transform);
					// The icon's step is re-read from TutorSystem and skipped when already
					// finished, so ti.step keeps its prefab value when no branch matches.
					if (!TutorSystem.CheckTutorFinish(0) && TutorSystem.checkCurrentTutorStep() == 0) {
						ti.step = 0;
					} else if (!TutorSystem.CheckTutorFinish(2) && TutorSystem.checkCurrentTutorStep() == 2) {
						ti.step = 2;
					} else if (!TutorSystem.CheckTutorFinish(3) && TutorSystem.checkCurrentTutorStep() == 3) {
						ti.step = 3;
					} else if (!TutorSystem.CheckTutorFinish(5) && TutorSystem.checkCurrentTutorStep() == 5) {
						ti.step = 5;
					} else if (TutorSystem.checkCurrentTutorStep() == 6) {
						ti.step = 6;
					}
					tutorBtn.transform.position = gameObject.transform.position;
					TutorSystem.isProductCreatorShowingTutorial = true;
				}
			}
			else if (currentStep == 1 || currentStep == 4)  {
				// Steps 1 and 4 get no button; progress is rolled back to 0 or 3, which do.
				if (currentStep == 1)
				{
					TutorSystem.BackToTutorStep(0);
				} else {
					TutorSystem.BackToTutorStep(3);
				}
			}	
		}
		//重启检查器
		InvokeRepeating("checkCreateTutor",1f,1f);
		
	}
	
	/// <summary>
	/// Polled every second. For a button step it stops polling and reruns createTutorial, which
	/// restarts the poll. Above step 7 it stops for good and removes the button; otherwise it
	/// removes any button and keeps polling. CancelInvoke stops every Invoke on this component.
	/// </summary>
	public void checkCreateTutor() {
		if (TutorSystem.checkCurrentTutorStep() == 0 || TutorSystem.checkCurrentTutorStep() == 2 ||
			TutorSystem.checkCurrentTutorStep() == 3 || TutorSystem.checkCurrentTutorStep() == 5 ||
			TutorSystem.checkCurrentTutorStep() == 6) {
			CancelInvoke();
			createTutorial();
		} else if (TutorSystem.currentTutorStep > 7) {
			CancelInvoke();
			TutorSystem.isProductCreatorShowingTutorial = false;
			if (tutorBtn != null){
				Destroy(tutorBtn);
			}
		}else {
			TutorSystem.isProductCreatorShowingTutorial = false;
			if (tutorBtn != null){
				Destroy(tutorBtn);
			}
		}
	}
	
	/// <summary>
	/// DestroyImmediate makes tutorBtn compare equal to null at once, so a createTutorial later in
	/// the same frame can build a new button. Finishing step 5 while step 3 is unfinished also
	/// marks steps 3 and 4. The camera target is cleared only when the step was not yet finished,
	/// but the step is marked finished on every call.
	/// </summary>
	public void finishTutorStep(int step) {
		if (tutorBtn != null){
			DestroyImmediate(tutorBtn);
		}
		TutorSystem.isProductCreatorShowingTutorial = false;
		if (!TutorSystem.CheckTutorFinish(step)) {
			if (step == 5) {
				if (!TutorSystem.CheckTutorFinish(3)) {
					TutorSystem.FinishedTutorStep(3);
					TutorSystem.FinishedTutorStep(4);
				}
			}
			GameController.GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
		}
		TutorSystem.FinishedTutorStep(step);	
	}
	
	#endregion
	
	#region - Product Life Cycle and Progress Bar -
	
	/// <summary>
	/// Runs after the fee is paid. Start is called directly so the product's setup runs before it
	/// is hidden, before notes read its state and before the bar starts. The first completed fill
	/// reveals it.
	/// </summary>
	private void instantiateProductLifeCycle(string categoryIndex, string itemIndex)
	{
		GameObject prefabProductLifeCycle = GameController.Instantiate(categoryIndex, itemIndex);
		ProductLifeCycle plc = prefabProductLifeCycle.GetComponent<ProductLifeCycle>();
		assignProductLifeCycle(plc);
		plc.Start();
		showProductLifeCycle(false);
		updateNotes();
		enableProgressBar();
		actionSelectableItem.setSelected(false);
	}
	
	/// <summary>
	/// Unsubscribes before destroying, so the removed product no longer calls onCycleStateChanged.
	/// Callers must ensure productLifeCycle is not null.
	/// </summary>
	private void destroyProductLifeCycle()
	{
		productLifeCycle.OnCycleStateChanged -= onCycleStateChanged;
		Destroy(productLifeCycle.gameObject);
		productLifeCycle = null;
		AudioController.StopMusic(audioSource);
	}
	
	public void assignProductLifeCycle(	ProductLifeCycle plc)
	{
		// Destroys any product already held, so a creator holds at most one.
		removeProduct();
		
		productLifeCycle = plc;
		_productLifeCycleItemData = productLifeCycle.GetComponent<ItemData>();
		
		plc.OnCycleStateChanged += onCycleStateChanged;
		Transform t = productLifeCycle.transform;
		// Snaps the product to the first AttachPoint among this object's children, with zero local
		// offset and rotation.
		t.parent = GetComponentInChildren<AttachPoint>().transform;
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
		AudioController.PlayMusic(audioSource,audioClip);
	}
		
	private void advanceProductLifeCycle()
	{
		productLifeCycle.advanceCycle();
		// productLifeCycle is checked again because advancing can report Served, whose handler may
		// destroy the product and null the field.
		if (p_productStateChangeEffect && productLifeCycle)
		{
			Instantiate(p_productStateChangeEffect, productLifeCycle.transform.position, productLifeCycle.transform.rotation);
		}
	}
	
	/// <summary>
	/// Toggles renderers only, so the product keeps running while invisible. With no product,
	/// neither the renderers nor the flag change.
	/// </summary>
	private void showProductLifeCycle(bool b)
	{
		if (productLifeCycle)
		{
			Renderer[] rs = productLifeCycle.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in rs)
			{
				r.enabled = b;
			}
			_isShowingProductLifeCycle = b;
		}
	}
	#endregion
	
	#region - Public APIs -
	/// <summary>
	/// Handles a tap on the selected appliance, only in the player's own shop. Waiting or Voided
	/// open that state's manage panel and finish tutorial step 3. Any other state starts the
	/// progress bar, and an empty creator opens the product book.
	/// </summary>
	private void manipulateProductCreator()
	{
		if (GameData.IsCurrentPlayerShop())
		{
			AudioController.PlayOneShot(0);
			if (productLifeCycle)
			{
				switch (productLifeCycle.state)
				{
				case ProductLifeCycleState.Waiting:
				case ProductLifeCycleState.Voided:
					finishTutorStep(3);
					ManagePanelMaps[productLifeCycle.state].enable(true);
					break;
				default:
					enableProgressBar();
					break;
				}
			}
			else
			{
				openProductBook();
			}
		}
	}
	
	/// <summary>
	/// Skips the remaining wait by advancing once, for InstantFinishProductCreationFee premium
	/// coins; without enough coins the purchase dialog opens instead.
	/// </summary>
	public void instantFinishProductCreation()
	{
		if (productLifeCycle && productLifeCycle.state == ProductLifeCycleState.Waiting)
		{
			if (GameController.SpendCoins(CurrencyType.PremiumCoin, InstantFinishProductCreationFee))
			{
				advanceProductLifeCycle();
				finishTutorStep(4);
				
				FlurryController.LogEvent("Instant cook bought");
			}
			else
			{
				GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
				Debug.Log("Not enough premium coins to finish product creation");
			}
		}
		else
		{
			Debug.Log("No product is being created, or its state is not 'Waiting'");
		}
	}

	public void recoverVoidedProduct()
	{
		if (productLifeCycle && productLifeCycle.state == ProductLifeCycleState.Voided)
		{
			if (GameController.SpendCoins(CurrencyType.PremiumCoin, RecoverVoidedProductFee))
			{
				// Moves to the last progress entry; for example, with four entries the index
				// becomes 3.
				productLifeCycle.changeCycleIndex(productLifeCycle.productProgresses.Length - 1);
			}
			else
			{
				GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
			}
		}
	}
	
	/// <summary>
	/// Does nothing when no product is held.
	/// </summary>
	public void removeProduct()
	{
		if (productLifeCycle)
		{
			destroyProductLifeCycle();
			updateNotes();						
		}
		
	}

	/// <summary>
	/// The choice made in the book returns through onProductSelected.
	/// </summary>
	public void openProductBook()
	{
		ProductSystem.InitProductBook(getProductBookType());
		actionSelectableItem.setSelected(false);
	}
	#endregion
	
	
	#region - Progress bar -
	/// <summary>
	/// Called by ProductProgressBar when a fill ends. The first fill after a new product only
	/// reveals it. Later fills create a reward star, unless the product is Prepared and the counter
	/// cannot take it, then advance the cycle. The action note returns unless the product is
	/// Waiting or gone.
	/// </summary>
	public void progressBarFilledCompleted()
	{
		if (!_isShowingProductLifeCycle)
		{
			showProductLifeCycle(true);
		}
		else
		{
			if (productLifeCycle.state != ProductLifeCycleState.Prepared ||
				Store.CurrentStore.canServeProductPoolOnCounter(productLifeCycle))
			{
				RewardStarCreator.CreateRewardStar(pt_attachProductLifeCycle.position, productLifeCycle);
			}
			
			advanceProductLifeCycle();
			
			if (productLifeCycle && productLifeCycle.state != ProductLifeCycleState.Waiting)
			{
				actionSelectableItem.showActionNote(true);
			}
		}
	}
		
	/// <summary>
	/// Creates the bar once under the action-note anchor and reuses it after that.
	/// ProductProgressBar.enable ignores calls during a fill, so a fill is never restarted. The
	/// action note stays hidden while the bar runs.
	/// </summary>
	private void enableProgressBar()
	{
		if (_productProgressBar == null)
		{
			_productProgressBar = Instantiate(p_productProgressBar) as ProductProgressBar;
			_productProgressBar.transform.parent = actionSelectableItem.pt_actionNote;
			_productProgressBar.transform.localPosition = Vector3.zero;
			_productProgressBar.init(this);
		}
		_productProgressBar.enable();
		actionSelectableItem.showActionNote(false);
	}
	
	#endregion

	#region - Private -
	/// <summary>
	/// Records this creator as current on every selection change, deselection included, so
	/// manage-panel buttons act on the appliance last touched.
	/// </summary>
	private void onSetSelected(bool b)
	{
		ProductSystem.CurrentSelectedProductCreator = this;
		if (b)
		{
			updateNotes();
		}
	}
	
	/// <summary>
	/// An empty creator shows the book icon. A Waiting product shows its name and remaining time
	/// only while this item is selected. Any other state hides the normal note.
	/// </summary>
	private void updateNotes()
	{
		showActionNote();
		if (productLifeCycle != null)
		{
			enableProductbookIcon(false);
			if (productLifeCycle.state == ProductLifeCycleState.Waiting)
			{
				if (SelectionSystem.SelectedItem == actionSelectableItem)
				{
					showStatOnNormalNote();
				}
			}
			else
			{
				disableNormalNote();
			}
		}
		else
		{
			enableProductbookIcon(true);
			disableNormalNote();
		}
	}
	
	/// <summary>
	/// Creates the icon on first use, offset above the attach point. Outside the player's own shop
	/// it stays hidden whatever b is.
	/// </summary>
	private void enableProductbookIcon(bool b)
	{
		if (!_currentIcon_productBook)
		{
			_currentIcon_productBook = Instantiate(p_icon_productBook) as Transform;
			_currentIcon_productBook.parent =pt_attachProductLifeCycle;
			_currentIcon_productBook.localPosition = offset_icon_productBook;
		}
		if (!GameData.IsCurrentPlayerShop()) {
			_currentIcon_productBook.gameObject.SetActiveRecursively(false);
		} else {
			_currentIcon_productBook.gameObject.SetActiveRecursively(b);
		}
	}
	
	/// <summary>
	/// No product, Waiting, Voided and Served prompt to manage; InProgress and WaitCompleted prompt
	/// to prepare; Prepared prompts to serve.
	/// </summary>
	private void showActionNote()
	{
		if(productLifeCycle == null)
		{
			actionSelectableItem.setText_actionNote(
                0
                , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_MANAGE"));
		}
		else
		{
		switch (productLifeCycle.state)
		{
		case ProductLifeCycleState.InProgress:
				actionSelectableItem.setText_actionNote(
                    0
                    , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_PREPARE"));
			break;
		case ProductLifeCycleState.Waiting:
				actionSelectableItem.setText_actionNote(
                    0
                    , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_MANAGE"));
			break;
		case ProductLifeCycleState.WaitCompleted:
				actionSelectableItem.setText_actionNote(
                    0
                , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_PREPARE"));
			break;
		case ProductLifeCycleState.Prepared:
				actionSelectableItem.setText_actionNote(
                    0
                , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_SERVE"));
			break;
		case ProductLifeCycleState.Voided:
				actionSelectableItem.setText_actionNote(
                    0
                , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_MANAGE"));
			break;
		case ProductLifeCycleState.Served:
				actionSelectableItem.setText_actionNote(
                    0
                , Language.Get("STORE_TAP_AGAIN_TO") + "\n" + Language.Get("STORE_MANAGE"));
			break;
		}
		}
	}
	
	/// <summary>
	/// Text slot 1 gets the remaining preparation time, and slot 0 gets the localized product name.
	/// </summary>
	private void showStatOnNormalNote()
	{
		if (GameData.IsCurrentPlayerShop()) {
			actionSelectableItem.setNormalNoteShowable(true);
			actionSelectableItem.showNormalNote(true);
			actionSelectableItem.setText(
                1
                , TimeUtils.ConvertTimeToString(TimeManager.GetRemainingTime(productLifeCycle.completePreparationDateTime)) + " " + Language.Get("STORE_LEFT"));
			actionSelectableItem.setText(
                0
                , Language.Get(_productLifeCycleItemData.name,"Product"));
		}
	}
	
	private void disableNormalNote()
	{		
		actionSelectableItem.setNormalNoteShowable(false);
	}
	
	#endregion
	
	// Update is called once per frame
	void Update ()
	{
		// Rewrites the remaining time every frame while Waiting, so the countdown keeps moving
		// after showStatOnNormalNote first fills it.
		if (productLifeCycle && productLifeCycle.state == ProductLifeCycleState.Waiting)
		{
			actionSelectableItem.setText(
                1
                , TimeUtils.ConvertTimeToString(TimeManager.GetRemainingTime(productLifeCycle.completePreparationDateTime)) + " " + Language.Get("STORE_LEFT"));
		}
	}
		
	public string getProductBookType()
	{
		// _productCreatorItemData is set in Start, so this must not run before Start.
		return ProductSystem.ProductCreatorDataMaps[GameData.GetFullItemID(_productCreatorItemData.categoryIndex, _productCreatorItemData.itemIndex)].productBookType;
	}
}

/// <summary>
/// Per-appliance configuration, read by getProductBookType through
/// ProductSystem.ProductCreatorDataMaps.
/// </summary>
public class ProductCreatorData
{
	public string categoryIndex;
	public string itemIndex;
	public string productBookType;
}

/// <summary>
/// Panel that brings out when we need to manage an appliance, which is a product creator
/// (i.e. waiting and voided states)
/// this panel will have function items that are required in such states.
/// </summary>
public class ProductCreatorManagePanel : MonoBehaviour
{
	public ProductLifeCycleState managedProductLifeCycleState;
	public GameObject contentContainer;
	public GameObject tutor;
	public TweenElement tweenElement;
	private static string dialogPath = "UI/Materials/btn_generics_5";
	/// <summary>
	/// Registers the panel under its state on load, so it must be awake before a creator opens it.
	/// </summary>
	void Awake()
	{
		ProductCreator.SetManagePanel(managedProductLifeCycleState, this);
	}
    public Renderer bgDialog;

    /// <summary>
    /// Showing adds the panel to the game's dialog list, loads its background material and shows
    /// the tutor only if step 4 still needs it. Hiding hides the tutor, removes the panel from the
    /// list and clears the material.
    /// </summary>
    public void enable(bool b)
	{
		TweenController.NoTweenMovementDispaly(tweenElement, b ? TweenType.Show: TweenType.Hide);
        if (b)
        {
            GameController.AddDialog(gameObject);
			bgDialog.material = Resources.Load(dialogPath) as Material;
			if (TutorSystem.checkNeedTutor(4) && tutor != null) {
				tutor.SetActiveRecursively(true);
			} else if (tutor != null) {
				tutor.SetActiveRecursively(false);
			}
        }
        else
        {
			if (tutor && tutor.active) {
				tutor.SetActiveRecursively(false);
			}
            GameController.DeductDialog(gameObject);
			bgDialog.material = null;
        }
    }
}

public class ProductCreator_ManageAppliance_Button : MonoBehaviour
{
	public enum ManageType
	{ Quit, InstantFinishProductCreation, OpenProductBook, RecoverVoidedProduct, RemoveProduct };
	public ManageType manageType;
	public ProductCreatorManagePanel belongedPanel;
	
	/// <summary>
	/// Every button closes its panel first, then acts on the creator that onSetSelected recorded
	/// last; Quit only closes.
	/// </summary>
	private void FingerEnd()
	{
		switch (manageType)
		{
		case ManageType.InstantFinishProductCreation:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.instantFinishProductCreation();
			break;
		case ManageType.OpenProductBook:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.openProductBook();
			break;
		case ManageType.RecoverVoidedProduct:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.recoverVoidedProduct();
			break;
		case ManageType.RemoveProduct:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.removeProduct();
			break;
		case ManageType.Quit:
			belongedPanel.enable(false);
			break;
		}
	}
}

public class ProductProgressBar : MonoBehaviour
{
	private Vector3 _originalScale;
	
	public Transform midBar;
	public float finalXScale;
	public float scaleTime = 1.5f;
	
	private ProductCreator _productCreator;
	private Hashtable _scaleHash;
	
	private static float _OriginalOrthoSize = 2.5f;

	bool _isTweening;
	void Awake()
	{
		// Built once in Awake, so finalXScale and scaleTime must be set before then. When the
		// tween ends it calls onScaleComplete on this object.
		_scaleHash = iTween.Hash(
			"x", finalXScale,
			"easetype", iTween.EaseType.linear,
			"time", scaleTime, 
			"oncomplete", "onScaleComplete",
			"oncompletetarget", this.gameObject);
		_originalScale = transform.localScale;
	}
	
	void LateUpdate()
	{
		// Scales with the camera's orthographic size to keep the on-screen size steady; at size 5
		// the bar is twice its Awake scale.
		transform.localScale = _originalScale * (Camera.main.orthographicSize / _OriginalOrthoSize);
	}

	public void init(ProductCreator pc)
	{
		_productCreator = pc;
	}
	
	public void enable()
	{
		if (!_isTweening)
		{
			gameObject.SetActiveRecursively(true);
			
			_isTweening = true;
			// Each fill starts from zero width and grows linearly to finalXScale over scaleTime
			// seconds.
			midBar.localScale = new Vector3(0, midBar.localScale.y, midBar.localScale.z);
			iTween.ScaleTo(midBar.gameObject, _scaleHash);
		}
	}
	
	/// <summary>
	/// Notifies the creator, then hides the bar until the next enable.
	/// </summary>
	private void onScaleComplete()
	{
		_isTweening = false;
		_productCreator.progressBarFilledCompleted();
		gameObject.SetActiveRecursively(false);
	}
}

/// <summary>
/// Shows on r_icon the texture configured for the chosen alert type.
/// </summary>
public class ProductCreatorAlertIcon : MonoBehaviour
{
	public enum AlertIconType
	{None, ProductBook, ProductVoided};
	
	[System.Serializable]
	public class AlertIcon
	{
		public AlertIconType alertType;
		public Texture2D t2d_icon;
	}
	
	public AlertIcon[] alertIcons;
	public Renderer r_icon;
	public AlertIconType currentAlertIconType;
	
	private Dictionary<AlertIconType, AlertIcon> _alertIconMap = new Dictionary<AlertIconType, AlertIcon>();
	
	/// <summary>
	/// Dictionary.Add throws if two entries share an alertType. The initial type is applied at
	/// once, so it must have an entry.
	/// </summary>
	void Awake()
	{
		foreach (AlertIcon ai in alertIcons)
		{
			_alertIconMap.Add(ai.alertType, ai);
		}
		setAlertIcon(currentAlertIconType);
	}
	
	public void setAlertIcon(AlertIconType et)
	{
		// Throws for a type that has no entry in alertIcons.
		r_icon.material.mainTexture = _alertIconMap[et].t2d_icon;
		currentAlertIconType = et;
	}
}
