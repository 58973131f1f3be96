/*
 * Drives the settings, network state and developer tools through an AppRun talking to the
 * in-process service, then checks up to three places: the service's stored account, read under its
 * Sync lock, the User.data file in the session's data folder, and the screen printed by show.
 * SignedIn registers and signs in a fresh account; StartWith plants a User.data before the start
 * so a new session begins from a saved login. Replies arrive after the commands that cause them,
 * so the tests wait on log lines with Until and on state with Eventually.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SUser = ScanService.User;

// Jobs 9-11: settings (profile edit, language, feedback, logout), network state, debug and developer
// tools, driven through the host's scenes and the in-process service with the commands a person types.
public class SettingsTests
{
	const string Email = "a@b.example";

	// Registered by email and signed in, on the main screen (profile 165 cm, 55 kg, no birthday).
	static AppRun SignedIn(params string[] args)
	{
		// The caller's extra flags follow the shared ones, so a test can add --offline or
		// --scan-seconds.
		var app = new AppRun(new[] { "--timescale", "5", "--lang", "en" }.Concat(args).ToArray());
		app.Start();
		app.SignUp(Email, "Ann", 165, 55);
		return app;
	}

	// A new start in a new data folder that holds the given User.data, against a new service.
	static AppRun StartWith(string userData, params string[] args)
	{
		var app = new AppRun(new[] { "--timescale", "5", "--lang", "en" }.Concat(args).ToArray());
		// Written before Start, so the app finds it on its very first launch.
		File.WriteAllText(Path.Combine(app.Data, "User.data"), userData);
		app.Start();
		return app;
	}

	static SUser Account(AppRun app)
	{
		// The account is keyed by the sign-up address and read under the service's Sync lock, the
		// same lock the tests hold when they change it.
		lock (app.Session.Server.Sync) return app.Session.Server.Users[Email];
	}

	static UserManager Users()
	{
		return UnityEngine.Object.FindObjectOfType<UserManager>();
	}

	/// <summary>
	/// Keys 1 to 4 and back again; entering the whole code once turns the dev service on, and once
	/// more turns it off.
	/// </summary>
	static readonly string[] s_cheatCode =
	{
		"call VertionTool cheatKey1", "call VertionTool cheatKey2", "call VertionTool cheatKey3", "call VertionTool cheatKey4",
		"call VertionTool cheatKey4", "call VertionTool cheatKey3", "call VertionTool cheatKey2", "call VertionTool cheatKey1"
	};

	static string[] Taps(int n)
	{
		// n taps on the main control's hidden key; ten of them toggle the debug console.
		return Enumerable.Repeat("call MainControl cheatKey", n).ToArray();
	}

	// ---- job 9: settings ----

	[Fact]
	public void ProfileEditThroughTheDialsIsSavedOnTheServiceInUserDataAndOnTheCards()
	{
		using var app = SignedIn();
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenEditProfilePanel");
		app.Shows("BtnGender: [button \"Male\"]");   // the stored gender, in the page's language
		app.Do("set UI_UserDataSetting.m_InputField_Name Bob",
			"call UI_UserDataSetting GednderClick", "call UI_UserDataSetting GenderWoman", "call UI_UserDataSetting HeightClick");
		// A dial first turns to the stored value (0.2 s), and shows a drag's value a frame after it.
		var dials = UnityEngine.Object.FindObjectOfType<UI_UserDataSetting>();
		var ticks = dials.m_HeightSelect.GetComponentInChildren<UI_WeightSelect>().m_WeightRoot.transform;
		// The tick root turns to 130 degrees for the stored 165 cm, and later to 50 for 55 kg.
		app.Eventually(() => AppRun.Near(130, ticks.localEulerAngles.z, 0.001f));
		// At 2 degrees per unit a -20 drag adds 10: 165 + 10 = 175.
		app.Do("call UI_WeightSelect@HeightDial OnDrag -20,0");
		app.Shows("HeightDial/Value: \"175\"");
		app.Do("call UI_UserDataSetting HeightConfirm", "call UI_UserDataSetting WeightClick");
		ticks = dials.m_WeightSelect.GetComponentInChildren<UI_WeightSelect>().m_WeightRoot.transform;
		app.Eventually(() => AppRun.Near(50, ticks.localEulerAngles.z, 0.001f));
		// A +10 drag turns the other way: 55 - 10 / 2 = 50.
		app.Do("call UI_WeightSelect@WeightDial OnDrag 10,0");
		app.Shows("WeightDial/Value: \"50\"");
		app.Do("call UI_UserDataSetting WeightConfirm", "call AndroidTools DateSelected 1990-05-01");
		string screen = app.Shows("BtnBirthday: [button \"1990-05-01\"]");
		Assert.Contains("BtnGender: [button \"Female\"]", screen);
		Assert.Contains("BtnHeight: [button \"175\" \"cm\"]", screen);
		Assert.Contains("BtnWeight: [button \"50\" \"kg\"]", screen);
		Assert.Contains("BtnBirthday: [button \"1990-05-01\"]", screen);

		// The same edit is then checked on the service account, in User.data and on the main
		// screen's profile card, where gender 2 stands for the female choice.
		app.Do("call UI_UserDataSetting UserProfileSave");
		app.Until("saved (height 175, weight 50)");
		app.Hides("PanelUserProfile");   // the reply closes the settings screen
		SUser u = Account(app);
		Assert.Equal(("Bob", 2, 175.0, 50.0, "1990-05-01"), (u.NickName, u.Gender.Value, u.Height.Value, u.Weight.Value, u.Birthday));
		JSONNode data = app.UserData();
		Assert.Equal(("Bob", 2, 175f, 50f, "1990-05-01"), ((string)data["nick_name"], data["gender"].AsInt, data["height"].AsFloat, data["weight"].AsFloat, (string)data["birthday"]));
		Assert.Equal(("Bob", "175", "50"), (Users().m_UserName_MainUIProfileCard.text, Users().m_UserHeightProfileCard.text, Users().m_UserWeightProfileCard.text));

		// Refresh (6): what the service holds now comes back to the panel and User.data.
		lock (app.Session.Server.Sync) u.NickName = "Dora";
		app.Do("call UI_UserDataSetting GetUserData");
		app.Until("GET /api/v1/scan_records");   // sent once the profile is handled
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenEditProfilePanel");
		app.Shows("Name: [input \"Dora\"]");
		Assert.Equal("Dora", (string)app.UserData()["nick_name"]);
	}

	[Fact]
	public void SavingWithoutTouchingTheBirthdayKeepsItAlsoAfterTheNextStart()
	{
		using var app = SignedIn();
		// A birthday is saved first; the next save changes only the name, and the birthday has to
		// survive it both on the service and after a restart.
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenEditProfilePanel",
			"call AndroidTools DateSelected 1990-05-01", "call UI_UserDataSetting UserProfileSave");
		app.Until("saved (height");
		app.Hides("PanelUserProfile");
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenEditProfilePanel",
			"set UI_UserDataSetting.m_InputField_Name Carl", "call UI_UserDataSetting UserProfileSave");
		app.Until("saved (height");
		app.Hides("PanelUserProfile");
		Assert.Equal(("Carl", "1990-05-01"), (Account(app).NickName, Account(app).Birthday));

		// restart followed by Start relaunches with the same data folder and the same service.
		app.Do("restart");
		app.Start();
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenEditProfilePanel");
		app.Shows("BtnBirthday: [button \"1990-05-01\"]");   // once the profile (6) is back
		app.Do("set UI_UserDataSetting.m_InputField_Name Dan", "call UI_UserDataSetting UserProfileSave");
		app.Until("saved (height");
		app.Hides("PanelUserProfile");
		Assert.Equal(("Dan", "1990-05-01"), (Account(app).NickName, Account(app).Birthday));
		Assert.Equal("1990-05-01", (string)app.UserData()["birthday"]);
	}

	[Fact]
	public void LanguageSetIsSavedAndKeptWhileCancelReturnsToTheAppliedOne()
	{
		using var app = SignedIn();
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenLanguageSetting",
			"call UI_UserDataSetting LaguageSetTW", "call UI_UserDataSetting LaguageSet");
		Assert.Equal("ChineseTraditional", (string)app.UserData()["Language"]);
		app.Do("call UI_UserDataSetting LaguageSetCn", "call UI_UserDataSetting LaguageCancel");
		string screen = app.Do("show");
		Assert.Contains("BtnTW: [button \"✓ 繁體中文\"]", screen);
		Assert.Contains("BtnCN: [button \"简体中文\"]", screen);
		app.Do("call UI_UserDataSetting BackToSettingPanel");
		screen = app.Do("show");
		Assert.Contains("LanguageText: \"繁體中文\"", screen);
		Assert.Contains("Version: \"版本 1.0.12\"", screen);

		// After a restart the settings still appear in the saved language.
		app.Do("restart");
		app.Start();
		app.Do("call UI_UserDataSetting OpenSettingPanel");
		Assert.Contains("Version: \"版本 1.0.12\"", app.Do("show"));
		Assert.Equal("ChineseTraditional", (string)app.UserData()["Language"]);
	}

	[Fact]
	public void FeedbackUploadsTheAppsLogZipped()
	{
		using var app = SignedIn();
		app.Do("call UI_UserDataSetting OpenSettingPanel", "call UI_UserDataSetting OpenFeedbackPanel",
			"set UI_UserDataSetting.m_FeedbackText \"掃描很快，謝謝\"");
		// Sending shows the thank-you alert at once; Until then waits for the service to store the
		// feedback.
		Assert.Contains("[alert]  | Thank you", app.Do("call UI_UserDataSetting UserFeedbackSend"));
		app.Until("feedback stored");
		// log.txt holds the profile lines and log.zip packs only that file; the zip the service
		// received unpacks to the same text, read as UTF-8.
		string log = File.ReadAllText(Path.Combine(app.Data, "log.txt"));
		Assert.Contains("身高： 165", log);
		using (var zip = ZipFile.OpenRead(Path.Combine(app.Data, "log.zip")))
			Assert.Equal("log.txt", zip.Entries.Single().FullName);
		ScanService.Feedback fb;
		lock (app.Session.Server.Sync) fb = app.Session.Server.Feedbacks.Single();
		Assert.Equal(("cloudzet_android", "掃描很快，謝謝", Email), (fb.App, fb.Comments, fb.Username));
		using var sent = new ZipArchive(new MemoryStream(fb.Zip));
		using var reader = new StreamReader(sent.GetEntry("log.txt").Open(), Encoding.UTF8);
		Assert.Equal(log, reader.ReadToEnd());
		// The feedback field is empty after sending.
		app.Shows("Feedback: [input \"\"]");
	}

	[Fact]
	public void LogoutYesClearsTheSessionWhileNoAndCancelChangeNothing()
	{
		using var app = SignedIn();
		// A model file placed in TGSModel lets the test see that logout deletes local files.
		string model = Path.Combine(app.Data, "TGSModel", "old.tgs");
		File.WriteAllText(model, "tgs");
		app.Do("call UI_UserDataSetting OpenSettingPanel");
		// Both the No button and dismissing the alert leave User.data, the model file and the
		// signed-in screens in place.
		foreach (string answer in new[] { "alert No", "alert cancel" })
		{
			Assert.Contains("[alert]  | Are you sure you want to log out? | [Yes] [No]", app.Do("call UI_UserDataSetting Logout"));
			app.Do(answer);
			Assert.True(File.Exists(Path.Combine(app.Data, "User.data")) && File.Exists(model));
			Assert.DoesNotContain("RegisterUI", app.Do("show"));
		}
		// Only Yes deletes both files, returns to the registration start page and resets the
		// user's height to -1.
		app.Do("call UI_UserDataSetting Logout", "alert Yes");
		Assert.False(File.Exists(Path.Combine(app.Data, "User.data")));
		Assert.False(File.Exists(model));
		string screen = app.Do("show");
		Assert.Contains("RegisterUI/Pages/Start/WorldLogin/BtnSignUp", screen);
		Assert.DoesNotContain("SettingUI/", screen);
		Assert.Equal(-1, Users().m_user.m_height);
	}

	// ---- job 10: network state ----

	[Fact]
	public void ReachabilityProbeAndItsNoticeOnlineAndOffline()
	{
		string userData;
		using (var app = SignedIn())
		{
			// Online, the routine check probes ncsi.txt, gets 200, and no notice appears.
			app.Do("call NetReachability RoutineNetworkCheck");
			app.Until("GET /ncsi.txt -> 200 probe");
			Assert.DoesNotContain("NetNotice", app.Do("wait 0.3", "show"));
			userData = File.ReadAllText(Path.Combine(app.Data, "User.data"));
		}
		// The second session reuses the signed-in User.data but starts offline: the start shows
		// the no-network error, and a later login check times out and shows the notice without
		// ever requesting the probe URL.
		using (var app = StartWith(userData, "--offline"))
		{
			app.Shows("Errors/Panel/ErrorText: \"No network connection. Please check your network settings.");
			app.Do("call ErrorPanel Close", "call NetReachability LoginNetworkCheck");
			app.Until("網路檢查 time out! net fail");
			app.Shows("NetNotice/NoNetwork: \"No network connection\"");
			Assert.DoesNotContain("ncsi.txt", app.Log);
		}
	}

	[Fact]
	public void ARequestHeldPastItsWatchRunsTheNetworkCheckAndShowsTheError()
	{
		// With --scan-seconds 30 the service holds the scan request well past the app's 10 s
		// watch.
		using var app = SignedIn("--scan-seconds", "30");
		app.Do("call MainControl BlutoothCheck");
		app.Until("只有一台掃描機");
		app.Do("call UI_ScanFlowControl Step_02_InitScanner");
		app.Until("Voice 1");
		app.Do("call UI_ScanFlowControl NextStep");
		app.Until("Voice 3");
		// At time scale 2 the watch (10 s) and the network check (3 s) are 5 s and 1.5 s of real time.
		app.Do("set Time.timeScale 2", "call UI_ScanFlowControl Step_04_Iam_Ready_3");
		// The request's send line comes first; the timeout, the network probe and the error panel
		// follow while the service still holds the reply.
		app.Until("訊息(10): </color>發送");
		string seen = app.Until("ErrorPanel: Cannot connect to the server. Please try again later.");
		Assert.Contains("訊息(10): </color>TimeOut", seen);
		Assert.Contains("[service] GET /ncsi.txt -> 200 probe", seen);
		Assert.DoesNotContain("wait_scan ->", seen);   // still held by the service
		app.Shows("Errors/Panel/ErrorText: \"Cannot connect to the server.");
	}

	[Fact]
	public void AServerErrorCodeIsShownOnTheErrorPanelUntilClosed()
	{
		string userData;
		using (var app = SignedIn())
			userData = File.ReadAllText(Path.Combine(app.Data, "User.data"));
		// The new service has no record of this session, so the saved login is refused with 401
		// and code 40102, which becomes the error text.
		using (var app = StartWith(userData))   // a service that never saw this session
		{
			app.Shows("Errors/Panel/ErrorText: \"40102");
			Assert.Contains("POST /api/v1/users/auth -> 401 error 40102", app.Log);
			app.Do("call ErrorPanel Close");
			Assert.DoesNotContain("Errors/", app.Do("show"));
			// Closing the panel also leaves no loading panel behind.
			Assert.False(MainControl.Instance.LoadingPanel.activeSelf);
		}
	}

	// ---- job 11: debug and developer tools ----

	[Fact]
	public void TenTapsOpenTheConsoleWhoseLevelMovesWithChangeDebugLevel()
	{
		using var app = SignedIn();
		// Nine taps are not enough; the tenth opens the console at level 0.
		app.Do(Taps(9));
		Assert.DoesNotContain("DebugTool", app.Do("show"));
		app.Do(Taps(1));
		Assert.Contains("DebugTool/Level: \"0\"", app.Do("show"));
		app.Do("call UI_UserDataSetting GetUserData");
		app.Until("GET /api/v1/scan_records");   // sent once the profile is handled
		Text console = UnityEngine.Object.FindObjectOfType<DebugLog>().m_ConsoleText;
		Assert.True(console.gameObject.activeInHierarchy);
		Assert.Contains("身高： 165", console.text);
		Assert.DoesNotContain("訊息(6)", console.text);   // a level-2 line

		// Two steps of +1 raise the level to 2, where the level-2 line reaches the console; a step
		// of -5 leaves the level at 0.
		app.Do("call MainControl changeDebugLevel 1", "call MainControl changeDebugLevel 1");
		Assert.Contains("DebugTool/Level: \"2\"", app.Do("show"));
		app.Do("call UI_UserDataSetting GetUserData");
		app.Until("GET /api/v1/scan_records");
		Assert.Contains("訊息(6)", console.text);
		app.Do("call MainControl changeDebugLevel -5");
		Assert.Contains("DebugTool/Level: \"0\"", app.Do("show"));

		// Ten more taps close the console again.
		app.Do(Taps(10));
		Assert.DoesNotContain("DebugTool", app.Do("show"));
		Assert.False(console.gameObject.activeInHierarchy);
	}

	[Fact]
	public void CheatCodeSwitchesToTheDevServiceAcrossStartsAndBack()
	{
		using var app = SignedIn();
		string marker = Path.Combine(app.Data, "_devServer");
		app.Do("call VertionTool cheatKey1", "call VertionTool cheatKey2", "call VertionTool cheatKey1");   // a wrong code
		Assert.False(File.Exists(marker));   // the next try needs no cheatReset
		// The full code writes the _devServer marker, shows the DEV hint and points NetProtocol at
		// the dev domain.
		app.Do(s_cheatCode);
		Assert.True(File.Exists(marker));
		Assert.Contains("MainCanvas/DevHint: \"DEV\"", app.Do("show"));
		Assert.Equal("http://dev.localhost", UnityEngine.Object.FindObjectOfType<NetProtocol>().m_Domain);
		app.Do("call UI_UserDataSetting GetUserData");
		app.Until("GET /api/v1/users/profile -> 200");   // the dev service answers

		// The marker survives a restart, so the app starts on the dev domain; entering the code
		// again removes it and returns to the session's own service URL.
		app.Do("restart");
		app.Start();
		Assert.Contains("Curr Domain = http://dev.localhost", app.Log);
		Assert.Contains("MainCanvas/DevHint: \"DEV\"", app.Do("show"));
		app.Do(s_cheatCode);
		Assert.False(File.Exists(marker));
		Assert.DoesNotContain("DevHint", app.Do("show"));
		Assert.Equal(app.Session.ServiceUrl, UnityEngine.Object.FindObjectOfType<NetProtocol>().m_Domain);
	}

	[Fact]
	public void BackKeyAsksBeforeQuittingNoStays()
	{
		using var app = SignedIn();
		// Escape asks before quitting; No keeps the app on the main screen, while Yes calls
		// Application.Quit and the session records the quit.
		app.Do("key Escape");
		app.Until("[alert] Exit | Do you want to close the app? | [Yes] [No]");
		app.Do("alert No", "wait 0.2");
		Assert.False(app.Session.Quit);
		Assert.Contains("MainUI/BtnScan", app.Do("show"));
		app.Do("key Escape");
		app.Until("[alert] Exit");
		Assert.Contains("Application.Quit", app.Do("alert Yes"));
		Assert.True(app.Session.Quit);
	}
}
