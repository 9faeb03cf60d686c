/*
 * Plain data for interactive events, deserialized from XML by InteractiveEventSystem. Each event
 * names its model, idle and active animation steps, and gifts, plus the places it may appear, each
 * with a level gate and rotation rules.
 */
using UnityEngine;
using System;

public class InteractiveEventData {
    public string ID;

    public InteractiveEventAppearPlaceInfo[] interactiveEventAppearPlaceInfo;

    public string modelPath;

    public int chanceToGetPremiumCoins;

    public InteractiveEventAnimationInfo idleAnimation;
    public InteractiveEventAnimationInfo[] activeAnimation;

    public GiftInfo[] interactiveEventGift;
}

public class InteractiveEventAppearPlaceInfo {
    /// <summary>
    /// Matched, after conversion to a string, against the names of
    /// InteractiveEventSystem.appearPoint objects.
    /// </summary>
    public int appearPlace;
    public bool randomRotate;
    public int eachRotateAngle;
    public int minRotateAngle;
    public int maxRotateAngle;
    public int unlockLevel;
}

public class InteractiveEventAnimationInfo {
    public string texturePath;   
    public string animtionSFX;
    public string particlePath;
    public string animationName;
}

public class InteractiveEventInfo : MonoBehaviour {
    public Renderer changeTextureRenderer;
}

//儲存的資料
public class InteractiveEventSaveData {
    //用來判斷HostEvent的全域時間
    public DateTime nextInteractiveEventDateTime;
}
