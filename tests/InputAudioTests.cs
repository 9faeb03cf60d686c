using System;
using UnityEngine;
using Xunit;

// The touch layer (FingerManager and its system), the camera controls and the AudioController,
// driven the way the store scene drives them: touches fed through Input.touches, frames run by
// the player loop.
public class InputAudioTests : GameTest
{
	// A camera at z = -10 looking along +z: the screen centre looks at the origin.
	static Camera makeCamera()
	{
		GameObject go = new GameObject("camera");
		go.transform.position = new Vector3(0, 0, -10);
		return go.AddComponent<Camera>();
	}

	static FingerManager makeFingerManager(Camera cam, int passLayer, int layers)
	{
		FingerManager fm = Make<FingerManager>("fingerManager");
		fm.cam = cam;
		fm.passLayer = passLayer;
		fm.layers = layers;
		fm.gameObject.SetActive(true);
		return fm;
	}

	static GeneralCloseBtn makeCloseBtn(GameObject toBeClosed, Vector3 pos, int layer)
	{
		GameObject go = new GameObject(toBeClosed.name + "CloseBtn");
		go.layer = layer;
		go.transform.position = pos;
		go.AddComponent<BoxCollider>();
		GeneralCloseBtn btn = go.AddComponent<GeneralCloseBtn>();
		btn.toBeClosed = toBeClosed;
		return btn;
	}

	static readonly Vector2 Centre = new Vector2(Screen.width / 2f, Screen.height / 2f);

	static void tap(Vector2 down, Vector2 up)
	{
		TouchFrame(TouchPhase.Began, down);
		TouchFrame(TouchPhase.Ended, up);
		Input.touches = new Touch[0];
		PlayerLoop.RunFrame();
	}

	[Fact]
	public void FingerLiftedOffTheButtonCancelsTheClick()
	{
		makeFingerManager(makeCamera(), 0, -1);
		GameObject panel = new GameObject("panel");
		makeCloseBtn(panel, Vector3.zero, 0);

		tap(Centre, new Vector2(0, 0));

		Assert.True(panel.activeSelf);
	}

	[Fact]
	public void UiInFrontTakesTheTouchAndDisabledFacilityManagerGetsNone()
	{
		Camera cam = makeCamera();
		makeFingerManager(cam, 0, 1 << 5);
		FingerManager facility = makeFingerManager(cam, 1, -1);
		GameObject dialog = new GameObject("dialog");
		GameObject facilityPanel = new GameObject("facilityPanel");
		// The facility sits in front in the world, but the UI manager is asked first.
		makeCloseBtn(dialog, new Vector3(0, 0, 5), 5);
		makeCloseBtn(facilityPanel, new Vector3(0, 0, 0), 27);

		tap(Centre, Centre);

		// GeneralCloseBtn declares FingerEnd() without the FingerTouch; GUI3D_Button's own
		// FingerEnd(FingerTouch) must not take the message from it.
		Assert.False(dialog.activeSelf);
		Assert.True(facilityPanel.activeSelf);
		Assert.Empty(PlayerLoop.exceptions);

		// A touch that misses the UI reaches the facility, unless the store switched it off.
		dialog.SetActive(true);
		GameObject.Find("dialogCloseBtn").SetActive(false);
		facility.enabled = false;
		tap(Centre, Centre);
		Assert.True(facilityPanel.activeSelf);

		facility.enabled = true;
		tap(Centre, Centre);
		Assert.False(facilityPanel.activeSelf);
	}

	// The store's camera rig: the pan agent at the origin, the orbit camera, the touch control.
	static TouchOrbit makeCameraRig()
	{
		GameObject agentGo = new GameObject("camPanAgent");
		TouchLocalMovement agent = agentGo.AddComponent<TouchLocalMovement>();
		Camera cam = makeCamera();
		TouchOrbit orbit = cam.gameObject.AddComponent<TouchOrbit>();
		orbit.cameraPanAgent = agent;
		TouchOrbitControl control = new GameObject("touchOrbitControl").AddComponent<TouchOrbitControl>();
		control.touchOrbit = orbit;
		return orbit;
	}

	static void drag(Vector2 delta, int frames)
	{
		TouchFrame(TouchPhase.Began, new Vector2(100, 100));
		for (int i = 0; i < frames; i++) TouchFrame(TouchPhase.Moved, new Vector2(100, 100), delta);
		TouchFrame(TouchPhase.Ended, new Vector2(100, 100));
		Input.touches = new Touch[0];
		PlayerLoop.RunFrames(200);
	}

