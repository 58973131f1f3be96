using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.caldafen;
using ScanService;
using SmartLocalization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Jobs 16 and 18 and the texts: the model file conversion, JsonWrapper, the localization data.
public class DataTests : IDisposable
{
	readonly StringBuilder m_out = new StringBuilder();
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "datatests-" + Guid.NewGuid().ToString("N"));

	public DataTests()
	{
		Engine.Reset();
		Engine.Output = s => { lock (m_out) m_out.AppendLine(s); };
		Application.persistentDataPath = Directory.CreateDirectory(m_dir).FullName;
	}

	public void Dispose()
	{
		Engine.Reset();
		Engine.Output = Console.WriteLine;
		if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true);
	}

	Tgscoverter Converter()
	{
		var c = new GameObject("Tgscoverter").AddComponent<Tgscoverter>();
		Engine.Frame();   // Start sets up the decryptors
		return c;
	}

	[Fact]
	public void ServedModelFileConvertsToTheSameObj()
	{
		var body = new BodyModel(172, 68);
		string tgs = Path.Combine(m_dir, "scan.tgs");
		File.WriteAllBytes(tgs, TgsWriter.Write(body.Vertices, body.Faces));

		Converter().Converter(tgs);

		string[] obj = File.ReadAllLines(Path.Combine(m_dir, "_tempObj.obj"));
		Assert.Equal(body.Vertices.Count, obj.Count(l => l.StartsWith("v ")));
		Assert.Equal(body.Faces.Count, obj.Count(l => l.StartsWith("f ")));
	}

	[Fact]
	public void AFileThatIsNotTgsIsRefused()
	{
		string path = Path.Combine(m_dir, "model.obj");
		File.WriteAllText(path, "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");

		Converter().Converter(path);

		Assert.Contains("Not TGS file...", m_out.ToString());
		Assert.False(File.Exists(Path.Combine(m_dir, "_tempObj.obj")));
	}

	[Fact]
	public void JsonWrapperTurnsNestedJsonIntoDictionariesAndLists()
	{
		Dictionary<string, object> d = JsonWrapper.ParseJson("{\"a\":\"1\",\"b\":[2,{\"c\":true}]}");

		Assert.Equal("1", d["a"]);
		var list = Assert.IsType<List<object>>(d["b"]);
		Assert.Equal("2", list[0]);
		Assert.Equal("true", Assert.IsType<Dictionary<string, object>>(list[1])["c"]);
	}

	[Fact]
	public void JsonWrapperGivesNullAndALogLineForBadJson()
	{
		Assert.Null(JsonWrapper.ParseJson("<html>502 Bad Gateway</html>"));
		Assert.Contains("JSON parse error", m_out.ToString());
	}

	[Fact]
	public void EveryTextKeyHasATextInEachLanguageAtOnce()
	{
		string src = Path.Combine(AppContext.BaseDirectory, "../../../../src");
		var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
			.SelectMany(f => System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(f), "GetTextValue\\s*\\(\\s*\"([^\"]+)\"").Select(m => m.Groups[1].Value))
			.Distinct().ToList();
		Assert.True(keys.Count > 40);
		var errorTexts = new HashSet<string>();
		foreach (string code in new[] { "zh-TW", "zh-CN", "en" })
		{
			LanguageManager.Instance.ChangeLanguage(code);
			foreach (string key in keys)
				Assert.NotEqual(key, LanguageManager.Instance.GetTextValue(key));
			errorTexts.Add(LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01"));
		}
		Assert.Equal(3, errorTexts.Count);
	}
}
