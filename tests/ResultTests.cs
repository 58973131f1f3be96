using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using ScanService;
using UnityEngine;
using Xunit;
using static AppRun;

// Jobs 8, 13, 16 and 17: the scan result view, the web viewer bridge, the model file conversion
// through ObjLoader, and model loading and framing.
public class ResultTests
{
	const string User = "a@b.example";
	static readonly (string row, string girth)[] Rows =
	{
		("01_Neck", "Collar Circumference"), ("02_Chest", "Chest Circumference"), ("03_Waist", "Narrow Waist Circumference"),
		("05_Hip", "Hip Circumference"), ("06_UpperArm", "Left Upper Arm Circumference"), ("07_Thigh", "Left Thigh Circumference")
	};

	// A scan record as the service builds one at the end of a scan: the body, its .tgs, OBJ and
	// measurements (Line and Value).
	static ScanRecord Record(string tid, double height, Server server = null)
	{
		var body = new BodyModel(height, 65);
		var rec = new ScanRecord
		{
			Id = Guid.NewGuid().ToString(), Tid = tid, Username = User, UpdatedAt = DateTime.UtcNow, Height = height, Weight = 65,
			Tgs = TgsWriter.Write(body.Vertices, body.Faces), Obj = body.ToObj(),
			VertexCount = body.Vertices.Count, FaceCount = body.Faces.Count
		};
		JsonObject line = new JsonObject(), value = new JsonObject();
		foreach (var g in body.Girths)
		{
			line[g.Name] = new JsonArray(g.Points.Select(p => (JsonNode)new JsonObject { ["x"] = p[0], ["y"] = p[1], ["z"] = p[2] }).ToArray());
			value[g.Name] = Math.Round(g.Perimeter, 1);
		}
		rec.MeasurementJson = new JsonObject { ["Line"] = line, ["Value"] = value }.ToJsonString();
		if (server != null) lock (server.Sync) server.Records.Add(rec);
		return rec;
	}

	static void AssertRows(AppRun app, ScanRecord rec, bool inch)
	{
		var values = JsonNode.Parse(rec.MeasurementJson)["Value"];
		foreach (var (row, girth) in Rows)
		{
			float cm = (float)values[girth].GetValue<double>();
			app.Shows(row + "/ValueText: \"" + (inch ? cm / 2.54f : cm).ToString("0.0") + "\"");
		}
	}

	static Transform Anchor => GameObject.Find("CamAnchor").transform;
	static CameraWork CamWork => Camera.main.GetComponent<CameraWork>();

	static Mesh LoadedMesh() => ObjLoader.Instance.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;

	static string Served(AppRun app, string path) => new HttpClient().GetStringAsync(app.Session.ServiceUrl + path).Result;

