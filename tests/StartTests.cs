using System.IO;
using Boot;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the Player runs it: the first scene's objects, the player loop until the next
/// level loads, GameData read from the shipped Resources/XML and the first saves in the data folder.
/// No server address is set, so the code's own one does not answer and the game enters offline.
/// </summary>
public class StartTests : GameTest
{
	public override void Dispose()
	{
		// as a fresh process has it
		Initialization.IsFirstTimePlayer = false;
		base.Dispose();
	}

	/// <summary>Builds the first scene and runs it, as a fresh process would start.</summary>
	private static bool start()
	{
		GameData.IsInited = false;
		InitializationScene.Build(null);
		return InitializationScene.Run();
	}

	[Fact]
	public void NewPlayer_GameDataFromShippedData_FirstSaves_Story()
	{
		Assert.True(start());

		Assert.Empty(PlayerLoop.exceptions);
		Assert.True(Initialization.IsFirstTimePlayer);
		Assert.Equal("story", Application.loadedLevelName);
		Assert.True(GameData.IsInited);
		Assert.Equal("TRASH_ROBOT", GameData.GetItemGenericData("3", "53_0").name);
		Assert.Equal("Floor", GameData.GetCategoryData("Staff").gridSystemID);
		Assert.Equal(4500, GameData.LevelExpRequestDatas[10].expNeed);
		Assert.Equal(1400, GameData.PriceDatas["99.99"].numOfPremiumCoins);
		Assert.Equal(18, GameData.TutorDatas.Count);
		Assert.False(GameData.TutorFinishedDatas[0].isFinished);
		Assert.True(GameData.OptionsDatas.canBGM);
		Assert.Equal(1000, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameData.CurrentPlayerData.ID);
		Assert.True(File.Exists(CrossPlatformManager.DocumentRoot() + "RDataOP.xml"));
		Assert.True(File.Exists(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml"));
		Assert.True(File.Exists(CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml"));

		// No long challenge is set in the defaults: asking for one draws it from ChallengeTypeData with a
		// reward of the scene's level table.
		ChallengeSystemController challenge = ChallengeSystemController.sharedInstance;
		ChallengeTarget target = challenge.getChallengeTarget(ChallengeSystemController.ChallengeSessionType.Long);
		Assert.StartsWith("CHALLENGE_", challenge.getChallengeName(target));
		Assert.Single(challenge.getRewards(ChallengeSystemController.ChallengeSessionType.Long).itemRewards);
		Assert.Equal(0, challenge.getLevel(ChallengeCategory.Staff));
	}

	[Fact]
	public void SecondRun_ReturningPlayer_StoreOnceStoryFinished()
	{
		Assert.True(start());
		GameData.CurrentPlayerData.basicCoins = 1234;
		GameData.SavePlayerData();

		// The next launch: the same data folder, the story finished.
		PlayerLoop.Reset();
		PlayerPrefs.SetInt("FinishStory", 1);
		Assert.True(start());

		Assert.Empty(PlayerLoop.exceptions);
		Assert.False(Initialization.IsFirstTimePlayer);
		Assert.Equal("store", Application.loadedLevelName);
		Assert.Equal(1234, GameData.CurrentPlayerData.basicCoins);
	}

	[Fact]
	public void KindleFire_NewPlayer_GetsKindleDefaults()
	{
		Platform saved = CurrentPlatformSetting.currentPlatform;
		CurrentPlatformSetting.currentPlatform = Platform.KindleFire;
		try
		{
			Assert.True(start());
		}
		finally
		{
			CurrentPlatformSetting.currentPlatform = saved;
		}

		Assert.Empty(PlayerLoop.exceptions);
		Assert.Equal(20, GameData.CurrentPlayerData.premiumCoins);
	}
}
