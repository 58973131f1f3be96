/*
 * Each test builds an AppRun whose arguments always begin with "--timescale 5", may seed users and
 * scan records into app.Session.Server, and then drives the app with command strings through Do.
 * It waits with Until and Shows, and asserts on the strings these calls return, on app.Log, on the
 * User.data file under app.Data and on the server's stored users, codes and records. Every read or
 * write of the server's Users, SmsCodes and Records is taken under its Sync lock. Seeding always
 * happens before app.Start, so the app sees the data from its first request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SimpleJSON;
using UnityEngine;
using Xunit;
using SUser = ScanService.User;

// Jobs 1-6: start-up, email and phone registration, sign-in, social sign-in and the main cards,
// driven through the host's scenes and the in-process service with the commands a person types.
public class AccountTests
{
	/// <summary>
	/// The timescale pair always comes first and the test's own arguments follow, so App("--lang",
	/// "en") passes {"--timescale", "5", "--lang", "en"}.
	/// </summary>
	static AppRun App(params string[] args)
	{
		return new AppRun(new[] { "--timescale", "5" }.Concat(args).ToArray());
	}

	/// <summary>
	/// Users are keyed by Username, so a second user with the same name replaces the first; callers
	/// seed before app.Start.
	/// </summary>
	static SUser AddUser(AppRun app, SUser u)
	{
		lock (app.Session.Server.Sync) app.Session.Server.Users[u.Username] = u;
		return u;
	}

	/// <summary>
	/// Picks the first object of that name whose parent is MainCanvas and reports its own
	/// activeSelf flag, whatever its parents' state; First throws when nothing matches.
	/// </summary>
	static bool Active(string name)
	{
		return Engine.Objects.First(g => g.name == name && g.transform.parent.name == "MainCanvas").activeSelf;
	}

	// ---- job 1: start-up ----

	[Fact]
	public void NewerBuildShowsTheUpdateAlertAndOkOpensTheStore()
	{
		using var app = App("--latest-build", "13");
		// CheckVer is called directly instead of app.Start, so the test can wait for the alert
		// itself.
		app.Do("call UI_Logo CheckVer");
		app.Until("[alert]");
		Assert.Contains("OpenURL: market://details?id=com.example.mtm", app.Do("alert OK"));
		// The one-second wait gives any scene load after OK time to happen before checking that
		// MainControl never appeared.
		app.Do("wait 1");
		Assert.DoesNotContain(Engine.Objects, g => g.name == "MainControl");   // no loading into the main scene
	}

	// An update reply without a version code still goes on to the main scene.
	[Fact]
	public void AnUpdateReplyWithoutAVersionCodeGoesOnLoading()
	{
		using var service = new HttpListener();
		string url = AppRun.NoService();
		// HttpListener prefixes must end in a slash, so one is added to the URL the app is given.
		service.Prefixes.Add(url + "/");
		service.Start();
		new System.Threading.Thread(() =>
		{
			// Every request gets the body "{}" and a closed response; when the listener is
			// disposed at the test's end, GetContext throws and the catch ends the thread, which
			// is a background thread so it never holds the process open.
			try { while (true) service.GetContext().Response.Close(System.Text.Encoding.UTF8.GetBytes("{}"), false); }
			catch (Exception) { }   // the listener closed
		}) { IsBackground = true }.Start();
		using var app = App("--service", url);
		// There is no assertion here: the test passes when app.Start returns with every reply
		// being "{}".
		app.Start();
	}

	[Fact]
	public void FirstStartOpensRegistrationInTheSystemLanguage()
	{
		using var app = App("--lang", "zh-TW");
		app.Start();
		string screen = app.Do("show");
		Assert.Contains("檢查過了，沒這個檔案", app.Log);
		Assert.Contains("RegisterUI/Pages/Start/TitleC: \"您好\"", screen);
		Assert.Contains("EulaTW/Term: \"服務條款\"", screen);
		Assert.Contains("WorldLogin/BtnSignIn", screen);
		Assert.DoesNotContain("ChinaLogin", screen);
		Assert.DoesNotContain("MainUI/", screen);
		// The first start writes no User.data, which the later tests rely on when they check
		// nobody was signed in.
		Assert.False(File.Exists(Path.Combine(app.Data, "User.data")));
	}

	// ---- job 2: email registration ----

	// The sign-up button's checks each show their hint and send nothing; then a good form goes on
	// to the profile entry and the main screen.
	[Fact]
	public void EmailRegistrationReachesTheMainScreenWithTheFirstUseCard()
	{
		using var app = App("--lang", "en");
		app.Start();
		// Each press fixes one more field than the last, so each hint on the way is reached by
		// exactly one failing check.
		app.Do("set InputField@WorldLogin/Email.text ann@example", "press BtnSignUp");
		app.Shows("EmailErrorHint/Text: \"Please enter a valid email address.\"");
		app.Do("set InputField@WorldLogin/Email.text ann@example.com", "set InputField@WorldLogin/Password.text abc12", "press BtnSignUp");
		app.Shows("PasswordErrorHint/Text: \"The password must be 6 to 20 letters or numbers.\"");
		app.Do("set InputField@WorldLogin/Password.text Passw0rd1", "press BtnSignUp");
		app.Shows("NoPasswordAgainErrorHint/Text: \"Enter the password again\"");
		app.Do("set InputField@WorldLogin/PasswordAgain.text Passw0rd2", "press BtnSignUp");
		app.Shows("PasswordAgainErrorHint/Text: \"The passwords do not match.\"");
		// The terms box is unticked for one press and ticked again before SignUp, so that press
		// must send nothing either.
		app.Do("set InputField@WorldLogin/PasswordAgain.text Passw0rd1", "set Toggle@EulaEN/CheckBox.isOn false", "press BtnSignUp",
			"set Toggle@EulaEN/CheckBox.isOn true");
		app.SignUp("ann@example.com", "Ann", 165, 55);
		// Splitting on the marker gives one more piece than it has occurrences, so after Skip(1)
		// Single demands exactly one: a log holding it once splits into two pieces and one
		// remains.
		Assert.Single(app.Log.Split("check_account -> 200 ann@example.com is free").Skip(1));   // the wrong forms sent nothing
		// The typed password must not reach DebugLog's text.
		Assert.DoesNotContain("Passw0rd1", SingletonMonoBehaviour<DebugLog>.Instance.Log());   // the log that feedback uploads
		Assert.DoesNotContain("RegisterUI", app.Do("show"));
		Assert.False(Active("LoadingPanel"));
		var data = app.UserData();
		Assert.Equal("ann@example.com", (string)data["username"]);
		Assert.Equal("Ann", (string)data["nick_name"]);
		Assert.Equal(165, data["height"].AsInt);
		Assert.Equal(1, data["gender"].AsInt);
		lock (app.Session.Server.Sync)
		{
			var u = app.Session.Server.Users["ann@example.com"];
			Assert.Equal("Ann", u.NickName);
			Assert.Equal(55, u.Weight);
		}
	}

	[Fact]
	public void ATakenEmailShowsItsAlertAndRegistersNothing()
	{
		using var app = App("--lang", "en");
		// The existing user's password is "x", so the check at the end shows the sign-up left that
		// account untouched.
		AddUser(app, new SUser { Username = "bo@example.com", Password = "x", Email = "bo@example.com" });
		app.Start();
		app.Do("set InputField@WorldLogin/Email.text bo@example.com", "set InputField@WorldLogin/Password.text other1",
			"set InputField@WorldLogin/PasswordAgain.text other1", "press BtnSignUp");
		app.Shows("alert:  | This email address is already registered. | [OK]");
		Assert.False(Active("LoadingPanel"));
		Assert.DoesNotContain("register_email", app.Log);
		Assert.False(File.Exists(Path.Combine(app.Data, "User.data")));
		lock (app.Session.Server.Sync) Assert.Equal("x", app.Session.Server.Users["bo@example.com"].Password);
	}

	// ---- job 3: phone registration ----

	[Fact]
	public void PhoneRegistrationGoesThroughTheSmsCode()
	{
		using var app = App("--lang", "zh-CN");
		app.Start();
		app.Do("set UI_LoginFlowControl.m_LoginFlag true", "set InputField@ChinaLogin/Phone.text 13800000001", "press BtnPhoneSignUp");
		string screen = app.Shows("PhoneCode/BtnResendCode: [button disabled");   // the code was sent: on to the code page, resend cooling down
		Assert.Matches("PhoneCode/BtnResendCode: \\[button disabled \"\\d+s\"\\]", screen);
		Assert.Contains("(BtnResendCode is disabled)", app.Do("press BtnResendCode"));
		string code;
		// The code is read from the server keyed by the number with "+86" in front, although the
		// form took it without.
		lock (app.Session.Server.Sync) code = app.Session.Server.SmsCodes["+8613800000001"].Code;

		// Prefixing "x" makes a code that cannot match, which must show the error hint and keep
		// the loading panel hidden.
		app.Do("set InputField@PhoneCode/Code.text x" + code, "press BtnConfirmCode");
		app.Shows("PhoneCode/CodeErrorHint/Text: \"验证码错误\"");
		Assert.False(Active("LoadingPanel"));

		app.Do("set InputField@PhoneCode/Code.text " + code, "press BtnConfirmCode");
		app.Shows("SetPassword/BtnSetPassword");
		app.Do("set InputField@SetPassword/NewPassword.text pw", "press BtnSetPassword");
		app.Shows("PasswordErrorHint/Text: \"密码须为6至20位英文或数字。\"");
		app.Do("set InputField@SetPassword/NewPassword.text pass95", "press BtnSetPassword");
		app.Shows("Profile/BtnSubmit");
		// The same split count as for check_account: exactly one successful register_phone.
		Assert.Single(app.Log.Split("register_phone -> 200").Skip(1));
		Assert.Equal("+8613800000001", (string)app.UserData()["username"]);
		lock (app.Session.Server.Sync) Assert.Equal("pass95", app.Session.Server.Users["+8613800000001"].Password);
	}

	[Fact]
	public void AMalformedPhoneNumberIsNotSupported()
	{
		using var app = App("--lang", "zh-CN");
		app.Start();
		app.Do("set InputField@ChinaLogin/Phone.text 12345", "press BtnPhoneSignUp");
		app.Shows("alert: 提示 | 不支援此号码格式 | [OK]");
		Assert.False(Active("LoadingPanel"));
		Assert.DoesNotContain("req_confirmation_token", app.Log);
		// An unsupported number must neither send a token request nor leave a code on the server.
		lock (app.Session.Server.Sync) Assert.Empty(app.Session.Server.SmsCodes);
	}

	// ---- job 4: sign-in ----

	[Fact]
	public void EmailSignInAfterAWrongPasswordAndTheNextStartSignsInFromUserData()
	{
		using var app = App("--lang", "en");
		AddUser(app, new SUser { Username = "cy@example.com", Password = "right", Email = "cy@example.com", NickName = "Cy", Height = 180, Weight = 80 });
		app.Start();
		app.Do("set InputField@WorldLogin/Email.text cy@example.com", "set InputField@WorldLogin/Password.text wrong", "press BtnSignIn");
		app.Shows("EmailOrPasswordErrorHint/Text: \"The email or password is incorrect.\"");
		Assert.False(Active("LoadingPanel"));
		// A failed sign-in must not save User.data; the second attempt below is the first that
		// may.
		Assert.False(File.Exists(Path.Combine(app.Data, "User.data")));

		app.Do("set InputField@WorldLogin/Password.text right", "press BtnSignIn");
		Assert.DoesNotContain("RegisterUI", app.Shows("MainUI/FirstUseCard"));

		// After restart, calling CheckVer and waiting for the User.data line shows the saved
		// sign-in is used without the form.
		app.Do("restart", "call UI_Logo CheckVer");
		app.Until("Login from User.data: cy@example.com");
		Assert.DoesNotContain("RegisterUI", app.Shows("MainUI/FirstUseCard"));
	}

	[Fact]
	public void PhoneSignInInLoginMode()
	{
		using var app = App("--lang", "zh-CN");
		AddUser(app, new SUser { Username = "+8613800000009", Password = "pw9", MobilePhone = "+8613800000009", Height = 170, Weight = 60 });
		app.Start();
		// Pressing BtnWeChat only makes the Android call; nothing answers it here, so the phone
		// sign-in below goes on undisturbed.
		Assert.Contains("AndroidJavaObject.Call: LoginWeChat", app.Do("press BtnWeChat"));   // the phone's WeChat login answers later
		app.Do("set InputField@ChinaLogin/Phone.text 13800000009", "set InputField@ChinaLogin/Password.text wrong9", "press BtnPhoneSignIn");
		app.Shows("EmailOrPasswordErrorHint/Text: \"电子邮件或密码错误。\"");
		app.Do("set InputField@ChinaLogin/Password.text pw9", "press BtnPhoneSignIn");
		app.Shows("MainUI/FirstUseCard");
		Assert.Equal("+8613800000009", (string)app.UserData()["username"]);
	}

	// ---- job 5: social sign-in ----

	[Fact]
	public void FacebookAndWeChatSignIn()
	{
		using var app = App("--lang", "en");
		app.Start();
		app.Do("call WeChatTool WeChatCodeGet \"\"");   // an empty code: OAuth refuses, nobody signs in
		app.Until("WeChat: empty code");
		app.Do("wait 0.5");
		Assert.DoesNotContain("signin_sns", app.Log);
		Engine.HostMap["api.weixin.qq.com"] = AppRun.NoService();   // WeChat's server unreachable
		app.Do("call WeChatTool WeChatCodeGet wxcode-8");
		app.Until("request error:  Cannot connect to destination host");
		Engine.HostMap["api.weixin.qq.com"] = app.Session.ServiceUrl;

		// Setting the token before calling SendMessage_2 makes the Facebook sign-in use it.
		app.Do("set NetProtocol.m_FB_token fb-token-1", "call NetProtocol SendMessage_2");
		app.Until("LoginUI Goto 3");
		Assert.Equal("1", (string)app.UserData()["provider"]);
		Assert.StartsWith("fb_", (string)app.UserData()["username"]);

		app.Do("call WeChatTool WeChatCodeGet wxcode-9");
		string seen = app.Until("access token for wx_");
		// The openid is the text after "-> openid " up to the next newline, trimmed: a line ending
		// "-> openid abc" gives "abc", which then names the user "wx_abc".
		string openid = seen.Split("-> openid ")[1].Split('\n')[0].Trim();
		Assert.Contains("created and signed in wx_" + openid, seen);
		Assert.Equal("3", (string)app.UserData()["provider"]);
		Assert.Equal("wx_" + openid, (string)app.UserData()["username"]);
		lock (app.Session.Server.Sync) Assert.Equal(3, app.Session.Server.Users["wx_" + openid].Provider);
	}

	// ---- job 6: main cards ----

	[Fact]
	public void ProfileCardsShowTheLastScanDate()
	{
		using var app = App("--lang", "en");
		AddUser(app, new SUser { Username = "di@example.com", Password = "pw", NickName = "Di", Height = 158, Weight = 50 });
		lock (app.Session.Server.Sync)
		{
			app.Session.Server.Records.Add(new ScanService.ScanRecord { Id = "r1", Tid = "t1", Username = "di@example.com", UpdatedAt = new DateTime(2026, 3, 5, 12, 0, 0) });
			// Of the two records, the card must show the later UpdatedAt, not the first one added.
			app.Session.Server.Records.Add(new ScanService.ScanRecord { Id = "r2", Tid = "t2", Username = "di@example.com", UpdatedAt = new DateTime(2026, 4, 7, 12, 0, 0) });
		}
		app.Start();
		app.Do("set InputField@WorldLogin/Email.text di@example.com", "set InputField@WorldLogin/Password.text pw", "press BtnSignIn");
		string screen = app.Shows("ProfileCardsPanel/Content/ProfileCard: [button \"Di\" \"158\" \"cm\" \"50\" \"kg\" \"April 07, 2026\"]");
		Assert.DoesNotContain("FirstUseCard", screen);
	}

	[Fact]
	public void WithTheServiceDownTheCardsFollowTheLocalModelFolder()
	{
		using var app = App("--lang", "en", "--service", AppRun.NoService());
		// User.data is written by hand so the start signs in from the file while the service
		// cannot be reached.
		File.WriteAllText(Path.Combine(app.Data, "User.data"), "{\"username\":\"ed@example.com\",\"auth_token\":\"abc\",\"provider\":\"0\",\"Language\":\"English\"}");
		Directory.CreateDirectory(Path.Combine(app.Data, "TGSModel"));
		// With a .tgs file in TGSModel, the start shows the profile card and no first-use card.
		File.WriteAllText(Path.Combine(app.Data, "TGSModel", "old.tgs"), "x");
		app.Start();
		string screen = app.Shows("MainUI/ProfileCardsPanel/Content/ProfileCard");
		Assert.Contains("Login from User.data: ed@example.com", app.Log);
		Assert.DoesNotContain("FirstUseCard", screen);
		Assert.Contains("Errors/Panel/ErrorText", screen);

		app.Do("restart");
		// The file is deleted between restart and Start, so the next start finds an empty TGSModel
		// folder and shows the first-use card instead.
		File.Delete(Path.Combine(app.Data, "TGSModel", "old.tgs"));
		app.Start();
		screen = app.Shows("MainUI/FirstUseCard");
		Assert.DoesNotContain("ProfileCardsPanel", screen);
	}
}
