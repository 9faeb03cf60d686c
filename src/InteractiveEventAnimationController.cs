/*
 * Plays one interactive event's idle loop, then on click steps through its active animations in
 * order, and finally reports completion and removes itself. Update polls whether the Animation has
 * stopped. If the last step was queued it calls finishedAnimation; otherwise it plays the next
 * active step or restarts idle. passRef must run before any click, since it sets the data and the
 * step count that playActive walks through. For three active steps, the click plays step 0, the
 * next two stops play steps 1 and 2, and the stop after step 2 finishes the event.
 */
using UnityEngine;

public class InteractiveEventAnimationController : MonoBehaviour {

    public Animation animationObj;

    public InteractiveEventData interactiveEventData;

    private bool _isGoingToFinishAnimation = false;
    private bool _isActive = false;
    private bool _isClicked = false;

    private int _activeAnimationLength = 0;

    /// <summary>
    /// Index of the next active step to play; passRef resets it to 0 and playActive advances it
    /// until it reaches the last step.
    /// </summary>
    private int _currentActionAnimation = 0;

    public GameObject arrowPrefab;

    public AudioSource audioSource;

    public void passRef(InteractiveEventData ied) {
        interactiveEventData = ied;
        _activeAnimationLength = ied.activeAnimation.Length;
        _currentActionAnimation = 0;
    }

    public void playidle() {
        animationObj.Play("idle");
        if (interactiveEventData.idleAnimation.animtionSFX != null) {
            AudioController.PlayMusic(audioSource, (AudioClip)Resources.Load(interactiveEventData.idleAnimation.animtionSFX));
        }
    }

    public void playActive() {
        if (arrowPrefab != null) {
            // The field holds the arrow instance handed over by InteractiveEventSystem, so the
            // marker disappears as soon as activation starts.
            DestroyImmediate(arrowPrefab);
        }
        _isActive = true;
        // Only the first step cuts in over idle with a crossfade; later steps are queued so they
        // start after the current clip instead of interrupting it.
        if (_currentActionAnimation == 0) {
            animationObj.CrossFade(interactiveEventData.activeAnimation[_currentActionAnimation].animationName);   
        } else {
            animationObj.CrossFadeQueued(interactiveEventData.activeAnimation[_currentActionAnimation].animationName);
        }

        if (interactiveEventData.activeAnimation[_currentActionAnimation].animtionSFX != null) {
            AudioController.PlayMusic(audioSource, (AudioClip)Resources.Load(interactiveEventData.activeAnimation[_currentActionAnimation].animtionSFX));
        }

        if (interactiveEventData.activeAnimation[_currentActionAnimation].texturePath != string.Empty) {
            // The child InteractiveEventInfo supplies the renderer whose texture a step may swap.
            InteractiveEventInfo iei = gameObject.GetComponentInChildren<InteractiveEventInfo>();
            iei.changeTextureRenderer.material.mainTexture = (Texture)Resources.Load(interactiveEventData.activeAnimation[_currentActionAnimation].texturePath);
        }

        if (interactiveEventData.activeAnimation[_currentActionAnimation].particlePath != string.Empty) {
            // Spawned effects are placed at and parented to the animated object, so they move and
            // are destroyed with it.
            GameObject go = (GameObject)Instantiate(Resources.Load(interactiveEventData.activeAnimation[_currentActionAnimation].particlePath));
            go.transform.position = animationObj.gameObject.transform.position;
            go.transform.parent = animationObj.gameObject.transform;
        }

        // On the last step the index stops advancing and completion is flagged, so the next time
        // the clip stops Update calls finishedAnimation instead of playing more.
        if (_currentActionAnimation == (_activeAnimationLength - 1)) {
            _isActive = false;
            _isGoingToFinishAnimation = true;
        }else{
            _currentActionAnimation ++;
        }

    }

    public void finishedAnimation() {
        // Reporting and the camera move come first because DestroyImmediate removes this
        // component's object at the end.
        InteractiveEventSystem.FinishEvent(interactiveEventData, gameObject.transform.position);
        InteractiveEventSystem.moveCamBack();
        DestroyImmediate(gameObject);
    }

    public void clickedActive() {
        // _isClicked makes repeated clicks do nothing, so the event is activated and reported to
        // InteractiveEventSystem once.
        if (!_isClicked) {
            playActive();
            InteractiveEventSystem.ActivedEvent();
            _isClicked = true;
        }
    }

    public void Update() {
        // Nothing happens while a clip plays; each decision is taken in a frame where no clip is
        // playing.
        if (!animationObj.isPlaying) {
            if (_isGoingToFinishAnimation) {
                finishedAnimation();
            }else{
                if (_isActive) {
                    playActive();
                }else{
                    playidle();
                }
            }
        }
    }
}
