using System;
using System.IO;
using System.Linq;
using Xunit;

// Test helper: one run of the app through the host's Session (scene builder, in-process service),
// in a temporary data folder, driven by the commands a person types.
public sealed class AppRun : IDisposable
{
	public readonly string Data;
	public readonly Host.Session Session;
	int m_mark;

	public AppRun(params string[] args)
	{
		Data = Path.Combine(Path.GetTempPath(), "apprun-" + Guid.NewGuid().ToString("N"));
		Session = new Host.Session(new[] { "--data", Data }.Concat(args).ToArray());
	}

	/// <summary>A loopback URL where nothing listens: the service is down.</summary>
	public static string NoService()
	{
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port;
	}

	public string Log { get { lock (Session.Log) return Session.Log.ToString(); } }

	/// <summary>The app's saved User.data.</summary>
	public SimpleJSON.JSONNode UserData() => SimpleJSON.JSONNode.LoadFromFile(Path.Combine(Data, "User.data"));

	/// <summary>Runs the command lines in order and returns what they printed.</summary>
	public string Do(params string[] lines)
	{
		return string.Concat(lines.Select(Session.Execute));
	}

	// Runs frames in steps until done() holds, for the seconds of waits and at least as many of real time (a busy machine).
	bool Poll(Func<bool> done, float seconds, float step)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (float t = 0; t < seconds || clock.Elapsed.TotalSeconds < seconds; t += step)
		{
			if (done()) return true;
			Session.Execute("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		return false;
	}

	/// <summary>Runs frames until the text is printed after the previous Until (or fails).</summary>
	public string Until(string text, float seconds = 30)
	{
		int at = -1;
		if (!Poll(() => (at = Log.IndexOf(text, m_mark, StringComparison.Ordinal)) >= 0, seconds, 0.25f))
			Assert.Fail("not printed within " + seconds + " s: " + text + "\n--- log since the last mark ---\n" + Log.Substring(m_mark));
		string seen = Log.Substring(m_mark, at + text.Length - m_mark);
		m_mark = at + text.Length;
		return seen;
	}

	/// <summary>Runs frames until each text is printed after the previous Until, in any order.</summary>
	public void UntilAll(params string[] texts)
	{
		int start = m_mark, end = start;
		foreach (string text in texts)
		{
			m_mark = start;
			Until(text);
			end = Math.Max(end, m_mark);
		}
		m_mark = end;
	}

	/// <summary>Runs frames until `show` lists the text (a hint types itself out over frames).</summary>
	public string Shows(string text, float seconds = 10) => Screen(text, true, seconds);

	/// <summary>Runs frames until `show` no longer lists the text (a panel closed or slid away).</summary>
	public string Hides(string text, float seconds = 10) => Screen(text, false, seconds);

	string Screen(string text, bool listed, float seconds)
	{
		string screen = "";
		if (!Poll(() => (screen = Session.Execute("show")).Contains(text) == listed, seconds, 0.25f))
			Assert.Fail((listed ? "not shown within " : "still shown after ") + seconds + " s: " + text + "\n" + screen);
		return screen;
	}

	/// <summary>Runs frames until the check passes (a tween arriving), at most the given seconds, then checks once more.</summary>
	public void Eventually(Action check, float seconds = 30)
	{
		if (!Poll(() => { try { check(); return true; } catch (Xunit.Sdk.XunitException) { return false; } }, seconds, 0.1f)) check();
	}

	public static void Near(UnityEngine.Vector3 expected, UnityEngine.Vector3 actual, float tolerance = 0.05f) =>
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);

	public static void Near(float expected, float actual, float tolerance = 0.05f) =>
		Assert.True(Math.Abs(expected - actual) < tolerance, "expected " + expected + ", got " + actual);

	/// <summary>The logo scene's native permission answer, then on into the main scene.</summary>
	public void Start()
	{
		Do("call UI_Logo CheckVer");
		Until("關掉Init Loading Bar");
	}

	/// <summary>
	/// Email sign-up through the registration screen's inputs and buttons (password Passw0rd1),
	/// then the profile entry, until the main screen shows.
	/// </summary>
	public void SignUp(string email, string name, int height, int weight)
	{
		Do("set InputField@WorldLogin/Email.text " + email, "set InputField@WorldLogin/Password.text Passw0rd1",
			"set InputField@WorldLogin/PasswordAgain.text Passw0rd1", "press BtnSignUp");
		Until("初次使用本軟體");   // signed in, no scan records yet
		Shows("Profile/BtnSubmit");
		Do("set InputField@Profile/Name.text " + name, "set InputField@Profile/Height.text " + height,
			"set InputField@Profile/Weight.text " + weight, "press BtnSubmit");
		Shows("MainUI/FirstUseCard/BtnScan");
	}

	public void Dispose()
	{
		Session.Dispose();
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
	}
}
