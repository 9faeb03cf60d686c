using UnityEngine;
using Xunit;

/// <summary>
/// The jobs that rest on the plug-in replacements: the title screen's fade and the panel tweens
/// (iTween completion messages), and the language switch at start (Language string tables).
/// </summary>
public class PluginTests : GameTest
{
	[Fact]
	public void TitleScreen_FadesOutAfterStoreLoads_AndHidesOnCompletion()
	{
		GameObject go = new GameObject("TitleScreen");
		go.AddComponent<Renderer>();
		TitleScreen title = go.AddComponent<TitleScreen>();
		title.enableLoadingScreen();

		// The "story" level keeps the loading screen up.
		Application.LoadLevel("story");
		PlayerLoop.RunFrames(10);
		Assert.True(go.active);
		Assert.Equal(1f, go.renderer.material.color.a);

		// The "store" level fades it out over 1 s; onFadedOut hides it at the end.
		Application.LoadLevel("store");
		PlayerLoop.RunFrames(26);
		float a = go.renderer.material.color.a;
		Assert.True(go.active);
		Assert.InRange(a, 0.01f, 0.99f);

		Assert.True(PlayerLoop.RunUntil(() => !go.active, 100));
		Assert.Equal(0f, go.renderer.material.color.a);
		Assert.Equal(0.5f, go.renderer.material.color.r);
	}

	[Fact]
	public void TweenController_PanelSlidesInAndOut_HiddenOnlyWhenTheMoveCompletes()
	{
		TweenElement te = new TweenElement();
		te.mainObject = new GameObject("panel");
		te.mainObject.SetActiveRecursively(false);
		te.displayPosition = new Vector3(0, 0, 0);
		te.hidePosition = new Vector3(0, 10, 0);
		te.mainObject.transform.localPosition = te.hidePosition;
		te.transitionTime = 0.5f;
		te.backgroundBlocker = new GameObject("blocker");
		te.backgroundBlocker.AddComponent<BoxCollider>();
		te.backgroundBlocker.AddComponent<Renderer>();
		te.backgroundBlocker.renderer.material.color = new Color(0, 0, 0, 0);

		TweenController.TweenMovement(te, TweenType.ActiveDisplay);
		Assert.True(te.mainObject.active);
		PlayerLoop.RunFrames(40);
		Assert.Equal(0f, te.mainObject.transform.localPosition.y);
		Assert.Equal(0.65f, te.backgroundBlocker.renderer.material.color.a, 3);

		TweenController.TweenMovement(te, TweenType.MoveHide);
		PlayerLoop.RunFrames(10);
		Assert.True(te.mainObject.active);
		Assert.InRange(te.mainObject.transform.localPosition.y, 0.1f, 9.9f);

		Assert.True(PlayerLoop.RunUntil(() => !te.mainObject.active, 100));
		Assert.Equal(10f, te.mainObject.transform.localPosition.y);
		Assert.Equal(0f, te.backgroundBlocker.renderer.material.color.a, 3);
		// Each callback object destroys itself on its completion message.
		PlayerLoop.RunFrame();
		Assert.Empty(Object.FindObjectsOfType(typeof(TweenController)));
	}

	[Fact]
	public void LocalizationManager_SwitchesToDeviceLanguage_AndLinesComeFromItsTable()
	{
		// Set to Japanese on a previous run; the device is now in English.
		Language.SwitchLanguage(LanguageCode.JA);
		Assert.Equal("INIT_SYNC_IN_PROGRESS", Language.Get("INIT_SYNC_IN_PROGRESS"));
		Application.platform = RuntimePlatform.IPhonePlayer;
		Application.systemLanguage = SystemLanguage.English;

		new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
		PlayerLoop.RunFrame();

		Assert.Equal(LanguageCode.EN, Language.currentLanguage);
		Assert.Equal("Syncing your saves with the server...", Language.Get("INIT_SYNC_IN_PROGRESS"));
		Assert.Equal("A dish is ready", Language.Get("NOTIFY_DISH_READY", "Notification"));
		// A key the table lacks answers itself.
		Assert.Equal("SOME_MISSING_KEY", Language.Get("SOME_MISSING_KEY", "Tutorial"));
	}
}
