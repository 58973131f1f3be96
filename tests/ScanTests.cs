using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;
using ScanService;

// Job 7: the body scan, from the scan button over the Bluetooth room search, the reservation, the
// voice-guided steps and the scan to the model with its six measurements, driven through the host's
// scenes and the in-process service with the commands a person types.
public class ScanTests
{
	const string Email = "a@b.example";
	static readonly string[] Six = { "36.6", "92.8", "75.8", "97.2", "29.1", "56.0" };   // 172 cm, 65 kg

	// A scanners file with these rows ("<id> <name> <session_key>").
	static string Rooms(params string[] rows)
	{
		string path = Path.Combine(Path.GetTempPath(), "rooms-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllLines(path, rows);
		return path;
	}

	// Registered by email with a 172 cm, 65 kg profile, on the main screen.
	static AppRun SignedIn(string rooms, params string[] args)
	{
		var app = new AppRun(new[] { "--timescale", "5", "--scan-seconds", "0.3", "--lang", "en", "--scanners", rooms }.Concat(args).ToArray());
		app.Start();
		app.SignUp(Email, "Ann", 172, 65);
		return app;
	}

	// From the reserved room (step 3) through the voice steps to the countdown (step 5).
	static void ToCountdown(AppRun app)
	{
		app.Do("call UI_ScanFlowControl NextStep", "call UI_ScanFlowControl Step_04_Iam_Ready_3");
		app.Until("Voice 6");
	}

	static Transaction[] Held(AppRun app)
	{
		lock (app.Session.Server.Sync) return app.Session.Server.Transactions.Values.Where(t => t.Username == Email).ToArray();
	}

	static string AssertSix(AppRun app)
	{
		string[] rows = { "01_Neck", "02_Chest", "03_Waist", "05_Hip", "06_UpperArm", "07_Thigh" };
		string screen = null;
		for (int i = 0; i < 6; i++) screen = app.Shows("Measurements/" + rows[i] + "/ValueText: \"" + Six[i] + "\"");
		return screen;
	}

	[Fact]
	public void ScanButtonToTheModelWithSixMeasurementsThenRescan()
	{
		string rooms = Rooms("aLBxW2M NORMEDOR-Demo1 FFF1");
		try
		{
			using var app = SignedIn(rooms);
			app.Do("call MainControl BlutoothCheck");
			app.Until("只有一台掃描機");   // one room: straight on to the room card
			string screen = app.Shows("Rooms/Room1/Name: \"NORMEDOR-Demo1\"");
			Assert.DoesNotContain("Rooms/Room2", screen);
			Assert.Contains("Process1/BtnInitScanner", screen);
			Assert.False(UnityEngine.Object.FindObjectOfType<DregSnapperTofu3>().enabled);

			// The subtitles found again while only the first one is active keep the voice order.
			app.Do("call UI_SubtitleController FirstSetup", "call UI_ScanRoom ClickInitScanner");
			app.Until("reserved NORMEDOR-Demo1 for " + Email);
			app.Shows("Subtitle_02/Text: \"Please put your phone on the phone stand in the scanning room.\"");
			Assert.Contains("BtnVoiceMuted", app.Do("call UI_ScanFlowControl ClickMute", "show"));
			Assert.Contains("Voice 1 (muted)", app.Do("call UI_ScanFlowControl RepeatVoice"));
			app.Do("call UI_ScanFlowControl ClickMute");
			ToCountdown(app);
			app.Shows("Process2/10SecCD: \"");
			app.Until("/start -> 200");
			app.Until("計數器還沒結束");   // the service finished before the roller
			app.Until("wait_finish -> 200");
			// the model from the room's LAN copy and the records refreshed, in either order
			app.UntilAll("GET /lan/", "取得最後一次的掃描檔id", "掃描的模型座標");
			screen = AssertSix(app);
			Assert.DoesNotContain("ScanProgressUI/", screen);

			string tid = Held(app).Single().Tid;
			var flag = JSONNode.LoadFromFile(Path.Combine(app.Data, "Scanflag.scanC"));
			Assert.Equal(tid, (string)flag["m_Transaction_ID"]);
			Assert.Equal("true", (string)flag["Finish"]);
			Assert.True(File.Exists(Path.Combine(app.Data, "TGSModel", tid + ".tgs")));
			var saved = JSONNode.LoadFromFile(Path.Combine(app.Data, "catch_MeasurementData.msd"));
			Assert.Equal("36.6", (string)saved["Value"]["Collar Circumference"]);
			Assert.True(GameObject.Find("Main Camera").transform.localPosition.z < -1000);   // framed on the body
			Assert.True(GameObject.Find("CamAnchor").transform.position.y > 500);

			app.Do("call UI_ScanBodyViewer ReScan");
			app.Until("reserved NORMEDOR-Demo1 for " + Email);
			app.Shows("Subtitle_02/Text");
			Assert.Equal(2, Held(app).Length);
		}
		finally { File.Delete(rooms); }
	}

	[Fact]
	public void NoRoomThenSearchAgainFindsTheListedRoomsAndTheChosenOneIsScanned()
	{
		string rooms = Rooms();
		try
		{
			using var app = SignedIn(rooms);
			app.Do("call MainControl BlutoothCheck");
			app.Until("No scanning room was found nearby.");
			string screen = app.Shows("TextDetectFail/Text: \"No scan");   // typed letter by letter
			Assert.Contains("Process1/BtnRefindScanner", screen);

			File.WriteAllLines(rooms, new[] { "aaaaaaa Room-A KA1", "bbbbbbb Room-B KB2", "ccccccc Room-C KC3" });
			app.Do("call UI_ScanFlowControl Step_01_ReScanScanner");
			app.Until("有2台掃描機");   // two or more: the carousel
			screen = app.Shows("Room2(Clone)/Name: \"Room-C\"");
			foreach (var n in new[] { "Room1/Name: \"Room-A\"", "Room2/Name: \"Room-B\"", "Room2(Clone)/Name: \"Room-C\"" }) Assert.Contains(n, screen);
			Assert.True(UnityEngine.Object.FindObjectOfType<DregSnapperTofu3>().enabled);

			// Swiped to the third card: that room is reserved, started and waited on.
			app.Do("set DregSnapperTofu3.m_ScrollPanel.anchoredPosition -1400,0", "wait 0.1", "call UI_ScanRoom ClickInitScanner");
			app.Until("reserved Room-C for " + Email);
			ToCountdown(app);
			app.Until("ccccccc/" + Held(app).Single().Tid + "/start -> 200");
			app.Until("ccccccc/" + Held(app).Single().Tid + "/wait_scan -> 200");

			// Cancelled, then two rooms found: the third card is gone.
			app.Do("call UI_ScanFlowControl Cancel_Scanning");
			app.Until("room ccccccc free");
			File.WriteAllLines(rooms, new[] { "aaaaaaa Room-A KA1", "bbbbbbb Room-B KB2" });
			app.Do("call MainControl BlutoothCheck");
			app.Until("有2台掃描機");
			Assert.DoesNotContain("Room2(Clone)", app.Shows("Room2/Name: \"Room-B\""));
		}
		finally { File.Delete(rooms); }
	}

	[Fact]
	public void BusyAndUnknownRoomsShowTheirErrorsAndReserveNothing()
	{
		string rooms = Rooms("aaaaaaa Room-A KA1", "bbbbbbb Room-B KB2");
		try
		{
			using var app = SignedIn(rooms);
			var server = app.Session.Server;
			lock (server.Sync)
				server.Transactions["other1"] = new Transaction
				{
					Tid = "other1", ScannerId = "aaaaaaa", Username = "someone@else.example", State = TxState.Reserved,
					ReservedAt = DateTime.UtcNow, LastActivity = DateTime.UtcNow
				};
			app.Do("call MainControl BlutoothCheck");
			app.Until("有2台掃描機");
			app.Do("wait 0.1", "call UI_ScanRoom ClickInitScanner");
			app.Until("40303");
			app.Shows("ErrorText: \"The scanner is in use. Please try again later.");
			string screen = app.Do("call ErrorPanel Close", "show");
			Assert.False(UnityEngine.Object.FindObjectOfType<UI_ScanFlowControl>().m_LoadingPanel.activeSelf);
			Assert.Contains("Process1/BtnInitScanner", screen);   // back to the room choice

			File.WriteAllLines(rooms, new[] { "aaaaaaa Room-A KA1" });   // Room-B is gone from the service
			app.Do("set DregSnapperTofu3.m_ScrollPanel.anchoredPosition -700,0", "wait 0.1", "call UI_ScanRoom ClickInitScanner");
			app.Until("40003");
			app.Shows("ErrorText: \"This scanning room is not activated yet. Please contact the staff.");
			Assert.Empty(Held(app));
		}
		finally { File.Delete(rooms); }
	}

	[Fact]
	public void BluetoothAnswersThenCancelAtTheCountdownFreesTheRoomAndGoesHome()
	{
		string rooms = Rooms("aLBxW2M NORMEDOR-Demo1 FFF1");
		try
		{
			using var app = SignedIn(rooms, "--bluetooth-off");
			app.Do("call MainControl BlutoothCheck");
			app.Until("AndroidJavaObject.Call: EnableBluetooth");   // the plug-in reports the error on a later frame
			Assert.Contains("需開啟藍芽功能，才能進行掃描。", app.Do("call MainControl BluetoothCheckCallback 0"));
			app.Do("alert OK", "call MainControl BluetoothCheckCallback 1");
			app.Until("Bluetooth LE not enabled");   // still off: the loading panel goes, no scan
			Assert.False(MainControl.Instance.LoadingPanel.activeSelf);
			Assert.DoesNotContain("ScanProgressUI/", app.Do("show"));
			app.Do("set BluetoothLEHardwareInterface.BluetoothOff false", "call MainControl BluetoothCheckCallback 2");
			app.Until("只有一台掃描機");

			app.Do("call UI_ScanRoom ClickInitScanner");
			app.Until("reserved NORMEDOR-Demo1");
			ToCountdown(app);
			float due = Time.time + 11;   // the 10 s countdown (game time) started before "Voice 6"
			int mark = app.Log.Length;
			app.Do("call UI_ScanFlowControl Cancel_Scanning");
			app.Until("cancelled, room aLBxW2M free");
			Assert.Contains("MainUI/BtnScan", app.Hides("ScanProgressUI/"));
			Assert.Equal(TxState.Cancelled, Held(app).Single().State);
			while (Time.time < due) app.Do("wait 0.1");
			Assert.DoesNotContain("/start", app.Log.Substring(mark));   // the countdown stopped with the flow

			app.Do("call MainControl BlutoothCheck");   // a new scan starts afresh
			app.Until("只有一台掃描機");
			app.Shows("Rooms/Room1/Name");
		}
		finally { File.Delete(rooms); }
	}

	[Fact]
	public void ModelComesFromTheCloudCopyWhenTheLanCopyFails()
	{
		string rooms = Rooms("aLBxW2M NORMEDOR-Demo1 FFF1");
		try
		{
			using var app = SignedIn(rooms, "--lan-down");
			app.Do("call MainControl BlutoothCheck");
			app.Until("只有一台掃描機");
			app.Do("call UI_ScanRoom ClickInitScanner");
			app.Until("reserved");
			ToCountdown(app);
			app.Until("LAN copy is down");
			app.Until("cloud copy of");
			app.Until("掃描的模型座標");
			AssertSix(app);
		}
		finally { File.Delete(rooms); }
	}

	// The result opened as a scan opens it, with the room's and the cloud's copy both missing (404).
	[Fact]
	public void ModelCopiesThatBothAnswerAnErrorShowTheErrorAndSaveNothing()
	{
		using var app = new AppRun("--timescale", "5", "--lang", "en");
		app.Start();
		app.Do("set NetProtocol.m_Transaction_ID 0a0a0a0a0a0a", "set ObjLoader.m_modelLocalURL " + app.Session.ServiceUrl + "/lan/x/0a0a0a0a0a0a.tgs",
			"set ObjLoader.m_wwwPath " + app.Session.ServiceUrl + "/files/none.tgs", "call MainControl OpenScanResultScane true false");
		app.Shows("ErrorText: \"Cannot connect to the server. Please try again later.");
		Assert.Empty(Directory.GetFiles(Path.Combine(app.Data, "TGSModel")));
	}
}
