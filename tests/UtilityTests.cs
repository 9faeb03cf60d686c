using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the save, sync, timer and text jobs rest on, through the game's utility classes.
/// </summary>
public class UtilityTests : GameTest
{
	private const string Xml = "<PlayerData><ID>abc</ID><playerLevel>7</playerLevel></PlayerData>";

	[Fact]
	public void LegacySaveFile_RoundTripsEncrypted()
	{
		// The legacy format: the whole file is the encrypted XML, written with a line break.
		string path = CrossPlatformManager.DocumentRoot() + "legacy.xml";
		File.WriteAllText(path, SecurityUtils.Encrypt(Xml) + "\n");

		string onDisk = File.ReadAllText(path);
		Assert.DoesNotContain("PlayerData", onDisk);
		Assert.Equal(Xml, SecurityUtils.Decrypt(onDisk));
	}

	[Fact]
	public void TamperedOrForeignSaveText_DecryptsToEmpty()
	{
		// ServerSyncController abandons an upload when Decrypt answers string.Empty.
		string data = SecurityUtils.Encrypt(Xml);
		int i = data.Length / 2;
		string tampered = data.Substring(0, i) + (data[i] == 'A' ? 'B' : 'A') + data.Substring(i + 1);

		Assert.Equal(string.Empty, SecurityUtils.Decrypt(tampered));
		Assert.Equal(string.Empty, SecurityUtils.Decrypt(Xml));
		Assert.Equal(string.Empty, SecurityUtils.Decrypt(string.Empty));
	}

	[Fact]
	public void ServerReply_ReadAsFlatDictionary_NullWhenUnreadable()
	{
		Dictionary<string, string> reply = JsonSerializer.ToDictionary(
			"{\"result\":\"success\",\"data\":\"<VersionedSave><version>3</version></VersionedSave>\",\"count\":12}");
		Assert.Equal("success", reply["result"]);
		Assert.Equal("<VersionedSave><version>3</version></VersionedSave>", reply["data"]);
		Assert.Equal("12", reply["count"]);

		Assert.Null(JsonSerializer.ToDictionary("<html>502 Bad Gateway</html>"));
		Assert.Null(JsonSerializer.ToDictionary(string.Empty));
	}

	[Fact]
	public void Timer_RemainingTimeRunsDownAndGoesNegative()
	{
		System.DateTime due = TimeManager.GetTargetDateTime(60);
		float first = TimeManager.GetRemainingTime(due);
		Thread.Sleep(50);
		float later = TimeManager.GetRemainingTime(due);

		Assert.InRange(first, 59f, 60f);
		Assert.True(later < first);
		Assert.InRange(TimeManager.GetRemainingTime(TimeManager.GetTargetDateTime(-30)), -31f, -29f);
	}

	[Fact]
	public void ToastText_WrapsWithinLineLength()
	{
		string wrapped = LocalizedTextUtils.WordWrap("Your dish is ready to serve now\nSee you", 12);
		Assert.Equal("Your dish is\nready to\nserve now\nSee you", wrapped);
		Assert.Equal(4, LocalizedTextUtils.GetWordWrapLine("Your dish is ready to serve now\nSee you", 12));

		// Text without spaces is cut at the line length.
		Assert.Equal("abcde\nfghij\nk", LocalizedTextUtils.WordWrap("abcdefghijk", 5));
	}

	[Fact]
	public void Reminder_ReachesAndroidStatusBar()
	{
		Application.platform = RuntimePlatform.Android;
		// UtilsAndroid finds its plug-in once per process; an earlier test may have touched it
		// off Android.
		FieldInfo plugin = typeof(UtilsAndroid).GetField("_plugin", BindingFlags.NonPublic | BindingFlags.Static);
		if (plugin.GetValue(null) == null)
		{
			plugin.SetValue(null, new AndroidJavaClass("com.dratero.UtilsAndroid").CallStatic<AndroidJavaObject>("instance"));
		}
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			NotificationController.ScheduleLocalNotification(125, "Cafe", "Dish ready: Pie", "OK", "ProductNotification");
			NotificationController.CancelAllLocalNotifications();
		}
		finally
		{
			Console.SetOut(stdout);
		}

		Assert.Contains("showStatusBarNotification(Cafe, Dish ready: Pie, 125, ProductNotification)", log.ToString());
		Assert.Contains("stopAllStatusBarNotifications()", log.ToString());
	}
}
