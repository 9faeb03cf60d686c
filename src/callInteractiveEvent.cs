/*
 * Spawns an interactive event on touch start without waiting for the activation timer.
 */
using UnityEngine;

public class callInteractiveEvent : GUI3D_Button {

	void FingerBegin(FingerTouch fingerTouch)
    {
        ClickButton();
    }

    void ClickButton()
    {
        InteractiveEventSystem.CreateInteractiveEvent();
    }
}