	// Job 8: the profile card opens the last scan (newest local file with another tid: 302 + 303),
	// the result view's unit switch, body point, detail panel, camera reset and close; the next start
	// keeps the unit and opens the now matching local file without a download.
	[Fact]
	public void ResultViewFromTheProfileCard()
	{
		using var app = new AppRun("--timescale", "5");
		app.Start();
		app.SignUp(User, "Alice", 170, 65);
		var rec = Record("5c4a11d0e9f1", 170, app.Session.Server);
		app.Do("call NetProtocol SendMessage_301");
		app.Until("取得最後一次的掃描檔id");   // the app has the record
		File.WriteAllText(Path.Combine(app.Data, "TGSModel", "0a0a0a0a0a0a.tgs"), "an older scan");

		app.Do("call UI_ProfileCardUnit@ProfileCard OpenBodyDetailScene");
		app.UntilAll("掃描的模型座標", "/size_xt -> 200");
		Assert.Equal(rec.Tgs, File.ReadAllBytes(Path.Combine(app.Data, "TGSModel", rec.Tid + ".tgs")));
		AssertRows(app, rec, false);
		Assert.Equal(rec.VertexCount, LoadedMesh().vertices.Length);
		app.Shows("MeasurementTitle: \"Unit: cm\"");

		app.Do("call UI_ScanBodyViewer SwichUnit -1");
		AssertRows(app, rec, true);
		app.Shows("MeasurementTitle: \"Unit: inch\"");
		app.Do("call LocalizationFunction SwitchLanguage zh-TW");
		app.Shows("MeasurementTitle: \"單位: inch\"");
		Assert.Equal("1", JsonNode.Parse(File.ReadAllText(Path.Combine(app.Data, "User.data")))["Unit"].ToString());

		var lines = ModelMeasureLines.Instance;
		var hip = lines.m_MeasureBtns[3];
		app.Do("call CameraWork@Point_Hip ClickMe");
		app.Eventually(() => { Near(hip.transform.position, Anchor.position); Assert.Equal(20f, Camera.main.fieldOfView, 2); });
		string screen = app.Shows("05_Hip/Selected: \"◀\"");
		Assert.Equal(new[] { false, false, false, true, false, false }, lines.m_MeasureLines.Select(l => l.gameObject.activeSelf).ToArray());
		Assert.True(lines.m_MeasureLines[3].GetComponent<LineRenderer>().positionCount > 0);
		Assert.DoesNotContain("02_Chest/Selected", screen);

		var panel = GameObject.Find("DetailPanel").transform;
		app.Do("call UI_BodyDetail Expand_Close_DetailUI");
		app.Eventually(() => Assert.Equal(1383f, panel.localPosition.y, 1));
		Assert.DoesNotContain("ScanResultUI/BtnClose", app.Do("show"));
		app.Do("call UI_BodyDetail Expand_Close_DetailUI");
		app.Eventually(() => Assert.Equal(0f, panel.localPosition.y, 1));
		Assert.Contains("ScanResultUI/BtnClose", app.Do("show"));

		app.Do("call \"CameraWork@Main Camera\" ResetCam");
		app.Eventually(() => { Near(CamWork.m_OringinalCamAnchorPos, Anchor.position); Assert.Equal(CamWork.m_OringinalCamFOV, Camera.main.fieldOfView, 2); });

		app.Do("call UI_ScanBodyViewer Close");
		screen = app.Shows("MainUI/ProfileCardsPanel/Content/ProfileCard");
		Assert.DoesNotContain("ScanResultUI", screen);
		Assert.Equal(0, ObjLoader.Instance.transform.childCount);

		app.Do("restart");
		app.Start();
		int mark = app.Log.Length;
		app.Do("call UI_ProfileCardUnit@ProfileCard OpenBodyDetailScene");
		app.Until("掃描的模型座標");
		AssertRows(app, rec, true);
		app.Shows("MeasurementTitle: \"Unit: inch\"");
		Assert.Contains("local has last model", app.Log.Substring(mark));
		Assert.DoesNotContain("/tgs ->", app.Log.Substring(mark));
	}

	// Job 8, the service down: the card's record request fails, so the newest local model opens with
	// the measurements kept from the last scan.
	[Fact]
	public void ProfileCardOpensTheNewestLocalModelWhenTheServiceIsDown()
	{
		using var app = new AppRun("--timescale", "5", "--service", AppRun.NoService());
		app.Start();
		var older = Record("111111111111", 150);
		var newest = Record("222222222222", 180);
		string dir = Path.Combine(app.Data, "TGSModel");
		File.WriteAllBytes(Path.Combine(dir, older.Tid + ".tgs"), older.Tgs);
		File.SetLastWriteTime(Path.Combine(dir, older.Tid + ".tgs"), DateTime.Now.AddDays(-1));
		File.WriteAllBytes(Path.Combine(dir, newest.Tid + ".tgs"), newest.Tgs);
		File.WriteAllText(Path.Combine(app.Data, "catch_MeasurementData.msd"), newest.MeasurementJson);

		app.Do("call UI_ProfileCardUnit@ProfileCard OpenBodyDetailScene");
		app.Until("掃描的模型座標");
		AssertRows(app, newest, false);
		Assert.Equal(newest.VertexCount, LoadedMesh().vertices.Length);
		Assert.Equal(1800f, ObjLoader.Instance.m_maxSize.y, 0);   // the 180 cm body, scaled by 10
		Assert.False(MainControl.Instance.LoadingPanel.activeSelf);
	}

