/*
 * Runs one shop customer as a timed state machine. Each frame, Update switches to the preset next
 * state once the absolute deadline in _toNextStateTime passes, then act polls the current state's
 * logic and animate picks a clip. changeState prepares each state (deadline, next preset state,
 * walk target, emotion, payment and events) before recording it. Other transitions come from path
 * arrivals, which arrive through a static event filtered to this object, and from iTween move
 * completions. init must supply the Store first, and destroy unregisters, releases the chair and
 * removes the objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Customer : MonoBehaviour {
	public delegate void CustomerDelegate(Customer c);
	public delegate void CustomerEmotionTypeDelegate(Customer c, EmotionType et);

	/// <summary>
	/// Static events shared by every customer; handlers receive the customer that raised them, and
	/// a raise is skipped when nobody subscribes.
	/// </summary>
	public static event CustomerEmotionTypeDelegate OnEmotionChanged;
	public static event CustomerDelegate OnCustomerReachedHostTable;
	public static event CustomerDelegate OnCustomerRequestedProduct;
	public static event CustomerDelegate OnCustomerPaid;
	public static event CustomerDelegate OnCustomerLeftDueToNotEnoughSeats;
	public static event CustomerDelegate OnCustomerLeftDueToNotEnoughStaffs;
	public static event CustomerDelegate OnCustomerFoundASeat;
	public static event CustomerDelegate OnCustomerHostedByStaffs;

	public Interaction_Patrol 		patrolAgent;
	public PathAgentComponent		pathAgent;
	public Animation				animation;
	public EmoticonSwitcher 		emoticonSwitcher;
	private SimplePathSteerable 	_steerAgent;

	public static string HappyEffPath = "prefabs/visual/particle_heart";

	/// <summary>
	/// Seconds a non-VIP customer stays in AskForChair without getting a chair before the timer
	/// moves it to LeaveShop.
	/// </summary>
	public float waitAtReceptionTime = 2.0f;
	/// <summary>
	/// Seconds added to Time.time when WaitToUseProduct starts; the resulting deadline applies
	/// whenever the table has no staff on duty.
	/// </summary>
	public float maxWaitToUseProductTime = 7.0f;
	private float _originalWaitForProductTime;
	public float useProductTime = 10.0f;

	public CustomerState state;
	public CustomerState nextState;
	/// <summary>
	/// Absolute Time.time at which checkToNextState switches to nextState; -1 turns the timer off,
	/// so only staff, arrivals or tweens can advance the state.
	/// </summary>
	private float _toNextStateTime = -1.0f;
	private GameObject _eff_happy;

	// for LeaveChair
	private List<Staff> _servedBy = new List<Staff>();

	private Store _store;
	private Chair _targetChair;
	private HostTable _targetHostTable;
	/// <summary>
	/// Walk target created near the host table's entrance on each visit; destroy removes it along
	/// with the customer.
	/// </summary>
	private GameObject _realHosttableEntrancePt;

	private EntrancePoint _enterChairPoint;
	private VIPData _vipData;
	private EmotionType _currentEmotion;

	/// <summary>
	/// Set on the first hosting; decides whether leaving from AskForChair without staff counts as a
	/// seat shortage or a staff shortage.
	/// </summary>
	private bool _isEverHosted = false;

	// Cache iTween hash
	Hashtable _rotateHash, _moveHash;

	/// <summary>
	/// Both iTween hashes are built once and reused; lookAt and walkTo overwrite their target keys
	/// on each call, and the move hash makes iTween call onITweenMoveComplete on this object when
	/// the 1.7 second move ends.
	/// </summary>
	void Awake() {
		_rotateHash = iTween.Hash("time", .5);
		_moveHash = iTween.Hash("time", 1.7, 
								"looktime", 1, 
								"oncomplete", "onITweenMoveComplete",
								"easetype", iTween.EaseType.easeOutSine);

		_steerAgent = GetComponent(typeof(SimplePathSteerable)) as SimplePathSteerable;
	}

	void Start () {
		emoticonSwitcher.r_icon.gameObject.layer = 31;
		setEmotion(EmotionType.None);
	}

	/// <summary>
	/// changeState does nothing while _store is null, so the store must be set before EnterShop is
	/// entered; that state's next preset is GoToReception, which the first act call then enters.
	/// </summary>
	public void init(Store s) {
		this._store = s;

		registerListeners();
		changeState(CustomerState.EnterShop);
	}

	private void registerListeners() {
		// The event fires for every walking agent, so every customer hears every arrival;
		// removeListeners must run before the object goes away.
		SimpleWalkAgentComponent.OnNodeArrived += OnDestinationReached;
	}

	private void removeListeners() {
		SimpleWalkAgentComponent.OnNodeArrived -= OnDestinationReached;
	}

	#region Getters & Setters
	public VIPData vipData {
		get { return this._vipData; }
	}
	public void setVIPData(VIPData vd) {
		this._vipData = vd;
	}

	public Table getTableUsed() {
		if (_targetChair!=null)
			return _targetChair.belongTo; 
		return null;
	}
	public Chair targetChair {
		get { return _targetChair; }
	}
	public HostTable targetHostTable {
		get { return _targetHostTable; }
	}

	#endregion

	#region Monobehavior Callbacks
	/// <summary>
	/// The deadline check runs before act, so a state entered by the timer is polled in the same
	/// frame.
	/// </summary>
	void Update () {
		checkToNextState();
		act();
		animate();
	}

	void animate()
	{
		switch (state)
		{ 
			case CustomerState.WaitAtReception:
			case CustomerState.AskForChair:
				animation.CrossFade("idle0");
				break;
			case CustomerState.WaitToUseProduct:
				animation.CrossFade("eat_idle0");
				break;
			case CustomerState.UseProduct:
				animation.CrossFade("eat0");
				break;
			default:
				animation.CrossFade("walk0");
				break;
		}
	}

	/// <summary>
	/// Releasing the chair through the store lets it go to another customer; the path request is
	/// cancelled before the object is destroyed.
	/// </summary>
	public void destroy() {
		removeListeners();
		setChairUnoccupied();

		pathAgent.CancelActiveRequest();
		if(_realHosttableEntrancePt) {
			Destroy(_realHosttableEntrancePt);
		}
		Destroy(gameObject);
	}

	#endregion

	#region State Handling
	public void act() {
		switch (state) {
		case CustomerState.EnterShop:
			enterShop();
			break;
		case CustomerState.GoToReception:
			gotoReception();
			break;
		case CustomerState.AskForChair:
			askForChair();
			break;
		case CustomerState.GoToChair:
			gotoChair();
			break;
		case CustomerState.WaitToUseProduct:
			waitToUseProduct();
			break;
		case CustomerState.UseProduct:
			useProduct();
			break;
		case CustomerState.LeaveChair:
			leaveChair();
			break;
		case CustomerState.LeaveShop:
			leaveShop();
			break;
		}
	}

	private void enterShop() {
		setEmotion(EmotionType.None);

		toNextPresetState();
	}

	private void gotoReception() {

	}

	/// <summary>
	/// Polled every frame in AskForChair. Nothing happens until the host table has staff at its
	/// site and the store has a free chair; meanwhile the non-VIP deadline can send the customer to
	/// LeaveShop, while a VIP, with a deadline of -1, waits indefinitely. The chair is marked
	/// occupied at once, so other customers polling in the same frame cannot take it.
	/// </summary>
	private void askForChair() {
		// check if staff is at site
		if (_targetHostTable.isStaffAtSite()) {
			// Fires the hosted event at most once per customer, even across repeated polls.
			if (!_isEverHosted) {
				_isEverHosted = true;
				if (OnCustomerHostedByStaffs!=null)
					OnCustomerHostedByStaffs(this);
			}

			Chair availableChair = _store.getRandomAvailableChair();
			if (availableChair!=null) {
				Staff host = _targetHostTable.staffDutyStatus.staffOnDuty;

				_servedBy.Add(host);
				_targetChair = availableChair;
				_enterChairPoint = availableChair.closestAvailableEntrancePointToDoor;

				_store.setChairOccupied(_targetChair, true);

				// redeem bonus for host
				if (_servedBy.Count > 0) {
					redeemBonusHappiness(_servedBy[0]);
				}

				if (OnCustomerFoundASeat!=null)
					OnCustomerFoundASeat(this);

				changeState(CustomerState.GoToChair);
			} 
		} 
	}

	/// <summary>
	/// Random.value lies in [0, 1], so a makeCustomerHappyChance of 0.3 succeeds on about 30% of
	/// calls. A success attaches a heart effect 0.85 units above the customer and adds
	/// makeCustomerHappyPower to store popularity.
	/// </summary>
	private void redeemBonusHappiness(Staff s)
	{
		if (UnityEngine.Random.value < s.makeCustomerHappyChance)
		{
			_eff_happy = GameObject.Instantiate(Resources.Load(HappyEffPath)) as GameObject;
			_eff_happy.transform.parent = transform;
			_eff_happy.transform.localPosition = new Vector3(0f, 0.85f, 0f);
			
			_store.setPopularity(_store.storeData.popularity + s.makeCustomerHappyPower);
		} 
	}
	
	private void gotoChair() {
		// wait for staff to call
	}

	private void useProduct() {
		// wait for staff to call
	}

	private void leaveChair() {
		// wait for staff to call
	}

	/// <summary>
	/// Three cases for the table. If a staff member is on duty but not yet at the table, the timer
	/// is cleared and the customer keeps waiting. If no staff is on duty, the deadline taken on
	/// entry is restored. If a staff member is at the table, the product is handed over. Example:
	/// entering at Time.time 100 with a 7 second limit gives 107; a staff assignment at 103 clears
	/// it, and losing that staff at 105 restores 107, not 112.
	/// </summary>
	private void waitToUseProduct() {
		Table t = getTableUsed();

		if(t.isStaffOnDuty() && !t.isStaffAtSite()) {
			setToNextStateTime(-1.0f);
		} else if(!t.isStaffOnDuty()) {
			setToNextStateTime(_originalWaitForProductTime);
		} else if (t.isStaffAtSite()) {
			Staff staffAtSite = t.staffDutyStatus.staffOnDuty;
			_servedBy.Add(staffAtSite);
			redeemBonusHappiness(staffAtSite); 

			Product p = staffAtSite.productBeingCarried;
			if (p!=null) {
				// The carried product is cleared before it is placed, so the staff no longer holds
				// it afterwards.
				staffAtSite.productBeingCarried = null;
				_store.putProductOnTable(_targetChair.belongTo, p);
				changeState(CustomerState.UseProduct);
			} else {
				Debug.LogWarning("Staff is carrying nth?");
			}
		}
	}

	/// <summary>
	/// The short delay lets a staff member already at the table switch the customer to UseProduct
	/// first, in which case no wait icon is shown.
	/// </summary>
	private IEnumerator waitToShowWaitIcon() {
		yield return new WaitForSeconds(0.2f);
		if (state != CustomerState.UseProduct)
			setEmotion(EmotionType.Wait);
	}

	private void setChairUnoccupied() {
		if (_targetChair != null)
		{
			_store.setChairOccupied(_targetChair, false);
			_targetChair = null;
		}
	}

	private void leaveShop() {
	}

	/// <summary>
	/// Each case runs before state is assigned at the end, so inside the cases state still holds
	/// the previous state; LeaveChair and LeaveShop rely on this to choose emotions, payment and
	/// events.
	/// </summary>
	public void changeState(CustomerState cs)
	{
		if (_store==null) {
			Debug.LogWarning("Store is not initiated");
			return;
		}

		switch (cs)
		{
		case CustomerState.EnterShop:
			setToNextStateTime(-1.0f);
			setNextPresetState(CustomerState.GoToReception);
			break;
		case CustomerState.GoToReception:
			setToNextStateTime(-1.0f);
			setNextPresetState(CustomerState.WaitAtReception);

			findTargetHostTable();

			// A fresh GameObject serves as the patrol target; destroy removes it.
			_realHosttableEntrancePt = new GameObject();

			// randomize the spot
			_realHosttableEntrancePt.transform.position = _store.closestAvailableHostTableEntrancePoint.transform.position 
					+ UnityEngine.Random.insideUnitSphere * Store.GridSize * 0.1f;
			// The height is forced to 0.1, so the random offset of at most a tenth of a grid cell
			// only spreads customers across the floor.
			_realHosttableEntrancePt.transform.position = new Vector3(
					_realHosttableEntrancePt.transform.position.x, 
					0.1f, 
					_realHosttableEntrancePt.transform.position.z);
			
			patrolAgent.setNode(_realHosttableEntrancePt.gameObject);

			break;
		case CustomerState.WaitAtReception:
			// Half-second pause at the host table before asking for a chair.
			setToNextStateTime(0.5f + Time.time);

			setNextPresetState(CustomerState.AskForChair);

			enablePatrol(false);
			break;
		case CustomerState.AskForChair:

			// A VIP gets no deadline here, so it never leaves for lack of a chair.
			if (_vipData==null)
				setToNextStateTime(waitAtReceptionTime+Time.time);
			else
				setToNextStateTime(-1f);

			setNextPresetState(CustomerState.LeaveShop); // later changed later when staff calles
			break;
		case CustomerState.GoToChair:
			setToNextStateTime(-1.0f);

			setNextPresetState(CustomerState.WaitToUseProduct); // later changed when staff calles

			enablePatrol(true);
			// The patrol agent walks to the chair's entrance point; any running tween, such as the
			// turn toward the host table, is stopped so it does not fight the walk.
			patrolAgent.setNode(_enterChairPoint.gameObject);

			// cancel the walk to table animation and go into chair
			iTween.Stop(gameObject);
			break;
		case CustomerState.WaitToUseProduct:
			if (_eff_happy) 
				_eff_happy.particleEmitter.emit = false;

			// Deadline used by waitToUseProduct; the LeaveChair preset fires only after that
			// method copies the deadline into the timer.
			_originalWaitForProductTime = maxWaitToUseProductTime + Time.time;

			setToNextStateTime(-1.0f);

			setNextPresetState(CustomerState.LeaveChair); // later changed when staff calles

			enablePatrol(false);

			StartCoroutine(waitToShowWaitIcon());
			
			break;
		case CustomerState.UseProduct:
			// getUseProductTime already returns an absolute time, so its result goes straight into
			// the timer.
			setToNextStateTime(getUseProductTime());
			setNextPresetState(CustomerState.LeaveChair);

			setEmotion(EmotionType.None);
			break;
		case CustomerState.LeaveChair:
			setToNextStateTime(-1.0f);
			setNextPresetState(CustomerState.LeaveShop);

			if (state == CustomerState.UseProduct) {
				setEmotion(EmotionType.Happy);

				if (_vipData!=null)
				{
					StartCoroutine(_store.earnProductExpGainFromTable(_targetChair.belongTo, _vipData.expReward, .25f));
				}

			} else if (state == CustomerState.WaitToUseProduct) {
				setEmotion(EmotionType.Angry);
			}

			// Payment happens only if something was served on the table: a VIP pays its fixed
			// productBuyTips, and others pay the computed tips. _targetChair is still set here and
			// is released only in LeaveShop.
			if (getTableUsed().objectServed != null) {

				_store.earnProductGainFromTable(_targetChair.belongTo, _vipData==null?computeTipsPaid():_vipData.productBuyTips);
				_store.removeProductFromTable(_targetChair.belongTo);

				if (OnCustomerPaid!=null)
					OnCustomerPaid(this);
			}

			// The tween back to the entrance point ends in onITweenMoveComplete, which moves the
			// customer on to LeaveShop.
			walkTo(_enterChairPoint.transform, _enterChairPoint.transform);

			break;
		case CustomerState.LeaveShop:
			setToNextStateTime(-1.0f);
			setNextPresetState(CustomerState.None);

			// The chair is freed as soon as the customer starts leaving, before it reaches the
			// door.
			setChairUnoccupied();

			enablePatrol(true);
			patrolAgent.setNode(_store.door.leavePoint.gameObject);

			// When leaving from AskForChair, staff being present, or staff being gone after
			// hosting earlier, counts as a seat shortage; never having been hosted counts as a
			// staff shortage.
			if (state == CustomerState.AskForChair) {
				setEmotion(EmotionType.Angry);

				// emit dialog explaining reason for leaving
				if (_targetHostTable.isStaffAtSite()) {
					if (OnCustomerLeftDueToNotEnoughSeats!=null)
						OnCustomerLeftDueToNotEnoughSeats(this);
				} else {
					if (_isEverHosted) {
						if (OnCustomerLeftDueToNotEnoughSeats!=null)
							OnCustomerLeftDueToNotEnoughSeats(this);
					} else {
						if (OnCustomerLeftDueToNotEnoughStaffs!=null)
							OnCustomerLeftDueToNotEnoughStaffs(this);
					}
				}


			} else if (state == CustomerState.WaitToUseProduct) {
				// check if no other staff
				if (_store.nonEmptyProductCounters.Count > 0) {
					if (OnCustomerLeftDueToNotEnoughStaffs!=null)
						OnCustomerLeftDueToNotEnoughStaffs(this);
				}
			}

			break;
		}

		state = cs;
	}

	public void checkToNextState()
	{
		// The -1 sentinel is only ever stored exactly, so the exact float comparison reliably
		// detects a disabled timer.
		if (_toNextStateTime!=-1.0f && Time.time >= _toNextStateTime) {
			toNextPresetState();
		} 
	}

	public void toNextPresetState()
	{
		changeState(nextState);
	}

	public void setNextPresetState(CustomerState cs)
	{
		nextState = cs;
	}

	public void setToNextStateTime(float t) {
		_toNextStateTime = t;
	}

	/// <summary>
	/// On reaching a node: at the host table, the customer turns toward it and moves on to
	/// WaitAtReception. At the chair entrance, patrol stops and a tween carries the customer onto
	/// the chair's stay point, facing the table. At the leave point, the VIP effect is cancelled,
	/// the door opens, and a tween takes the customer to the door's enter point.
	/// </summary>
	private void OnDestinationReached(SimpleWalkAgentComponent swac)
	{
		if (swac.gameObject == gameObject)
		{
			switch (state)
			{
			case CustomerState.EnterShop:

				break;
			case CustomerState.GoToReception:
				if (OnCustomerReachedHostTable!=null)
					OnCustomerReachedHostTable(this);

				lookAt(_targetHostTable.transform);

				toNextPresetState();

				break;
			case CustomerState.GoToChair:
				enablePatrol(false);
				walkTo(_targetChair.stayPoint.transform, _targetChair.belongTo.transform);

				break;
			case CustomerState.UseProduct:
				break;
			case CustomerState.LeaveShop:
				if (_vipData!=null)
					_store.cancelVIPEffect(_vipData);

				_store.openAndCloseDoor();
				enablePatrol(false);
				walkTo(_store.door.enterPoint.transform, _store.door.enterPoint.transform);

				break;
			}
		}
	}

	/// <summary>
	/// iTween calls this by name when a walkTo tween ends; lookAt tweens set no callback. Finishing
	/// the chair tween starts WaitToUseProduct before announcing the request, so listeners see the
	/// new state. Finishing the leave tween hands the customer to the store for removal.
	/// </summary>
	private void onITweenMoveComplete()
	{
		switch (state)
		{
		case CustomerState.GoToChair:
			toNextPresetState();

			if (OnCustomerRequestedProduct!=null)
				OnCustomerRequestedProduct(this);

			break;
		case CustomerState.LeaveChair:
			toNextPresetState();

			break;
		case CustomerState.LeaveShop:
			// delete

			_store.removeCustomer(this);
			break;
		}
	}
	#endregion

	#region Helpers

	/// <summary>
	/// Each entry in _servedBy, including a staff member listed twice, gets its own tipsChance
	/// roll. A success adds tipsQuantityRatio times the served product's coinsEarnedPerDish, and
	/// the sum is rounded up. Example: ratios 0.5 and 0.2 on a 3-coin dish, both succeeding, give
	/// 1.5 + 0.6 = 2.1, paid as 3.
	/// </summary>
	private int computeTipsPaid() {
		float tipsEarned = 0;

		// compute tips from staff who had served
		foreach(Staff s in _servedBy) {
			if (UnityEngine.Random.value<s.tipsChance) {
				Product p = getTableUsed().objectServed as Product;
				ProductGenericData d = ProductSystem.GetProductGenericData(p.productLifeCycleCategoryIndex, p.productLifeCycleItemIndex);
				if (d!=null)
					tipsEarned += s.tipsQuantityRatio *
						ProductSystem.GetProductGenericData(p.productLifeCycleCategoryIndex, p.productLifeCycleItemIndex).coinsEarnedPerDish;
			} 
		}

		return (int)Mathf.Ceil(tipsEarned);
	}

	#endregion

	/// <summary>
	/// Negative once the deadline has passed, and also while the timer is off at -1.
	/// </summary>
	public float getToNextStateTimeLeft() {
		return _toNextStateTime - Time.time;
	}

	/// <summary>
	/// Returns an absolute deadline; for non-VIPs the store multiplier scales the duration, so 10
	/// seconds times 0.5 at Time.time 200 gives 205.
	/// </summary>
	public float getUseProductTime() {
		// VIP's time multiplier will not affect 
		if (_vipData!=null)
			return useProductTime+Time.time;
		return useProductTime*Store.CurrentStore.customerUseProductTimeMutliplier+Time.time;
	}

	/// <summary>
	/// During UseProduct, moves the current deadline earlier by the share of useProductTime that
	/// the store multiplier removes: with 10 seconds and a multiplier of 0.5, the deadline moves 5
	/// seconds earlier.
	/// </summary>
	public void scaleUseProductTime(float scale)
	{
		if (state == CustomerState.UseProduct)
		{
			setToNextStateTime(_toNextStateTime - useProductTime*(1- Store.CurrentStore.customerUseProductTimeMutliplier));
		}
	}

	/// <summary>
	/// The icon is set on every call, but OnEmotionChanged fires only when the emotion differs from
	/// the previous one.
	/// </summary>
	private void setEmotion(EmotionType et) {
		switch (et) {
		case EmotionType.None:
			emoticonSwitcher.setEmoticon(EmotionType.None);
			break;
		case EmotionType.Angry:
			emoticonSwitcher.setEmoticon(EmotionType.Angry);
			break;
		case EmotionType.Happy:
			emoticonSwitcher.setEmoticon(EmotionType.Happy);
			break;
		case EmotionType.Wait:
			emoticonSwitcher.setEmoticon(EmotionType.Wait);
			break;
		}

		if (_currentEmotion != et && OnEmotionChanged!=null)
			OnEmotionChanged(this, et) ;

		_currentEmotion = et;
	}

	void lookAt(Transform t) {
		_rotateHash["looktarget"] = t;
		iTween.LookTo(gameObject, _rotateHash);
	}

	/// <summary>
	/// Writes the absolute destination and the facing target into the shared hash; the move takes
	/// 1.7 seconds and ends in onITweenMoveComplete.
	/// </summary>
	void walkTo(Transform t, Transform lookAt) {
		_moveHash["x"] = t.position.x;
		_moveHash["y"] = t.position.y;
		_moveHash["z"] = t.position.z;

		_moveHash["looktarget"] = lookAt;

		iTween.MoveTo(gameObject, _moveHash);
	}

	private void findTargetHostTable () {
		if (_store==null) {
			Debug.Log("Store instance doesn't exist");
		} else {
			_targetHostTable = _store.activeHostTable;
		}
	}
	
	/// <summary>
	/// Steering stops whichever way patrol is switched, and disabling also cancels the path
	/// request, so path movement has stopped before a tween takes over.
	/// </summary>
	private void enablePatrol(bool b)
	{
		patrolAgent.enabled = b;

		_steerAgent.StopSteering();

		if (!b) {
			pathAgent.CancelActiveRequest();
		}
	}
}
