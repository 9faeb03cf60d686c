using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Staff book, quests, news and tutorial (JOBS.md 23-26), with the data from Resources/XML.
/// </summary>
public class StaffTests : GameTest
{
	public StaffTests()
	{
		GameData.Init(ShopOwnerType.Player);
	}

	public override void Dispose()
	{
		QuestSystem.Reset();
		base.Dispose();
	}

	//============================================================================
	//	Staff book
	//============================================================================

	[Fact]
	public void AbilityBarOfAReusedCardShowsNoPipsForAnAbilityOfZero()
	{
		StaffData trained = StaffManagerData("waiter1");
		StaffData fresh = StaffManagerData("waiter1");
		fresh.staffID = "fresh";
		fresh.staffLvData = new StaffLvData[] { new StaffLvData() };
		StaffManager.StaffSaveDatas_host = new SerializableDictionary<string, StaffSaveData>();
		StaffManager.StaffSaveDatas_host["waiter1"] = new StaffSaveData { staffID = "waiter1", currentLv = 2 };
		StaffManager.StaffSaveDatas_host["fresh"] = new StaffSaveData { staffID = "fresh" };
		ChallengeStaffSelectionBtn card = Make<ChallengeStaffSelectionBtn>("card");
		card.sab_Speed = AbilityBar(card.gameObject);
		card.sab_Happiness = AbilityBar(card.gameObject);
		card.sab_Tips = AbilityBar(card.gameObject);
		card.sab_Health = AbilityBar(card.gameObject);
		card.ren_StaffIcon = card.gameObject.AddComponent<Renderer>();
		card.ren_SelectionBg = new GameObject("bg").AddComponent<Renderer>();
		card.tm_StaffLv = new GameObject("lv").AddComponent<TextMesh>();
		card.tm_StaffName = new GameObject("name").AddComponent<TextMesh>();
		card.gameObject.SetActive(true);

		card.initStaffBtn(trained);
		Assert.Same(card.sab_Speed.fillMat, card.sab_Speed.abilityDisplay[2].sharedMaterial);
		card.initStaffBtn(fresh);

		foreach (Renderer pip in card.sab_Speed.abilityDisplay)
		{
			Assert.Same(card.sab_Speed.blankMat, pip.sharedMaterial);
		}
	}

	//============================================================================
	//	Quests
	//============================================================================

	[Fact]
	public void QuestSystemReadsTheQuestInfosAtItsDefaultPath()
	{
		QuestSystem quests = Make<QuestSystem>("QuestSystem");
		quests.activeQuestGroups = QuestGroups();
		quests.gameObject.SetActive(true);

		Assert.Equal("COOK_DISH_1", QuestSystem.QuestInfos["COOK_DISH_1"].ID);
		Assert.True(QuestSystem.GetActiveQuests().ContainsKey("COOK_DISH_1"));
		Assert.True(File.Exists(CrossPlatformManager.DocumentRoot() + quests.saveFileName));
	}

	//============================================================================
	//	Slip 19: the recipe book's preparation time
	//============================================================================

	[Fact]
	public void PreparationTimeInHoursRoundsUp()
	{
		Assert.Equal("2\nHours", TimeUtils.GetTimeString(5400));
		Assert.Equal("1\nHour", TimeUtils.GetTimeString(3600));
	}

	//============================================================================
	//	Scene pieces and data
	//============================================================================

	static StaffData StaffManagerData(string staffID)
	{
		StaffData[] all = GameSerializer.DeserializeObject2<StaffData[]>(((TextAsset)Resources.Load("XML/StaffData")).text);
		return Array.Find(all, sd => sd.staffID == staffID);
	}

	static StaffAbilityBar AbilityBar(GameObject card)
	{
		GameObject go = new GameObject("abilityBar");
		go.transform.parent = card.transform;
		StaffAbilityBar bar = go.AddComponent<StaffAbilityBar>();
		bar.fillMat = (Material)Resources.Load("UI/Materials/fillMat", typeof(Material));
		bar.readyFillMat = (Material)Resources.Load("UI/Materials/readyFillMat", typeof(Material));
		bar.blankMat = (Material)Resources.Load("UI/Materials/blankMat", typeof(Material));
		bar.abilityDisplay = new Renderer[5];
		for (int i = 0; i < bar.abilityDisplay.Length; i++)
		{
			bar.abilityDisplay[i] = new GameObject("pip" + i).AddComponent<Renderer>();
		}
		return bar;
	}

	/// <summary>
	/// The quest dialog's three slots, as the scene sets QuestSystem.activeQuestGroups.
	/// </summary>
	static QuestGroup[] QuestGroups()
	{
		return new QuestGroup[]
		{
			new QuestGroup { ID = "Shop", questTypes = new List<string> { "Cooking", "Buying" } },
			new QuestGroup { ID = "Staff", questTypes = new List<string> { "Staff", "Staff2", "Staff3" } },
			new QuestGroup { ID = "Goal", questTypes = new List<string> { "Goal", "Misc" } },
		};
	}
}
