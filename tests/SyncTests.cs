/*
 * Runs the game's save and sync code against a real HTTP server process on the loopback interface.
 * GameServerProcess starts the server built from stubs/GameServer on a free port and reads or
 * writes its values with the same form-encoded JSON the game posts. SyncTests points the
 * ServerSyncController, scene components and buttons at that URL. Saves are built and read back in
 * the shape the game writes, a VersionedSave wrapper around encrypted XML, so tests can plant
 * online copies, tamper with files on disk and check what ends up on either side. Because
 * ServerSyncController keeps its state in statics, each test resets them on construction and again
 * on disposal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// The game server stand-in (stubs/GameServer) run as its own process on a free loopback port,
/// with a fresh memory for each test. The test reads and writes its values with the game's protocol.
/// </summary>
public sealed class GameServerProcess : IDisposable
{
	/// <summary>
	/// The server's api.php address on the chosen port, set only once the process reports that it
	/// is listening.
	/// </summary>
	public readonly string url;
	readonly Process process;
	/// <summary>
	/// One HttpClient shared by every instance and call.
	/// </summary>
	static readonly HttpClient client = new HttpClient();

	public GameServerProcess()
	{
		// Binding to port 0 lets the OS pick a free port; the probe is stopped at once so the
		// server process can bind the same number.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// built beside the tests, in the same configuration (tests/bin/<config>/net10.0/)
		string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
		string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/GameServer/bin", config, "net10.0/GameServer.dll"));
		// The port is the only argument after the quoted DLL path.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port);
		start.RedirectStandardOutput = true;
		start.UseShellExecute = false;
		process = Process.Start(start);
		ManualResetEventSlim listening = new ManualResetEventSlim();
		// Attached before BeginOutputReadLine so no line is missed; null Data marks the end of
		// output, and the first line containing "listening" releases the wait.
		process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("listening")) listening.Set(); };
		process.BeginOutputReadLine();
		// Start-up gets up to 20 seconds; a process that never prints the line fails the test
		// here.
		Assert.True(listening.Wait(20000), "the game server stand-in starts");
		url = "http://127.0.0.1:" + port + "/api.php";
	}

	public string Call(string method, string udid, string appid, string key, string value = null)
	{
		// The data field is a JSON object of udid, appid, ver "1", key and, only when given,
		// value. For example Call("getvalue", "u", "a", "k") sends
		// {"udid":"u","appid":"a","ver":"1","key":"k"} beside method=getvalue, and the reply body
		// is returned as text after blocking on both async calls.
		string data = "{\"udid\":\"" + udid + "\",\"appid\":\"" + appid + "\",\"ver\":\"1\",\"key\":\"" + key + "\"" + (value == null ? "" : ",\"value\":\"" + value + "\"") + "}";
		FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "method", method }, { "data", data } });
		return client.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
	}

	public void Set(string udid, string appid, string key, string value)
	{
		// A write counts as done only if the reply contains "success"; anything else fails the
		// test.
		Assert.Contains("success", Call("setvalue", udid, appid, key, value));
	}

	/// <summary>The stored value, null when there is none.</summary>
	public string Get(string udid, string appid, string key)
	{
		Dictionary<string, string> reply = JsonSerializer.ToDictionary(Call("getvalue", udid, appid, key));
		// The data entry is read only when result is "success", so any other answer gives null
		// rather than an error.
		return reply["result"] == "success" ? reply["data"] : null;
	}

	public void Dispose()
	{
		// Waiting for exit keeps the killed process, with its port and memory, from carrying into
		// the next test.
		process.Kill();
		process.WaitForExit();
	}
}

/// <summary>
/// Saves and the jobs that sync through the game server: cloud save, neighbour visits, likes and the
/// sister game's save transfer.
/// </summary>
public class SyncTests : StoreSceneTest
{
	/// <summary>
	/// Null unless the test calls StartServer; Dispose checks for that.
	/// </summary>
	protected GameServerProcess server;

	public SyncTests()
	{
		// Together with the flag below, this makes each test start as a fresh launch of the game.
		ResetSyncStatics();
		GameData.IsInited = false;
	}

	public override void Dispose()
	{
		// The base class is disposed first, then the statics are cleared again so nothing leaks
		// into the next test, and only then is the server process stopped.
		base.Dispose();
		ResetSyncStatics();
		server?.Dispose();
		// as a fresh process has it
		Initialization.IsFirstTimePlayer = false;
	}

	/// <summary>
	/// ServerSyncController keeps its state in statics for the whole run (the game never resets
	/// them); a test starts as a fresh run of the program does.
	/// </summary>
	static void ResetSyncStatics()
	{
		Type t = typeof(ServerSyncController);
		ServerSyncController.LocalSaves.Clear();
		ServerSyncController.OnlineSaves.Clear();
		ServerSyncController.NeighbourSaves.Clear();
		ServerSyncController.FilesSavedOnline.Clear();
		ServerSyncController.IsUDIDRegistratedToServer = false;
		ServerSyncController.TotalNeighbourProgress = 0f;
		// The private status fields are reached by reflection and set back to NotStarted.
		foreach (string f in new[] { "_InitialSaveCheckStatus", "_NeighbourLoadSaveStatus", "_GetNeighbourUDIDStatus" })
		{
			t.GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ServerSyncController.ServerCheckStatus.NotStarted);
		}
		t.GetField("_IsRegisteringUDID", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// Setting the fields behind these events to null removes every handler earlier tests
		// added, such as SyncOnce's completion lambda.
		foreach (string e in new[] { "OnCheckToStartSyncCompleted", "OnOnlineSavesCheckCompleted", "OnNeigbourSavesFetchCompleted", "OnNeighbourUDIDFetchCompleted" })
		{
			t.GetField(e, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		// The owner type goes back to Player and neighbour rewards are marked as not made, both of
		// which tests change.
		GameData.StoreOwnerType = ShopOwnerType.Player;
		GenOfflineRewardSystem.DidGenNeighbourRewards = false;
	}

	/// <summary>
	/// The device id and bundle id the game itself sends, so values set under them are the ones the
	/// game reads.
	/// </summary>
	protected static string Udid { get { return CrossPlatformManager.GetUDID(); } }
	protected static string AppID { get { return CurrentPlatformSetting.bundleID; } }

	protected void StartServer()
	{
		server = new GameServerProcess();
	}

	/// <summary>The persistent ServerSyncController of scene "initialization", pointed at the stand-in.</summary>
	protected ServerSyncController SyncController()
	{
		ServerSyncController sync = Make<ServerSyncController>("ServerSyncController");
		// Without a started server, a loopback URL on port 9 gives the controller an address;
		// serverAPI is set before the object is activated so whatever runs on activation uses it.
		sync.serverAPI = server != null ? server.url : "http://127.0.0.1:9/api.php";
		sync.gameObject.SetActive(true);
		return sync;
	}

	/// <summary>The first online check, as at start-up; answers when every save has been compared.</summary>
	protected void SyncOnce()
	{
		bool done = false;
		// Subscribed before CheckToStartSync so a completion raised inside that call is not
		// missed.
		ServerSyncController.OnOnlineSavesCheckCompleted += () => done = true;
		ServerSyncController.CheckToStartSync();
		// The comparison of all saves gets up to 200 frames.
		Assert.True(PlayerLoop.RunUntil(() => done, 200), "the online saves are compared");
	}

	/// <summary>A save file's text as the game writes it: a VersionedSave holding the encrypted XML.</summary>
	protected static string VersionedSaveText<T>(T obj, int version)
	{
		// For example a PlayerData with version 5 gives
		// <VersionedSave><version>5</version><data>…</data></VersionedSave>, with the player's XML
		// encrypted inside data.
		return Xml(new VersionedSave { version = version, data = SecurityUtils.Encrypt(Xml(obj)) });
	}

	static string Xml<T>(T obj)
	{
		// An empty namespace pair and no XML declaration give bare elements, the shape the game's
		// files start with, as the first disk test checks.
		XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
		ns.Add("", "");
		StringWriter sw = new StringWriter();
		using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
		{
			new XmlSerializer(typeof(T)).Serialize(w, obj, ns);
		}
		return sw.ToString();
	}

	/// <summary>A save read back from a VersionedSave text (file or server value).</summary>
	protected static T Open<T>(string versionedSaveText)
	{
		// The inverse of VersionedSaveText: unwrap, decrypt the data, then deserialize it as T.
		return GameSerializer.DeserializeObject2<T>(SecurityUtils.Decrypt(GameSerializer.DeserializeObject2<VersionedSave>(versionedSaveText).data));
	}

	protected static string SaveFile(string name)
	{
		return File.ReadAllText(CrossPlatformManager.DocumentRoot() + name);
	}

	/// <summary>
	/// Keeps the file's version but puts an "x" before the encrypted data, so the wrapper still
	/// parses and only its content is changed.
	/// </summary>
	static void Tamper(string name)
	{
		VersionedSave save = GameSerializer.DeserializeObject<VersionedSave>(CrossPlatformManager.DocumentRoot() + name);
		File.WriteAllText(CrossPlatformManager.DocumentRoot() + name, Xml(new VersionedSave { version = save.version, data = "x" + save.data }));
	}

	//============================================================================
	//	Saves on disk
	//============================================================================

	[Fact]
	public void VersionedSaveIsEncryptedOnDiskAndReadBackWithItsDictionary()
	{
		// Saved twice, 2 then 3, so the second save has an earlier one to back up.
		SerializableDictionary<string, int> stored = new SerializableDictionary<string, int>();
		stored["3_52_0"] = 2;
		GameSerializer.SerializeObject(stored, CrossPlatformManager.DocumentRoot() + "InventoryStoreDatas_versioned.xml", true);
		stored["3_52_0"] = 3;
		GameSerializer.SerializeObject(stored, CrossPlatformManager.DocumentRoot() + "InventoryStoreDatas_versioned.xml", true);

		string text = SaveFile("InventoryStoreDatas_versioned.xml");
		// Version 1 wrapper with no declaration or namespaces, and the key does not appear in
		// clear text.
		Assert.StartsWith("<VersionedSave><version>1</version><data>", text);
		Assert.DoesNotContain("3_52_0", text);
		// GetInstanceFromVersionedSave unwraps and decrypts to the latest value.
		Assert.Equal(3, ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, int>>("InventoryStoreDatas_versioned.xml")["3_52_0"]);
		// the previous save is kept as the backup
		Assert.Equal(2, Open<SerializableDictionary<string, int>>(SaveFile("InventoryStoreDatas_versioned.xml_backup"))["3_52_0"]);
	}

	[Fact]
	public void TamperedPlayerSaveIsRebuiltFromTheDefaultsAndMarkedCorrupt()
	{
		GameData.Init(ShopOwnerType.Player);
		// The value 777 marks the saved data so its loss can be seen after the reload.
		GameData.CurrentPlayerData.basicCoins = 777;
		GameData.SavePlayerData();
		Tamper("playerData_versioned.xml");

		GameData.Init(ShopOwnerType.Player);

		Assert.True(GameData.IsInited);
		Assert.True(GameData.IsCriticalDataCorrupted);
		Assert.NotEqual(777, GameData.CurrentPlayerData.basicCoins);
		// Rebuilt from defaults, the player still carries this device's id.
		Assert.Equal(Udid, GameData.CurrentPlayerData.ID);
		// marked dirty, so that any online copy is newer
		Assert.Equal(-100, GameSerializer.DeserializeObject<VersionedSave>(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml").version);
	}

	[Fact]
	public void TamperedTimedRewardSaveStartsAnEmptyList()
	{
		GameData.Init(ShopOwnerType.Player);
		Tamper("TimedRewardDatas_versioned.xml");

		GameData.Init(ShopOwnerType.Player);

		// The list is empty both in memory and in the file written back.
		Assert.Empty(GameData.TimedRewardDatas);
		Assert.Empty(ServerSyncController.GetInstanceFromVersionedSave<List<TimedReward>>("TimedRewardDatas_versioned.xml"));
	}

	[Fact]
	public void TamperedPickableSaveIsRebuiltAfterANeighbourVisitMadeRewards()
	{
		GameData.Init(ShopOwnerType.Player);
		// rewards made in a neighbour's shop, as GenOfflineRewardSystem marks them
		GenOfflineRewardSystem.UpdateVisitNeigbourTime();
		Tamper("PickableDatas_versioned.xml");

		GameData.Init(ShopOwnerType.Player);

		Assert.True(GameData.IsInited);
		// Init completes and leaves a pickable save that reads back.
		Assert.NotNull(ServerSyncController.GetInstanceFromVersionedSave<PickableData>("PickableDatas_versioned.xml"));
	}

	[Fact]
	public void TamperedChallengeNewsSaveFallsBackToTheLegacyFile()
	{
		GameData.Init(ShopOwnerType.Player);
		ChallengeNewsRewardData legacy = new ChallengeNewsRewardData();
		legacy.michelinNews = new SerializableDictionary<int, bool>();
		legacy.michelinNews[2] = true;
		// The legacy file holds the encrypted XML directly, without a VersionedSave wrapper.
		File.WriteAllText(CrossPlatformManager.DocumentRoot() + "ChallengeNewsRewardData.xml", SecurityUtils.Encrypt(Xml(legacy)));
		Tamper("ChallengeNewsRewardData_versioned.xml");

		GameData.Init(ShopOwnerType.Player);

		Assert.True(GameData.IsCriticalDataCorrupted);
		// Although the versioned file failed, the entry from the legacy file is loaded.
		Assert.True(GameData.ChallengeNewsRewardDatas.michelinNews[2]);
	}

	//============================================================================
	//	Cloud save
	//============================================================================

	protected static PlayerData DefaultPlayer()
	{
		// The defaults shipped in Resources/XML, the same data a new player starts from.
		return GameSerializer.DeserializeObject2<PlayerData>(((TextAsset)Resources.Load("XML/DefaultPlayerData", typeof(TextAsset))).text);
	}

	[Fact]
	public void StartTakesTheNewerOnlineSaveAndAChangedSaveIsUploaded()
	{
		StartServer();
		GameData.Init(ShopOwnerType.Player);
		// another device of this player uploaded a newer save
		PlayerData online = DefaultPlayer();
		// The coin count marks the online copy so its arrival can be seen locally.
		online.basicCoins = 4321;
		server.Set(Udid, AppID, "playerData_versioned.xml", VersionedSaveText(online, 5));

		// Builds the first scene against the server and runs it until it loads "story", for at
		// most 100 frames.
		Boot.InitializationScene.Build(server.url);
		Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "story", 100), "the game is entered after the sync");

		Assert.Equal(4321, GameData.CurrentPlayerData.basicCoins);
		// The local file now carries the online version number.
		Assert.Equal(5, GameSerializer.DeserializeObject<VersionedSave>(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml").version);
		// OptionsData has not been uploaded yet.
		Assert.Null(server.Get(Udid, AppID, "OptionsData_versioned.xml"));

		GameData.OptionsDatas.canBGM = false;
		GameData.SaveOptionsData();
		// One frame is enough for the changed save to reach the server.
		PlayerLoop.RunFrame();
		// Trim drops surrounding whitespace; the online value is the file's own text.
		Assert.Equal(SaveFile("OptionsData_versioned.xml").Trim(), server.Get(Udid, AppID, "OptionsData_versioned.xml"));
		Assert.False(Open<OptionsData>(server.Get(Udid, AppID, "OptionsData_versioned.xml")).canBGM);
		Assert.Empty(PlayerLoop.exceptions);
	}

	/// <summary>Scene "syncWithServerSaving" as SyncWithServerAndLoadStore's inspector fields name it.</summary>
	protected static SyncWithServerAndLoadStore SyncScene()
	{
		// The fields the script reads are filled with bare objects: a car transform, a loading
		// TextMesh and a quit button collider whose QuitLoadStoreButton holds a loading screen
		// object.
		SyncWithServerAndLoadStore scene = Make<SyncWithServerAndLoadStore>("SyncWithServerAndLoadStore");
		scene.car = new GameObject("car").transform;
		scene.car.localPosition = new Vector3(4f, 0f, 0f);
		scene.tm_loadingText = new GameObject("tm_loadingText").AddComponent<TextMesh>();
		GameObject quit = new GameObject("btn_quitLoadStore");
		scene.btn_quitLoadStore = quit.AddComponent<BoxCollider>();
		quit.AddComponent<QuitLoadStoreButton>().loadingScreen = new GameObject("loadingScreen");
		// Activated last, once every field is set.
		scene.gameObject.SetActive(true);
		return scene;
	}

	/// <summary>
	/// The store scene, opened with the first scene's ServerSyncController pointed at the stand-in;
	/// the sync scene is built when the game loads it.
	/// </summary>
	protected void OpenStore(bool waitForProps = true)
	{
		scene.Open();
		// Captured after scene.Open(), so requests for any other scene still go to the builder in
		// place once the store is open.
		Action<string> storeBuilder = Application.sceneBuilder;
		Application.sceneBuilder = name =>
		{
			if (name == "syncWithServerSaving")
			{
				SyncScene();
			}
			else
			{
				storeBuilder(name);
			}
		};
		// With waitForProps false this passes at once; otherwise it waits up to 100 frames for the
		// store to exist and to have all its props, scene.store being tested through Unity's
		// object-to-bool conversion.
		Assert.True(!waitForProps || PlayerLoop.RunUntil(() => scene.store && scene.store.areAllPropsGenerated, 100));
	}

	[Fact]
	public void UnreadablePlayerSaveMakesTheStoreTakeTheOnlineCopy()
	{
		StartServer();
		SyncController();
		GameData.Init(ShopOwnerType.Player);
		SyncOnce();
		GameData.CurrentPlayerData.playerName = "Cafe";
		GameData.CurrentPlayerData.basicCoins = 900;
		GameData.SavePlayerData();
		// The frame after SavePlayerData lets the 900 coins reach the server before the local copy
		// is damaged.
		PlayerLoop.RunFrame();
		Tamper("playerData_versioned.xml");
		scene = new StoreScene();
		// Only the local copy was damaged, and the corrupt flag is already set before the store
		// opens.
		Assert.True(GameData.IsCriticalDataCorrupted);

		OpenStore(false);
		// The store reopens for the player after the sync scene has replaced the broken save with
		// the online one.
		Assert.True(Reopened(ShopOwnerType.Player), "the store is loaded after the sync");

		Assert.False(GameData.IsCriticalDataCorrupted);
		Assert.Equal(900, GameData.CurrentPlayerData.basicCoins);
		// The HUD's coin text shows the restored value.
		Assert.Equal("900", scene.gameView.tm_basicCoins.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Neighbours
	//============================================================================

	protected const string NeighbourUdid = "neighbour-udid";

	/// <summary>A neighbour's saves and its registry slots, as the neighbour's own game uploaded them.</summary>
	protected void NeighbourOnline(string shopName, int likes)
	{
		PlayerData player = DefaultPlayer();
		player.ID = NeighbourUdid;
		player.playerName = shopName;
		player.numBeingLikes = likes;
		// The four saves are uploaded under the neighbour's udid; its shop holds one host table at
		// (2, 3).
		server.Set(NeighbourUdid, AppID, "playerData_versioned.xml", VersionedSaveText(player, 3));
		server.Set(NeighbourUdid, AppID, "StaffSaveDatas_versioned.xml", VersionedSaveText(new SerializableDictionary<string, StaffSaveData>(), 1));
		server.Set(NeighbourUdid, AppID, "storeData_versioned.xml", VersionedSaveText(Shop(Parking("0", "2_0", 2, 3)), 1));
		server.Set(NeighbourUdid, AppID, "interactiveEvent_versioned.xml", VersionedSaveText(new InteractiveEventSaveData(), 1));
		// Every registry slot from 0 to 70 names this neighbour, so whichever of the 71 slots is
		// read leads to it.
		for (int i = 0; i <= 70; i++)
		{
			server.Set("NeighbourShop", AppID, "NeighbourShop" + i, NeighbourUdid);
		}
	}

	[Fact]
	public void NeighbourVisitedFromTheHudIsLikedAndTheLikeReachesItAfterGoingHome()
	{
		StartServer();
		// the registry is read under this game's own app id
		SyncController().additionalNeighbourAPPID = string.Empty;
		scene = new StoreScene();
		SyncOnce();
		// The neighbour is uploaded after SyncOnce, so that first check compares only the player's
		// own saves.
		NeighbourOnline("Bistro", 4);
		OpenStore();

		Tap(scene.gameView.neighbourBtn);
		Assert.True(Reopened(ShopOwnerType.Neighbour), "the neighbour's store opens");
		Assert.Equal("Bistro", GameData.CurrentPlayerData.playerName);
		// The neighbour's saved shop is the one opened.
		Assert.Single(scene.store.hostTables);

		// the like button of the neighbour's shop
		LikeButton like = Make<LikeButton>("LikeButton");
		like.r_Like = new GameObject("r_Like").AddComponent<Renderer>();
		like.gameObject.AddComponent<Renderer>();
		like.gameObject.AddComponent<BoxCollider>();
		like.gameObject.SetActive(true);
		Tap(like.gameObject);
		// A like disables the button's collider, so a second like cannot be given.
		Assert.False(like.collider.enabled);

		Tap(scene.gameView.homeBtn);
		Assert.True(Reopened(ShopOwnerType.Player), "home again");
		// Two frames after returning home let the like be sent.
		PlayerLoop.RunFrames(2);
		Assert.Equal("Cafe", GameData.CurrentPlayerData.playerName);
		// The neighbour had 4 likes, and the one given here makes 5 on its own key; nothing is
		// written under the player's udid.
		Assert.Equal("5", server.Get(NeighbourUdid, AppID, "NumLikes"));
		Assert.Null(server.Get(Udid, AppID, "NumLikes"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void QuitButtonCancelsTheNeighbourLoadAndGoesHome()
	{
		StartServer();
		SyncController();
		GameData.Init(ShopOwnerType.Player);
		SyncOnce();
		NeighbourOnline("Bistro", 4);

		// as GameController.VisitNeighbourStore(appID, udid) leaves the store
		SyncWithServerAndLoadStore.LoadShopType = ShopOwnerType.Neighbour;
		SyncWithServerAndLoadStore.NeighbourUDID = NeighbourUdid;
		SyncWithServerAndLoadStore.NeighbourAPPID = AppID;
		// Only the sync scene is built; any other scene name does nothing here.
		Application.sceneBuilder = name => { if (name == "syncWithServerSaving") SyncScene(); };
		LoadScene.LoadLevel("syncWithServerSaving", false, false);
		// Up to 2 frames for the sync scene to load, so its quit button exists.
		PlayerLoop.RunUntil(() => Application.loadedLevelName == "syncWithServerSaving", 2);
		// FingerEnd on the quit button, as a lifted finger sends it.
		GameObject.Find("btn_quitLoadStore").SendMessage("FingerEnd", new FingerTouch());
		PlayerLoop.RunFrames(5);

		Assert.Equal("store", Application.loadedLevelName);
		Assert.True(GameData.IsCurrentPlayerShop());
		// Quitting leaves the neighbour load status Completed rather than still running.
		Assert.Equal(ServerSyncController.ServerCheckStatus.Completed, ServerSyncController.GetNeighbourLoadSaveStatus());
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void EmptyNeighbourSlotAnswersFailureAndNoVisitStarts()
	{
		StartServer();
		SyncController();
		GameData.Init(ShopOwnerType.Player);
		SyncOnce();
		// Null until the event fires, so Assert.False below also fails if no answer came.
		bool? found = null;
		ServerSyncController.OnNeighbourUDIDFetchCompleted += b => found = b;

		ServerSyncController.LoadRandomNeighbour();
		PlayerLoop.RunFrames(3);

		// No registry slot was set, so the fetch answers false and the game stays in scene
		// initialization as the player's own shop.
		Assert.False(found);
		Assert.Equal("initialization", Application.loadedLevelName);
		Assert.True(GameData.IsCurrentPlayerShop());
	}

	/// <summary>A server answering every request with the same text (a reply the stand-in never gives).</summary>
	sealed class FixedReplyServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string url;

		public FixedReplyServer(string reply)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			// A free port is found as in GameServerProcess; the URL ends in "/" as HttpListener
			// prefixes require.
			url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(url);
			listener.Start();
			// Every request gets the same UTF-8 body.
			byte[] body = System.Text.Encoding.UTF8.GetBytes(reply);
			// A background thread does not keep the test process alive; Close in Dispose makes
			// GetContext throw, and the empty catch ends the loop.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext c = listener.GetContext();
						c.Response.OutputStream.Write(body, 0, body.Length);
						c.Response.Close();
					}
				}
				catch (Exception)
				{
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}

	[Fact]
	public void NeighbourReplyWithAnUnknownResultCountsAsAFailedFile()
	{
		// Every reply is {"result":"busy"}, which is neither "success" nor any other answer the
		// server process gives.
		using (FixedReplyServer busy = new FixedReplyServer("{\"result\":\"busy\"}"))
		{
			SyncController().serverAPI = busy.url;
			GameData.Init(ShopOwnerType.Player);
			SyncOnce();
			bool? fetched = null;
			ServerSyncController.OnNeigbourSavesFetchCompleted += b => fetched = b;

			ServerSyncController.CheckToLoadNeighbour(AppID, NeighbourUdid);
			PlayerLoop.RunFrames(5);

			Assert.False(fetched);
			// The neighbour's player save entry holds null.
			Assert.Null(ServerSyncController.NeighbourSaves["playerData_versioned.xml"]);
		}
	}

	//============================================================================
	//	Likes and the network status icon
	//============================================================================

	[Theory]
	[InlineData(0)]
	[InlineData(1)]	// one like from an earlier sync not claimed yet
	public void LikesGivenByOthersAreFetchedAndClaimedAsPremiumCoinsOnTheFloor(int unclaimed)
	{
		StartServer();
		scene = new StoreScene();
		// Two likes known locally and 5 on the server, so 3 are new.
		GameData.CurrentPlayerData.numBeingLikes = 2;
		GameData.CurrentPlayerData.numLikesToClaim = unclaimed;
		server.Set(Udid, AppID, "NumLikes", "5");
		bool firstTime = false;
		LikedButton.OnFirstTimeLiked += () => firstTime = true;
		OpenStore();

		// the HUD's liked button wakes in the own shop and asks the server
		LikedButton liked = Make<LikedButton>("LikedButton");
		liked.serverAPI = server.url;
		liked.tm_numLikes = new GameObject("tm_numLikes").AddComponent<TextMesh>();
		liked.r_Likes = new GameObject("r_Likes").AddComponent<Renderer>();
		liked.gameObject.AddComponent<Renderer>();
		liked.gameObject.SetActive(true);
		// The text shows the local count at once and the server's count after one frame.
		Assert.Equal("2", liked.tm_numLikes.text);
		PlayerLoop.RunFrame();
		Assert.Equal("5", liked.tm_numLikes.text);
		// The player already had likes, so the first-like event does not fire.
		Assert.False(firstTime);
		// The 3 new likes are added to any unclaimed ones and saved: 3 with none waiting, 4 with
		// one.
		Assert.Equal(3 + unclaimed, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").numLikesToClaim);

		Tap(liked.gameObject);
		PlayerLoop.RunFrames(5);
		CoinsReward[] coins = scene.offlineRewards.GetComponentsInChildren<CoinsReward>();
		// One premium-coin reward per like to claim, spawned under offlineRewards.
		Assert.Equal(3 + unclaimed, coins.Length);
		Assert.All(coins, c => Assert.Equal(CurrencyType.PremiumCoin, c.currencyType));
		Assert.Equal(0, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").numLikesToClaim);
		// A second tap finds nothing left to claim, so no more rewards appear.
		Tap(liked.gameObject);
		PlayerLoop.RunFrames(5);
		Assert.Equal(3 + unclaimed, scene.offlineRewards.GetComponentsInChildren<CoinsReward>().Length);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	The sister game's save transfer
	//============================================================================

	/// <summary>
	/// Fetching the sister game's saves runs only in one other store build (the bundle id in
	/// ConvertPetCafeSaveToDinerCity); the saves that fetch leaves are handed over as it leaves them.
	/// </summary>
	[Fact]
	public void SisterGameSavesAreValuedAndPaidAsABonus()
	{
		scene = new StoreScene();
		PlayerData sister = DefaultPlayer();
		sister.basicCoins = 1000;
		sister.premiumCoins = 10;
		StoreData sisterShop = new StoreData();
		sisterShop.numCols = 9;
		// One placed table, item "1_0" of category "0".
		sisterShop.parkingItemDatas.Add(new ParkingItemData { categoryIndex = "0", itemIndex = "1_0" });
		SerializableDictionary<string, int> stored = new SerializableDictionary<string, int>();
		// One host table in storage.
		stored["0_2_0"] = 1;
		// The fetched saves are put straight into the converter's static dictionary, each wrapped
		// as version 7.
		Dictionary<string, VersionedSave> fetched = ConvertPetCafeSaveToDinerCity.PetCafeVersionedSaves;
		fetched.Clear();
		fetched["playerData_versioned.xml"] = GameSerializer.DeserializeObject2<VersionedSave>(VersionedSaveText(sister, 7));
		fetched["storeData_versioned.xml"] = GameSerializer.DeserializeObject2<VersionedSave>(VersionedSaveText(sisterShop, 7));
		fetched["InventoryStoreDatas_versioned.xml"] = GameSerializer.DeserializeObject2<VersionedSave>(VersionedSaveText(stored, 7));
		fetched["StaffSaveDatas_versioned.xml"] = GameSerializer.DeserializeObject2<VersionedSave>(VersionedSaveText(new SerializableDictionary<string, StaffSaveData>(), 7));
		OpenStore();
		// The value converter is created after the store has opened.
		new GameObject("PetCafeSaveMarketValueConverter").AddComponent<PetCafeSaveMarketValueConverter>();
		int coins = GameData.CurrentPlayerData.basicCoins, premium = GameData.CurrentPlayerData.premiumCoins;

		PetCafeSaveMarketValueConverter.GetPetCafeBonus();
		PlayerLoop.RunFrames(3);
		// (table 100 + stored host table 200 + 1000 coins) x 0.6; 10 premium coins x 0.6
		Assert.Equal(coins + 780, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(premium + 6, GameData.CurrentPlayerData.premiumCoins);
		// The conversion is recorded in the saved statistics.
		Assert.True(ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml").isSisterGameSaveConverted);
		Assert.True(Shown(GameDialogPanelType.PetCafeBonusDialog));
		// Emptied so later tests do not see these saves.
		fetched.Clear();
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void NetworkIconShowsWhetherTheServerAnswers()
	{
		StartServer();
		// The icon gets the server URL, both textures and a renderer, and is activated last.
		NetworkStatusIndicator icon = Make<NetworkStatusIndicator>("NetworkStatusIndicator");
		icon.serverURL = server.url;
		icon.t_networkOn = new Texture2D(1, 1, TextureFormat.RGB24, false);
		icon.t_networkOff = new Texture2D(1, 1, TextureFormat.RGB24, false);
		icon.gameObject.AddComponent<Renderer>();
		icon.gameObject.SetActive(true);

		PlayerLoop.RunFrames(2);
		// Within two frames the icon shows the on texture while the server answers.
		Assert.Same(icon.t_networkOn, icon.renderer.material.mainTexture);
		server.Dispose();
		// Setting the field to null keeps Dispose from stopping the server again.
		server = null;
		// Enough frames to cover 30 seconds at PlayerLoop.frameTime, plus two; with a frameTime of
		// 0.02 that is 1500 + 2 = 1502 frames.
		PlayerLoop.RunFrames((int)(30f / PlayerLoop.frameTime) + 2);
		Assert.Same(icon.t_networkOff, icon.renderer.material.mainTexture);
	}
}