	// Job 8: after a view-only open (no rescan), a normal open brings the rescan button back when the
	// detail panel collapses.
	[Fact]
	public void NormalOpenAfterAViewOnlyOneShowsRescanOnCollapse()
	{
		using var app = new AppRun("--timescale", "5");
		app.Start();
		app.Do("call MainControl OpenBodyDetaileScen", "call UI_BodyDetail Open",
			"call UI_BodyDetail Expand_Close_DetailUI", "call UI_BodyDetail Expand_Close_DetailUI");
		Assert.Contains("ScanResultUI/BtnReScan", app.Do("show"));
	}

	// Job 16 through the host: the served .tgs becomes the model under ObjLoader with the service's
	// vertex and face counts; a file that is not .tgs is refused and nothing is loaded.
	[Fact]
	public void ServedTgsLoadsThroughObjLoaderAndOtherFilesAreRefused()
	{
		using var app = new AppRun("--timescale", "5");
		app.Start();
		var rec = Record("333333333333", 170, app.Session.Server);
		string tgs = Path.Combine(app.Data, "served.tgs");
		File.WriteAllBytes(tgs, new HttpClient().GetByteArrayAsync(app.Session.ServiceUrl + "/files/" + rec.Id + ".tgs").Result);

		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a phone that writes decimals with a comma
		try { app.Do("call Tgscoverter Converter " + tgs); } finally { CultureInfo.CurrentCulture = culture; }
		app.Until("掃描的模型座標");
		Assert.Equal(rec.VertexCount, LoadedMesh().vertices.Length);
		Assert.Equal(rec.FaceCount, LoadedMesh().triangles.Length / 3);
		Assert.Contains("ScanResultUI/DetailPanel", app.Do("show"));

		app.Do("call ObjLoader ClearAll");
		string notes = Path.Combine(app.Data, "notes.obj");
		File.WriteAllText(notes, Served(app, "/models/" + rec.Id + ".obj"));
		string said = app.Do("call Tgscoverter Converter " + notes, "wait 1");
		Assert.Contains("Not TGS file...", said);
		Assert.DoesNotContain("OpenConverFile", said);
		Assert.Equal(0, ObjLoader.Instance.transform.childCount);
	}

	// Job 17: the newest local model is framed from its bounds and the field of view, ClearAll and
	// ClearAll_II remove it, outerHaven.test loads the OBJ it names, an empty folder opens nothing.
	[Fact]
	public void ObjLoaderFramesTheNewestModelClearsItAndLoadsTheTestObj()
	{
		using var app = new AppRun("--timescale", "5");
		app.Start();
		var older = Record("444444444444", 150);
		var newest = Record("555555555555", 175);
		string dir = Path.Combine(app.Data, "TGSModel");
		File.WriteAllBytes(Path.Combine(dir, older.Tid + ".tgs"), older.Tgs);
		File.SetLastWriteTime(Path.Combine(dir, older.Tid + ".tgs"), DateTime.Now.AddDays(-1));
		File.WriteAllBytes(Path.Combine(dir, newest.Tid + ".tgs"), newest.Tgs);

		app.Do("call ObjLoader OpenDefaultObj");
		app.Until("掃描的模型座標");
		var loader = ObjLoader.Instance;
		Bounds b = loader.m_loaderObj[0].GetComponent<Renderer>().bounds;
		Assert.Equal(1750f, b.size.y, 0);
		var cam = Camera.main;
		float fov = Mathf.Min(cam.fieldOfView, 2f * Mathf.Atan(Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2) * cam.aspect) * Mathf.Rad2Deg);
		float distance = b.size.magnitude / 2 / Mathf.Sin(fov * Mathf.Deg2Rad / 2) * loader.m_radius;
		Assert.Equal(b.center.z - distance, cam.transform.localPosition.z, 0);
		Assert.Equal(distance + 200, loader.m_3dCanvas.planeDistance, 0);
		Near(b.center - Vector3.up * loader.m_camUpShift * b.center.y, Anchor.position);
		Assert.Equal(SCENE_STATUS.MODEL_VIEW, MainControl.Instance.m_CurrScenStatus);

