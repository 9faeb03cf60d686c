/*
 * Drives the product book dialog. initProductBook loads the book's materials, shows it, builds the
 * category lists from ProductSystem, labels the category tabs and draws the current page of
 * product slots. Tab 0 lists every product of the book type, and tabs 1 to 4 list the book's
 * available categories. changeCategory goes through selectedCategory, which sets
 * currentProductList and redraws the page. Input is ignored for one second after opening. Picking
 * an affordable product hands it to ProductSystem and closes the book.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ProductBookController : MonoBehaviour {
	public GameObject productBook=null;
	public GameObject fullScreenBlocker=null;
	public GameObject tutor=null;
	public int currentPage;
	public int currentProductOwnPage;
	public int currentCategory;
	public GameObject[] productSelection;
	public GameObject[] categorySelection;
	public GameObject previousPage;
	public GameObject nextPage;
	public Material[] selectedCategoryMat;
	public Material[] unselectedCategoryMat;
	public Material ratingOnMat;
	public Material ratingOffMat;
	public GameObject displayPageIcon;
	public GameObject displaySelectPageIcon;
	public GameObject displayBar;
	public TextMesh coinsText;
	public TextMesh pcoinsText;

	public GameObject tutorPage;
	private float btnDistance = 0.03f;
	private bool _isSelected = false;
	string currentProductBookType=string.Empty;
	bool _clickable=true;
	
	public TweenElement tweenElement;
	
	public Renderer bgMat;
	public Renderer[] selectionMat;
	public Renderer[] selectionLockMat;
	
	string bgPath = "UI/Materials/ui_cb_8";
	string selectionPath = "UI/Materials/ui_cb_1";
	string lockSelectionPath = "UI/Materials/ui_cb_1_lockbg";
	
	List<ProductGenericData> allProductList=null;
	List<ProductGenericData>[] categoryProductList=new List<ProductGenericData>[4];
	List<ProductGenericData> currentProductList=null;

	public void initProductBook(string productBookType, string itemIndex){
		OptimizationUtils.UnloadResourceAssets( 260f );
		if(!TutorSystem.CheckTutorFinish(TutorSystem.TutorIndex.ProductBook)){
			TutorSystem.FinishedTutorStep(TutorSystem.TutorIndex.ProductBook);
		}
		// While the ingredient counter tutorial is unfinished, the book opens only if no product
		// creator in the current store has a productLifeCycle. Otherwise the method returns before
		// anything is shown.
		if(!TutorSystem.CheckTutorFinish(TutorSystem.TutorIndex.IngredientCounter) && !TutorSystem.FinishedAllTutor()){
			for(int i=0; i<Store.CurrentStore.productCreators.Count; i++){
				//Only allow to manipulate the new product when no productLifeCycle has been assigned.
				if(Store.CurrentStore.productCreators[i].productLifeCycle!=null)return;
			}
		}

		// Reopening the same book type keeps the last page, and a different type starts at page 0.
		// The new type is stored only after this comparison.
		if(currentProductBookType!=productBookType){
			currentPage=0;
		}

		loadUI(true);
		currentProductBookType = productBookType;
		productBookTransition(true);
		// initCategoryData and nameCategory read ProductSystem.CurrentProductBookType, not the
		// productBookType argument.
		initCategoryData();
		nameCategory();
		// goTargetPage runs before the first draw, and changeCategory(0, false) keeps the page it
		// found. That page is an index into allProductList, which is the list tab 0 shows.
		goTargetPage(itemIndex);
		changeCategory(0, false);
		_isSelected=false;
		updateStats();
		if(TutorSystem.CheckTutorFinish(TutorSystem.TutorIndex.ProductCounter)){
			tutor.SetActiveRecursively(false);
		}else{
			tutor.SetActiveRecursively(true);
		}
		GameController.AddDialog(gameObject);
		// The lockout is set after the first draw because selectedCategory ignores calls while
		// _clickable is false. enableClickBtn lifts it one second later.
		_clickable=false;
		Invoke("enableClickBtn", 1.0f);
	}
	void enableClickBtn(){
		_clickable=true;
	}
	void goTargetPage(string itemIndex){
		// An empty itemIndex leaves currentPage as it is.
		if(itemIndex!=string.Empty){
			checkTargetPage(itemIndex);
		}
	}
	void checkTargetPage(string itemIndex){
		for(int i=0; i<allProductList.Count;i++){
			if(allProductList[i].itemIndex==itemIndex){
				// Integer division gives the page. With 6 slots, the product at index 13 lands on
				// page 13/6 = 2. If no product matches, the page is unchanged.
				currentPage=(int)Mathf.Floor(i/productSelection.Length);
				break;
			}
		}
	}
	/// <summary>
	/// Loads the background and slot materials from Resources when opening and sets them to null
	/// when closing, so they are not held while the book is hidden.
	/// </summary>
	void loadUI(bool isOn){
		if(isOn){
			bgMat.material=(Material)Resources.Load(bgPath);
			for(int i=0; i<selectionMat.Length; i++){
				selectionMat[i].material=(Material)Resources.Load(selectionPath);
			}
			for(int i=0; i<selectionLockMat.Length; i++){
				selectionLockMat[i].material=(Material)Resources.Load(lockSelectionPath);
			}
		}else{
			bgMat.material=null;
			for(int i=0; i<selectionMat.Length; i++){
				selectionMat[i].material=null;
			}
			for(int i=0; i<selectionLockMat.Length; i++){
				selectionLockMat[i].material=null;
			}
		}
	}
	void closeProductBook(){
		productBookTransition(false);
		loadUI(false);
		ProductSystem.CloseProductBook();
		GameController.DeductDialog(gameObject);
		OptimizationUtils.UnloadResourceAssets( 260f );
	}
	void productBookTransition(bool isDisplay){
		if(isDisplay){
			tweenElement.tweenType=TweenType.ActiveDisplay;
		}else{
			tweenElement.tweenType=TweenType.DeactiveDisplay;
		}
		
		TweenController.NoTweenMovementDispaly(tweenElement, tweenElement.tweenType);
	}

	/// <summary>
	/// All buttons are ignored during the one-second lockout. Back has no action.
	/// </summary>
	public void clickedProductBook(ProductBookBtnType pbbt){
		if(!_clickable)return;
		switch(pbbt){
		case ProductBookBtnType.AddCoins:
			AudioController.PlayOneShot(AudioType.UI_View);
			ConvertAndPurchaseController.ToConvertPage();
			break;
		case ProductBookBtnType.AddPoints:
			AudioController.PlayOneShot(AudioType.UI_View);
			ConvertAndPurchaseController.ToPurchasePage();
			break;
		case ProductBookBtnType.Back:
			break;
		case ProductBookBtnType.Close:
			AudioController.PlayOneShot(AudioType.UI_View);
			AudioController.PlayOneShot(AudioType.UI_UncheckOption);			
			closeProductBook();
			break;
		case ProductBookBtnType.NextPage:
			AudioController.PlayOneShot(AudioType.UI_Next);
			turnNextPage();
			break;
		case ProductBookBtnType.PreviousPage:
			AudioController.PlayOneShot(AudioType.UI_Next);
			turnPrevPage();
			break;
		}
	}
	
	/// <summary>
	/// Tab n (1 to 4) shows categoryProductList[n-1]. It switches only when that slot is non-null,
	/// so tabs for missing categories do nothing.
	/// </summary>
	public void clickedCategory(int category){
		if(!_clickable)return;
		switch(category){
		case 0:
			AudioController.PlayOneShot(AudioType.UI_View);
			changeCategory(category);
			break;
		case 1:
			AudioController.PlayOneShot(AudioType.UI_View);
			if(categoryProductList[0]!=null){
				changeCategory(category);
			}
			break;
		case 2:
			AudioController.PlayOneShot(AudioType.UI_View);
			if(categoryProductList[1]!=null){
				changeCategory(category);
			}
			break;
		case 3:
			AudioController.PlayOneShot(AudioType.UI_View);
			if(categoryProductList[2]!=null){
				changeCategory(category);
			}
			break;
		case 4:
			AudioController.PlayOneShot(AudioType.UI_View);
			if(categoryProductList[3]!=null){
				changeCategory(category);
			}
			break;
		}
	}

	/// <summary>
	/// Tab 0 is labelled ALL. Tab n shows the localized name of productAvailableCategory[n-1], or
	/// is hidden if the book has fewer categories. For example, a book with two categories hides
	/// tabs 3 and 4.
	/// </summary>
	void nameCategory(){
		ProductBookData pbd=ProductSystem.ProductBookGenericDatas[ProductSystem.CurrentProductBookType];

		for(int i=0;i<categorySelection.Length;i++){
			//hide not needed category field
			ProductBookCategoryTitle pbct=categorySelection[i].GetComponent<ProductBookCategoryTitle>();
			if(i==0){
				//All Category
				TextMesh tm=pbct.categoryTitle;
				string goalStr=Language.Get("ALL");
				pbct.categoryTitleBg.text=goalStr;
				tm.text=goalStr;
			}else{
				int categoryAvalIdx=(i-1);
				if(pbd.productAvailableCategory.Length>categoryAvalIdx){
					categorySelection[i].SetActiveRecursively(true);
					TextMesh tm=pbct.categoryTitle;
					string goalStr=GameData.GetItemGenericData(pbd.productAvailableCategory[categoryAvalIdx], "name").getLocalizedName("General");
					pbct.categoryTitleBg.text=goalStr;
					tm.text=goalStr;
				}else{
					categorySelection[i].SetActiveRecursively(false);
				}
			}
		}
	}

	/// <summary>
	/// The first selection completes the ProductCounter tutorial step and hides its pointer. An
	/// affordable product is selected once and the book closes. Otherwise the not-enough-coins
	/// dialog gets the shortfall, for example fee 120 minus 80 coins gives 40.
	/// </summary>
	public void selectedProduct(string categoryIndex, string itemIndex){
		if(!_clickable)return;
		if(!TutorSystem.CheckTutorFinish(TutorSystem.TutorIndex.ProductCounter)){
			TutorSystem.FinishedTutorStep(TutorSystem.TutorIndex.ProductCounter);
			tutor.SetActiveRecursively(false);
		}
		if(ProductSystem.CheckEnoughMoneyForPorduct(categoryIndex, itemIndex)){
			// _isSelected blocks a second selection before the book closes. initProductBook resets
			// it.
			if(!_isSelected){
				ProductSystem.SelectedProduct(categoryIndex, itemIndex);
				_isSelected=true;
				closeProductBook();
			}
		}else{
			GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, 
			                               ProductSystem.ProductGenericDataMaps[GameData.GetFullItemID(categoryIndex, itemIndex)].productionFee
			                               -GameData.CurrentPlayerData.basicCoins);
		}
	}
	
	/// <summary>
	/// allProductList is keyed by book type, and categoryProductList[i] is keyed by the i-th
	/// available category string, for at most 4 categories. Slots past the book's category count
	/// keep whatever they held before.
	/// </summary>
	void initCategoryData(){
		allProductList=ProductSystem.CategorizedProductGenericDatas[ProductSystem.CurrentProductBookType];
		ProductBookData pbd=ProductSystem.ProductBookGenericDatas[ProductSystem.CurrentProductBookType];
		for(int i=0; i<categoryProductList.Length; i++){
			if(pbd.productAvailableCategory.Length>i){
				string category=pbd.productAvailableCategory[i];
				categoryProductList[i]=ProductSystem.CategorizedProductGenericDatas[category];
			}
		}
	}

	void changeCategory(int category){
		changeCategory(category, true);
	}
	
	/// <summary>
	/// The material arrays are indexed by tab, so both must be at least as long as
	/// categorySelection.
	/// </summary>
	void changeCategory(int category, bool resetPage){
		if(resetPage){
			currentPage=0;
		}
		currentCategory=category;
		for(int i=0; i<categorySelection.Length; i++){
			if(i==currentCategory){
				categorySelection[i].renderer.material=selectedCategoryMat[i];
			}else{
				categorySelection[i].renderer.material=unselectedCategoryMat[i];
			}
		}
		selectedCategory(currentCategory);
		if(category != 0){
			//this is for resource optimization
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// A category outside 0 to 4 leaves currentProductList unchanged but still redraws.
	/// </summary>
	void selectedCategory(int category){
		if(!_clickable)return;
		switch(category){
		case 0:
			currentProductList=allProductList;
			break;
		case 1:
			currentProductList=categoryProductList[0];
			break;
		case 2:
			currentProductList=categoryProductList[1];
			break;
		case 3:
			currentProductList=categoryProductList[2];
			break;
		case 4:
			currentProductList=categoryProductList[3];
			break;
		}
		updateProduckBookPage();
	}
	void updateProduckBookPage(){
		// Page count is the ceiling of product count over slot count. For example, 13 products in
		// 6 slots give 3 pages, and an empty list gives 0.
		currentProductOwnPage=(int)Mathf.Ceil((float)currentProductList.Count/(float)productSelection.Length);
		createPageDisplay();
		for(int i=0; i<productSelection.Length; i++){
			// Slot i shows product i + currentPage × slots. On page 2 with 6 slots, slot 1 shows
			// product 13. Slots past the list's end are hidden.
			int productIdx=i+(currentPage*productSelection.Length);
			if(productIdx<currentProductList.Count){
				productSelection[i].SetActiveRecursively(true);
				ProductBookSelectionInfo pbsc=productSelection[i].GetComponent<ProductBookSelectionInfo>();
				ProductGenericData pgd=currentProductList[productIdx];
				ItemGenericData idata=GameData.GetItemGenericData(pgd.categoryIndex, pgd.itemIndex);
				pbsc.categoryIndex=pgd.categoryIndex;
				pbsc.itemIndex=pgd.itemIndex;
				pbsc.productName.text=LocalizedTextUtils.WordWrap(idata.getLocalizedName("Product"), 14);
		
				pbsc.productionFee.text=pgd.productionFee.ToString();
				// Coins are shown per preparation, not per dish. For example, 5 per dish × 4
				// plates shows "+20".
				pbsc.coinsEarn.text="+"+pgd.coinsEarnedPerDish*pgd.numPlatesPerPreparation;
				pbsc.expGain.text="+"+pgd.expGained+Language.Get("XP");
				pbsc.numPlatesPerPreparation.text="X"+pgd.numPlatesPerPreparation;
				pbsc.productIcon.material.mainTexture=(Texture)Resources.Load(idata.thumbnailPath);
				pbsc.preparationTime.text = TimeUtils.GetTimeString(pgd.preparationTime);
				updateProductCurrentLv(pgd, pbsc);
				// A slot is locked while the player's level is below the product's unlockedLevel,
				// and the lock text shows that level.
				if(GameData.CurrentPlayerData.playerLevel<pgd.unlockedLevel){
					pbsc.productSelectionLock(true);
					pbsc.unlockLvDisplayText.text=LocalizedTextUtils.WordWrap(Language.Get("STORE_UNLOCK_BY")+" "+pgd.unlockedLevel.ToString(), 18);
				}else{
					pbsc.productSelectionLock(false);
				}
				
			}else{
				productSelection[i].SetActiveRecursively(false);
			}
		}
		checkPage();
	}
	
	/// <summary>
	/// Rebuilds one page dot per page, using the selected-dot prefab for currentPage. Each dot sits
	/// at OffsetX − i × 0.03. With 3 pages, OffsetX is 0.045 and the dots sit at 0.045, 0.015 and
	/// −0.015. DestroyImmediate removes the old dots within this call, before the new ones are
	/// added.
	/// </summary>
	void createPageDisplay(){
		float OffsetX=currentProductOwnPage*btnDistance/2;
		if(displayBar.transform.childCount>0){
			DisplayPageIcon[] dpis=displayBar.GetComponentsInChildren<DisplayPageIcon>();
			for(int i=0; i<dpis.Length; i++){
				GameObject.DestroyImmediate(dpis[i].gameObject);
			}
		}
		for(int i=0; i<currentProductOwnPage; i++){
			GameObject icon=null;
			if(i==currentPage){
				icon=displaySelectPageIcon;
			}else{
				icon=displayPageIcon;
			}
			GameObject pageIcon=(GameObject)Instantiate(icon);
			pageIcon.transform.parent=displayBar.transform;
			pageIcon.transform.localPosition=new Vector3(OffsetX-(i*btnDistance), displayBar.transform.localPosition.y, 0.5f);
		}
	}
	
	/// <summary>
	/// ProductSystem fills the level and progress fraction by ref. Stars with index up to productLv
	/// use the "on" material, so a productLv left at −1 turns all stars off. The bar's x scale is
	/// the fraction.
	/// </summary>
	void updateProductCurrentLv(ProductGenericData pgd, ProductBookSelectionInfo pbsi){
		float expPerCent=0F;
		int productLv=-1;
		ProductSystem.checkProductCurrentExpPercentage(pgd, ref expPerCent, ref productLv);
		for(int i=0; i<pbsi.productLvRating.Length;i++){
			Renderer r=pbsi.productLvRating[i].renderer;
			if(i<=productLv){
				r.material=ratingOnMat;
			}else{
				r.material=ratingOffMat;
			}
		}
		pbsi.lvBar.transform.localScale=new Vector3(expPerCent, 1, 1);
	}
	
	/// <summary>
	/// Next is hidden on the last page, and Previous is hidden on page 0.
	/// </summary>
	void checkPage(){
		if(currentPage==currentProductOwnPage-1){
			nextPage.SetActiveRecursively(false);
		}else{
			nextPage.SetActiveRecursively(true);
		}
		if(currentPage>0){
			previousPage.SetActiveRecursively(true);
		}else{
			previousPage.SetActiveRecursively(false);
		}	
	}
	public void turnNextPage(){
		int old=currentPage;
		if(currentPage!=currentProductOwnPage-1){
			
			currentPage++;
		}
		updateProduckBookPage();
		// Assets are unloaded only when the page actually changed and the new page is even, so
		// every second page turn triggers it.
		if(old != currentPage && currentPage % 2 == 0){
			OptimizationUtils.UnloadResourceAssets( 260f );
		}
	}
	public void turnPrevPage(){
		int old=currentPage;
		if(currentPage>0){
			
			currentPage--;
		}
		updateProduckBookPage();
		if(old != currentPage && currentPage % 2 == 0){
			OptimizationUtils.UnloadResourceAssets( 260f );
		}
	}
	
	/// <summary>
	/// Shows the player's current basic and premium coin balances.
	/// </summary>
	public void updateStats(){
		coinsText.text=GameData.CurrentPlayerData.basicCoins.ToString();
		pcoinsText.text=GameData.CurrentPlayerData.premiumCoins.ToString();
	}
}
