/*
 * Runs the timed interactive events of the player's own shop through a single scene instance.
 * Awake keeps one instance and loads the event list from XML once into a static list. Update
 * starts an event when the saved next-activation time has passed, and activeInteractiveEvent moves
 * that time forward before spawning. CreateInteractiveEvent filters events by player level, picks
 * an event and a place at random, spawns its model and arrow, and hands the data to the model's
 * InteractiveEventAnimationController. That controller calls ActivedEvent on click and FinishEvent
 * at the end, which clears the active flag and saves game data; the static events let other code
 * react to each stage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class InteractiveEventSystem : MonoBehaviour {

    public GameObject[] appearPoint;
    private GameObject eventAnimationObj;
    private GameObject appearPlace;

    public GameObject arrowPrefab;

    /// <summary>
    /// Rebuilt by each CheckAvailableEventDatas call, so it reflects the player level at the last
    /// spawn.
    /// </summary>
    public static List<InteractiveEventData> AvailableInteractiveEventDatas;

    public static InteractiveEventAnimationController interactiveEventAnimationController;
 
    /// <summary>
    /// Set only by the surviving instance in Awake; the static methods reach scene objects through
    /// it.
    /// </summary>
    private static InteractiveEventSystem _Instance;

    public static List<InteractiveEventData> InteractiveEventDatas = null;

    private static bool _IsInited = false;

    /// <summary>
    /// True from the click that activates an event until FinishEvent; while it is set, Update
    /// spawns no new event even when the timer expires.
    /// </summary>
    private bool _isActiveInteractiveEvent = false;

    /// <summary>
    /// Passed to TimeManager.GetTargetDateTime to compute the next activation time.
    /// </summary>
    private int _interactiveEventReflashTime = 300;

    public static event System.Action<InteractiveEventData, Vector3> OnFinishInteractiveEvent;
    public static event System.Action OnCreatedInteractiveEvent;
    public static event System.Action OnActiveInteractiveEvent;

    #region Main Methods
    private void Awake() {
        // A second instance destroys itself and returns before it can overwrite _Instance.
        if (FindObjectsOfType(typeof(InteractiveEventSystem)).Length > 1)
        {
            Debug.LogWarning("More than 1 InteractiveEventSystem");
            DestroyImmediate(gameObject);
            return;
        }
        _Instance = this;
        // Because InteractiveEventDatas and _IsInited are static, the XML is parsed once and later
        // instances reuse the list.
        initXML();
        // _IsInited stays false when initXML returned without loading, so a later instance tries
        // again.
        _IsInited = InteractiveEventDatas != null;
    }

	private void Start () {
        // A tutorial left at step 11 is put back to step 10, and while step 10 is unfinished the
        // saved event data is reset.
        if (TutorSystem.checkCurrentTutorStep() == 11) {
            TutorSystem.BackToTutorStep(10);
        }
        if (!TutorSystem.CheckTutorFinish(10)) {
            GameData.ResetInteractiveEventData();
        }


    } 
    #endregion

    #region XML
    private void initXML() {

        if (!GameData.IsCurrentPlayerShop()) {
            return;
        }

        if (_IsInited) {
            return;
        }

        TextAsset textAsset = (TextAsset)Resources.Load("XML/InteractiveEventDatas");
        InteractiveEventDatas = new List<InteractiveEventData>(GameSerializer.DeserializeObject2<InteractiveEventData[]>(textAsset.text));
    } 
    #endregion

    #region Create Interactive Event
    public static void CreateInteractiveEvent() {

        if (!GameData.IsCurrentPlayerShop()) {
            return;
        }

        CheckAvailableEventDatas();
        int availableEventLent = AvailableInteractiveEventDatas.Count;
        // Random.Range with int bounds excludes the maximum, so every index of the list can be
        // drawn.
        int chosenEvent = UnityEngine.Random.Range(0, availableEventLent);

        int availablePointLent = AvailableInteractiveEventDatas[chosenEvent].interactiveEventAppearPlaceInfo.Length;
        int chosenPoint = UnityEngine.Random.Range(0, availablePointLent);

        // An earlier event object is destroyed before the new model is created, so only one exists
        // at a time.
        if (_Instance.eventAnimationObj != null) {
            DestroyImmediate(_Instance.eventAnimationObj);
        }
        _Instance.eventAnimationObj = (GameObject)Instantiate(Resources.Load(AvailableInteractiveEventDatas[chosenEvent].modelPath));
        GameObject aro = (GameObject)Instantiate(_Instance.arrowPrefab);

        InteractiveEventAppearPlaceInfo ieapi = AvailableInteractiveEventDatas[chosenEvent].interactiveEventAppearPlaceInfo[chosenPoint];

        string str = ieapi.appearPlace.ToString();
        // The appear place is found by matching GameObject names to the place number as a string;
        // with several matches the last one wins.
        for (int i = 0; i < _Instance.appearPoint.Length; i++) {
            if (_Instance.appearPoint[i].name == str) {
                _Instance.appearPlace = _Instance.appearPoint[i];
            }
        }

        _Instance.eventAnimationObj.transform.position = _Instance.appearPlace.transform.position;
        aro.transform.position = _Instance.appearPlace.transform.position;

        if (!ieapi.randomRotate) {
            _Instance.eventAnimationObj.transform.eulerAngles = _Instance.appearPlace.transform.eulerAngles;
        }else{
            //如果為true，比較麻煩。
            int roLent = ieapi.eachRotateAngle;
            // Random rotation picks a yaw from min to max in steps of eachRotateAngle. For min 0,
            // max 90 and step 30, 90/30 = 3, Range(0, 4) gives 0 to 3, and the yaw is 0, 30, 60 or
            // 90. With max 100 the integer division still gives 3, and the Clamp keeps the result
            // inside the range.
            int xxx = ieapi.maxRotateAngle - ieapi.minRotateAngle;
            int a = UnityEngine.Random.Range(0, (xxx/roLent) + 1);
            int b = Mathf.Clamp((ieapi.minRotateAngle + (roLent* a)), ieapi.minRotateAngle, ieapi.maxRotateAngle);
            _Instance.eventAnimationObj.transform.eulerAngles = new Vector3(0, b, 0);

        }

        // Positions are set in world space first. Parenting the arrow to the model and the model
        // to the place keeps both where they are, and the arrow is removed with the model.
        aro.transform.parent = _Instance.eventAnimationObj.transform;
        _Instance.eventAnimationObj.transform.parent = _Instance.appearPlace.transform;
        interactiveEventAnimationController = _Instance.eventAnimationObj.GetComponentInChildren<InteractiveEventAnimationController>();

        // The controller receives the arrow instance so it can destroy it when the event is
        // activated.
        interactiveEventAnimationController.arrowPrefab = aro;
        
        // passRef runs before the event can be clicked, giving the controller its data and step
        // count.
        interactiveEventAnimationController.passRef(AvailableInteractiveEventDatas[chosenEvent]);
        if (OnCreatedInteractiveEvent != null) {
            OnCreatedInteractiveEvent();
        }

        if (_Instance.checkNeedTutor()) {
            // The coroutine is started by name, so the string must match tutorMoveCamToEvent.
            _Instance.StartCoroutine("tutorMoveCamToEvent");
        }
    }

    private static void CheckAvailableEventDatas() {
        int playerLevel = GameData.CurrentPlayerData.playerLevel;
        // Each entry is a new InteractiveEventData holding only the places whose unlockLevel is at
        // most the player level, and events with no such place are left out. For places gated at
        // levels 1, 5 and 10 and a player at level 5, the copy keeps the first two.
        AvailableInteractiveEventDatas = new List<InteractiveEventData>();
        for (int i = 0; i < InteractiveEventDatas.Count; i++) {
            InteractiveEventData ied = new InteractiveEventData();
            List<InteractiveEventAppearPlaceInfo> iepi = new List<InteractiveEventAppearPlaceInfo>();
            for (int j = 0; j < InteractiveEventDatas[i].interactiveEventAppearPlaceInfo.Length; j++) {
                if (playerLevel >= InteractiveEventDatas[i].interactiveEventAppearPlaceInfo[j].unlockLevel) {
                    iepi.Add(InteractiveEventDatas[i].interactiveEventAppearPlaceInfo[j]);
                }
            }
            ied.interactiveEventAppearPlaceInfo = new InteractiveEventAppearPlaceInfo[iepi.Count];
            for (int j = 0; j < iepi.Count; j++) {
                ied.interactiveEventAppearPlaceInfo[j] = iepi[j];
            }
            if (ied.interactiveEventAppearPlaceInfo.Length > 0) {
                // The remaining fields are assigned by reference, so animations and gifts stay
                // shared with the loaded entries.
                ied.activeAnimation = InteractiveEventDatas[i].activeAnimation;
                ied.chanceToGetPremiumCoins = InteractiveEventDatas[i].chanceToGetPremiumCoins;
                ied.idleAnimation = InteractiveEventDatas[i].idleAnimation;
                ied.interactiveEventGift = InteractiveEventDatas[i].interactiveEventGift;
                ied.modelPath = InteractiveEventDatas[i].modelPath;
                ied.ID = InteractiveEventDatas[i].ID;
                AvailableInteractiveEventDatas.Add(ied);   
            }
        }
    }

    public static void ActivedEvent() {
        _Instance._isActiveInteractiveEvent = true;
        if (OnActiveInteractiveEvent != null) {
            OnActiveInteractiveEvent();
        }
    }

    public static void FinishEvent(InteractiveEventData ied, Vector3 v) {
        _Instance.finishedActiveInteractiveEvent();
        if (OnFinishInteractiveEvent != null) {
            OnFinishInteractiveEvent(ied, v);
        }
    }    
    #endregion

    #region Global Method

    /// <summary>
    /// Random.Range(0,100) returns 0-99, so the chance is in percent: 0 never, 100 always.
    /// </summary>
    public static bool CanGetPremiumCoins(int chanceToGetPremiumCoins) {
        bool can = false;
        int chosen = UnityEngine.Random.Range(0, 100);
        if (chosen < chanceToGetPremiumCoins) {
            can = true;
        }
        return can;
    }
    #endregion

    #region

    public void Update() {
        // After all tutorials, an expired timer starts an event; the second check lets the
        // forced-open tutorial step start one before the tutorials are done.
        if (checkCanActiveInteractiveEvent() && !_isActiveInteractiveEvent && TutorSystem.FinishedAllTutor()) {
            activeInteractiveEvent();
        }

        if (TutorSystem.FinishedAllTutor() == false) {
            if (checkNeedTutor()) {
                if (checkCanActiveInteractiveEvent() && !_isActiveInteractiveEvent) {
                    activeInteractiveEvent();
                }
            }   
        }
    }

    public bool checkNeedTutor() {
        return TutorSystem.checkNeedTutor((int)TutorStepData.openFunctionForce);
    }

    public void finishTutor(int step) {
        TutorSystem.FinishedTutorStep(step);
    }
    /**
     * method for tutorial
     */
    public IEnumerator tutorMoveCamToEvent() {
        // WaitForSeconds uses scaled game time, so at normal speed the tutorial step closes and
        // the camera pan starts three seconds after the event appears.
        yield return new WaitForSeconds(tutorWaitingTime);
        finishTutor((int)TutorStepData.openFunctionForce);
        TouchLocalMovement panAgent = GameController.GetInstance().touchOrbit.cameraPanAgent;
        // The pan agent follows the appear place until moveCamBack clears the reference.
        panAgent.setReferenceDestination(appearPlace.transform);
    }

    private float tutorWaitingTime = 3f;

    #endregion

    public bool checkCanActiveInteractiveEvent() {
        // A negative remaining time means the saved activation time has already passed.
        if (TimeManager.GetRemainingTime(GameData.InteractiveEventNextActiveData.nextInteractiveEventDateTime) < 0) {
            return true;
        }
        return false;
    }

    /**
     * 當活動完成後，進入slip繼續遊戲
     */
    public void finishedActiveInteractiveEvent() {
        _isActiveInteractiveEvent = false;
        GameData.SaveInteractiveEventData();
    }

    public void activeInteractiveEvent() {
        // The next activation time is set before spawning, so checkCanActiveInteractiveEvent turns
        // false and Update does not spawn again on the next frame.
        GameData.InteractiveEventNextActiveData.nextInteractiveEventDateTime = TimeManager.GetTargetDateTime(_interactiveEventReflashTime);
        CreateInteractiveEvent();
        TutorSystem.ShowGameTips(TipsType.InteractiveEvent);
        AudioController.PlayOneShot((int)AudioConfig.SoundEffects.Hostevent_activate);
    }


    public static void moveCamToCurrentEvent() {
         
        GameController.GetInstance().touchOrbit.cameraPanAgent.setTargetPosition(
                _Instance.appearPlace.transform.position
             );
    }

    public static void moveCamBack() {
        // The camera returns to a fixed point, and the reference is cleared so it no longer
        // follows the appear place.
        GameController.GetInstance().touchOrbit.cameraPanAgent.setTargetPosition(
                new Vector3(2.3f, 0f, 2f));
        GameController.GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
    }


}
