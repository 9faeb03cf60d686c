/*
 * Drives a loading screen that waits on ServerSyncController before loading the Store scene, for
 * either the player's own save or a neighbour's. Start reads the static LoadShopType, shows a
 * localized tip and subscribes a one-shot handler to the matching completion event. That handler
 * initialises GameData for that owner type and loads the scene. Meanwhile the car pulses in scale,
 * and Update moves its x toward zero as neighbour progress grows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 同步进度信息到远程服务器，并载入家的场景。
/// <see cref="ServerSyncController"/>
/// </summary>
public class SyncWithServerAndLoadStore : MonoBehaviour
{
    public static ShopOwnerType LoadShopType;
    public static string NeighbourUDID = String.Empty;
    public static string NeighbourAPPID = String.Empty;

    public Collider btn_quitLoadStore;
    public TextMesh tm_loadingText;

    public Transform car;
    private Vector3 _initialCarLocalPos;

    IEnumerator Start()
    {
        _initialCarLocalPos = car.transform.localPosition;

        iTween.ScaleTo(car.gameObject, iTween.Hash("x", car.localScale.x - 0.02f, "y", car.localScale.y + 0.03f, "time", 0.5, "easetype", iTween.EaseType.easeInSine, "looptype", iTween.LoopType.pingPong));

        switch (LoadShopType)
        {
            // Only shows the tip; no load request or handler is set up here for this case.
            case ShopOwnerType.NPC :
                {
                    tm_loadingText.text = LocalizedTextUtils.WordWrap(Language.Get("SYNC_LOAD_NEIGHBOUR_TIPS"), 45);
                }
                break;
            case ShopOwnerType.Neighbour:
                {
                    tm_loadingText.text = LocalizedTextUtils.WordWrap(Language.Get("SYNC_LOAD_NEIGHBOUR_TIPS"), 45);
                    
                    // Subscribed before the request, so a completion raised during the call is
                    // still caught.
                    ServerSyncController.OnNeigbourSavesFetchCompleted += loadNeighbourStore;
                    ServerSyncController.CheckToLoadNeighbour(NeighbourAPPID, NeighbourUDID);
                }
                break;
            case ShopOwnerType.Player:
                {
                    // The quit button is hidden so the home sync cannot be abandoned.
                    btn_quitLoadStore.gameObject.SetActiveRecursively(false);
                    tm_loadingText.text = LocalizedTextUtils.WordWrap(Language.Get("SYNC_LOAD_HOME_TIPS"), 45);

                    ServerSyncController.OnOnlineSavesCheckCompleted += loadStore;

                    ServerSyncController.StopSync();
                    // One frame passes between stopping and restarting the sync.
                    yield return null;
                    ServerSyncController.CheckToStartSync();
                }
                break;
        }
    }

    void OnDestroy()
    { 
        // The events are static and would otherwise keep calling into this destroyed object.
        ServerSyncController.OnNeigbourSavesFetchCompleted -= loadNeighbourStore;
        ServerSyncController.OnOnlineSavesCheckCompleted -= loadStore;
    }

	void Update ()
    {
        // Closes 5% of the gap each frame; with an initial x of 4 and progress 0.5, the target x
        // is 2.
        car.transform.localPosition = Vector3.Lerp(car.transform.localPosition, new Vector3(_initialCarLocalPos.x * (1f - ServerSyncController.TotalNeighbourProgress), _initialCarLocalPos.y, _initialCarLocalPos.z), 0.05f);
	}
    
    private void loadNeighbourStore(bool success)
    {
        // Unsubscribing first makes this run only once; the store loads whatever value success
        // holds.
        ServerSyncController.OnNeigbourSavesFetchCompleted -= loadNeighbourStore;
        btn_quitLoadStore.enabled = false;

        GameData.Init(ShopOwnerType.Neighbour);
        LoadScene.LoadLevel("Store", false, false);
    }

    private void loadStore()
    {
        ServerSyncController.OnOnlineSavesCheckCompleted -= loadStore; 

        GameData.Init(ShopOwnerType.Player);
        LoadScene.LoadLevel("Store", false, false);
    }
}