	[Fact]
	public void DragPansWhenRotationIsLockedAndTurnsInFreeRotation()
	{
		TouchOrbit orbit = makeCameraRig();
		orbit.x = 0f;
		orbit.y = 30f;
		orbit.distance = 10f;
		// Outside free mode (FreeCamController.EnableFreeCamMode(false)): both axes locked.
		orbit.lockXRotation = true;
		orbit.lockYRotation = true;
		PlayerLoop.RunFrame();
		Vector3 camStart = orbit.transform.position;

		// Facing +z, a drag to the right moves the view's target to -x.
		drag(new Vector2(10, 0), 5);
		Vector3 agent = orbit.cameraPanAgent.transform.position;
		Assert.True(agent.x < -0.9f && agent.x > -1.1f, "agent x " + agent.x);
		Assert.Equal(0f, orbit.x);
		Assert.True(Math.Abs(orbit.transform.position.x - (camStart.x + agent.x)) < 0.01f);

		// Free rotation (switchFreeModeToCamRotation): unlocked, pan agent off, single finger PAN.
		orbit.lockXRotation = false;
		orbit.lockYRotation = false;
		orbit.cameraPanAgent.setEnabled(false);
		GameObject.Find("touchOrbitControl").GetComponent<TouchOrbitControl>().modeWithTouchCount[0] = TouchOrbitControl.ManiputeMode.PAN;
		drag(new Vector2(10, 0), 5);
		Assert.True(orbit.x > 14.9f && orbit.x < 15.1f, "x " + orbit.x);
		Assert.True(Math.Abs(orbit.cameraPanAgent.transform.position.x - agent.x) < 0.001f);
	}

	[Fact]
	public void DialogsStopCameraDragsAndUiTouchesDoNotMoveIt()
	{
		TouchOrbit orbit = makeCameraRig();
		PlayerLoop.RunFrame();

		// GameController.EnableCamInteraction(false) while a dialog is open.
		orbit.disableCamRotate();
		drag(new Vector2(10, 10), 5);
		Assert.Equal(Vector3.zero, orbit.cameraPanAgent.transform.position);
		Assert.Equal(45f, orbit.x);

		// A drag that begins on a UI button belongs to the UI layer.
		orbit.enableCamRotate();
		makeFingerManager(orbit.GetComponent<Camera>(), 0, -1);
		GameObject button = new GameObject("button");
		button.transform.position = new Vector3(0, 0, 0);
		button.AddComponent<BoxCollider>().size = new Vector3(2000, 2000, 1);
		drag(new Vector2(10, 10), 5);
		Assert.Equal(Vector3.zero, orbit.cameraPanAgent.transform.position);
	}

	[Fact]
	public void MusicOffKeepsTheStoreMusicSilentUntilSwitchedBackOn()
	{
		// GameController.ApplyOptionChoicesToGame with canBGM false.
		if (AudioController.IsMusicOn()) AudioController.ToggleMusic();
		AudioController.PlayMusic(0);
		AudioSource bgm = AudioController.GetBGMAudioSource();
		Assert.False(bgm.isPlaying);

		AudioController.ToggleMusic();
		Assert.True(bgm.isPlaying);

		AudioController.ToggleMusic();
		Assert.False(bgm.isPlaying);

		// Music stopped before a scene change stays stopped when switched on.
		AudioController.StopMusic();
		AudioController.ToggleMusic();
		Assert.False(bgm.isPlaying);
	}

	[Fact]
	public void SoundOffSilencesLoopedEffectsAndOnResumesThem()
	{
		AudioSource street = new GameObject("street").AddComponent<AudioSource>();
		AudioSource oven = new GameObject("oven").AddComponent<AudioSource>();
		AudioClip clip = new AudioClip();

		AudioController.ToggleSound();
		Assert.False(AudioController.IsSoundOn());
		AudioController.PlayMusic(street, clip);
		Assert.False(street.isPlaying);

		AudioController.ToggleSound();
		Assert.True(street.isPlaying);

		AudioController.PlayMusic(oven, clip);
		AudioController.StopMusic(oven);
		AudioController.ToggleSound();
		Assert.False(street.isPlaying);
		AudioController.ToggleSound();
		Assert.True(street.isPlaying);
		Assert.False(oven.isPlaying);
	}
}