		app.Do("call ObjLoader ClearAll");
		Assert.Equal(0, loader.transform.childCount);

		Directory.CreateDirectory(Path.Combine(app.Data, "obj"));
		File.WriteAllText(Path.Combine(app.Data, "obj", "jac_AP20k.obj"), older.Obj);
		app.Do("call outerHaven test");
		app.Until("掃描的模型座標");
		Assert.Equal(older.VertexCount, LoadedMesh().vertices.Length);
		app.Do("call ObjLoader ClearAll_II");
		Assert.Equal(0, loader.transform.childCount);

		foreach (var f in Directory.GetFiles(dir)) File.Delete(f);
		string said = app.Do("call ObjLoader OpenDefaultObj");
		Assert.Contains("= False", said);
		Assert.Contains("本機沒有檔案", said);
	}

	// Job 13: the page loads a served OBJ (framed, loading hidden, model view), focuses body point 2,
	// resets the camera; in the web build a body point click goes to the page; a missing OBJ loads
	// nothing.
	[Fact]
	public void WebViewerLoadsFocusesAndResets()
	{
		using var app = new AppRun("--timescale", "5");
		app.Start();
		var rec = Record("666666666666", 170, app.Session.Server);
		app.Do("call GameObject@MainCanvas/LoadingPanel SetActive true");
		app.Do("call WebDataTransfer SendToUityWeb \"loadObj#:" + app.Session.ServiceUrl + "/models/" + rec.Id + ".obj\"");
		app.Until("planeDistance");
		Assert.DoesNotContain("Exception", app.Log);
		Assert.False(MainControl.Instance.LoadingPanel.activeSelf);
		Assert.Equal(SCENE_STATUS.MODEL_VIEW, MainControl.Instance.m_CurrScenStatus);
		Assert.Equal(rec.VertexCount, LoadedMesh().vertices.Length);
		Assert.Equal(1700f, ObjLoader.Instance.m_maxSize.y, 0);   // the 170 cm body in the units of the converted .tgs
		Assert.Equal(180f, ObjLoader.Instance.transform.GetChild(0).eulerAngles.y, 1);   // turned as a converted model is, to its body points
		Vector3 home = CamWork.m_OringinalCamAnchorPos;

		var waist = ModelMeasureLines.Instance.m_MeasureBtns[2];
		app.Do("call WebDataTransfer SendToUityWeb clickBody#:2");
		app.Eventually(() => { Near(waist.transform.position, Anchor.position); Assert.Equal(20f, Camera.main.fieldOfView, 2); });
		Assert.True(ModelMeasureLines.Instance.m_MeasureLines[2].gameObject.activeSelf);
		Assert.DoesNotContain("ExternalCall", app.Log);

		app.Do("call WebDataTransfer SendToUityWeb resetCamera");
		app.Eventually(() => { Near(home, Anchor.position); Assert.Equal(CamWork.m_OringinalCamFOV, Camera.main.fieldOfView, 2); });

		app.Do("set BuildVersion.m_buildVersion Unity_client");
		Assert.Contains("ExternalCall: focusBody(3)", app.Do("call CameraWork@Point_Hip ClickMe"));

		string said = app.Do("call WebDataTransfer SendToUityWeb \"loadObj#:" + app.Session.ServiceUrl + "/models/none.obj\"", "wait 1");
		Assert.DoesNotContain("planeDistance", said);
		Assert.Equal(0, ObjLoader.Instance.transform.childCount);
	}
}
