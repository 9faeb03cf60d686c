using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Menu, photo, social, street and camera jobs: the intro comic, the store's pause and resume, the
/// HUD, NPC shops, likes, the Facebook reward, photo mode, options, naming the café, the street and
/// the camera.
/// </summary>
public class SocialTests : GameTest
{
	public SocialTests()
	{
		GameData.Init(ShopOwnerType.Player);
	}

	static void Tap(GameObject button)
	{
		button.SendMessage("FingerBegin", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
		button.SendMessage("FingerEnd", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A prefab as Resources would hold it.</summary>
	static GameObject Prefab(string path)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		Resources.Register(path, go);
		return go;
	}

	//============================================================================
	//	Intro comic (scene "story")
	//============================================================================

	static GameObject ComicButton(ComicController comic, ComicBtnType type)
	{
		ComicBtn btn = new GameObject(type.ToString()).AddComponent<ComicBtn>();
		btn.comicController = comic;
		btn.comicBtnType = type;
		return btn.gameObject;
	}

	[Fact]
	public void ComicIsPagedToItsEndThenTheStoreLoadsWithTheSoundOptionRestored()
	{
		AudioController.GetAudioController().isSoundOn = false;
		ComicController comic = Make<ComicController>("ComicController");
		comic.comicType = new ComicType[3];
		for (int i = 0; i < 3; i++)
		{
			Prefab("comic/page" + i);
			comic.comicType[i] = new ComicType();
			comic.comicType[i].comicPath = "comic/page" + i;
			comic.comicType[i].comicTypeAudio = new List<ComicTypeAudio>();
		}
		GameObject next = ComicButton(comic, ComicBtnType.NextPage);
		GameObject previous = ComicButton(comic, ComicBtnType.PreviousPage);
		comic.nextPageBtn = next;
		comic.previousPageBtn = previous;
		comic.gameObject.SetActive(true);
		PlayerLoop.RunFrame();

		Assert.True(AudioController.IsSoundOn());
		Assert.Equal("page0(Clone)", comic.comicObj.name);
		Assert.False(previous.activeSelf);
		Tap(next);
		Assert.Equal("page1(Clone)", comic.comicObj.name);
		Assert.True(previous.activeSelf);
		Tap(previous);
		Assert.Equal("page0(Clone)", comic.comicObj.name);
		Tap(next);
		Tap(next);
		Assert.Equal(0, PlayerPrefs.GetInt("FinishStory", 0));
		Tap(next);
		PlayerLoop.RunFrame();

		Assert.Equal(1, PlayerPrefs.GetInt("FinishStory", 0));
		Assert.Equal("store", Application.loadedLevelName);
		Assert.False(AudioController.IsSoundOn());
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Street
	//============================================================================

	[Fact]
	public void StreetShowsTheBuildingOfThePlayersLevel()
	{
		Prefab("prefabs/enviroment/Building0_0").AddComponent<BuildingInfo>();
		Prefab("prefabs/enviroment/Building0_1").AddComponent<BuildingInfo>();
		EnviromentSystem street = Make<EnviromentSystem>("EnviromentSystem");
		GameObject plot = new GameObject("GrowPlace0");
		plot.transform.position = new Vector3(10f, 0f, 2f);
		street.growPlace = new[] { plot };
		street.gameObject.SetActive(true);

		EnviromentSystem.InitEnvSystem(3);
		Assert.Equal("Building0_0(Clone)", plot.GetComponentInChildren<BuildingInfo>().name);
		Assert.Equal(new Vector3(10f, 0f, 2f), plot.GetComponentInChildren<BuildingInfo>().transform.position);
		EnviromentSystem.updateEnvByLv(5);
		Assert.Equal(1, plot.transform.childCount);
		Assert.Equal("Building0_1(Clone)", plot.GetComponentInChildren<BuildingInfo>().name);
	}

	[Fact]
	public void StreetWithNoPathUnlockedYetSendsNobody()
	{
		EnviromentMovingObjSystem street = Make<EnviromentMovingObjSystem>("EnviromentMovingObjSystem");
		MovingPath locked = new MovingPath();
		locked.unlockLv = 20;
		locked.movingPath = new GameObject[0];
		street.pplMovingPath = new[] { locked };
		street.carMovingPath = new[] { locked };
		street.instanceGenerator = new GameObject("pedestrians").AddComponent<InstanceGenerator>();
		street.instanceGenerator.p_toBeGenerated = new[] { new GameObject("pedestrian") };
		street.enviromentCarGenerator = new GameObject("cars").AddComponent<EnviromentCarGenerator>();
		street.enviromentCarGenerator.car = new GameObject[0];
		street.gameObject.SetActive(true);

		PlayerLoop.RunFrames(600);

		Assert.Empty(PlayerLoop.exceptions);
		Assert.Equal(0, street.transform.childCount);
	}

	//============================================================================
	//	Camera
	//============================================================================

	[Fact]
	public void OrbitButtonTurnsTheCameraAQuarterOnRelease()
	{
		TouchOrbit orbit = Make<TouchOrbit>("Main Camera");
		orbit.cameraPanAgent = new GameObject("cameraPanAgent").AddComponent<TouchLocalMovement>();
		orbit.gameObject.SetActive(true);
		Btn_TouchOrbitControl rotate = new GameObject("btn_rotateC").AddComponent<Btn_TouchOrbitControl>();
		rotate.touchOrbit = orbit;
		rotate.controlMode = Btn_TouchOrbitControl.ControlMode.RotateC;

		rotate.SendMessage("FingerBegin");
		PlayerLoop.RunFrame();
		Assert.Equal(45f, orbit.transform.eulerAngles.y, 3);
		rotate.SendMessage("FingerEnd");
		PlayerLoop.RunFrame();

		Assert.Equal(135f, orbit.transform.eulerAngles.y, 3);
		Assert.Equal(10f, Vector3.Distance(orbit.transform.position, orbit.cameraPanAgent.transform.position), 3);
	}
}
