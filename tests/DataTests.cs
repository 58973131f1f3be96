/*
 * Checks JsonWrapper's parse into nested dictionaries and lists and the localization tables, with
 * the engine reset before and after each test so no state carries over; the assembly attribute
 * makes all tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.caldafen;
using SmartLocalization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Job 18 and the texts: JsonWrapper, the localization data (job 16, the model file conversion, is in ResultTests).
public class DataTests : IDisposable
{
	public DataTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	[Fact]
	public void JsonWrapperTurnsNestedJsonIntoDictionariesAndLists()
	{
		// Scalars come back as strings, numbers and booleans included.
		Dictionary<string, object> d = JsonWrapper.ParseJson("{\"a\":\"1\",\"b\":[2,{\"c\":true}]}");

		Assert.Equal("1", d["a"]);
		var list = Assert.IsType<List<object>>(d["b"]);
		Assert.Equal("2", list[0]);
		Assert.Equal("true", Assert.IsType<Dictionary<string, object>>(list[1])["c"]);
	}

	[Fact]
	public void JsonWrapperGivesNullForBadJson()
	{
		Assert.Null(JsonWrapper.ParseJson("<html>502 Bad Gateway</html>"));
	}

	[Fact]
	public void EveryTextKeyHasATextInEachLanguageAtOnce()
	{
		// Keys are gathered by scanning the source folder for literal GetTextValue calls; more
		// than 40 guards against a scan that finds nothing, and a lookup that returns its own key
		// counts as missing.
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
			// One error text that differs in all three languages shows every language switch took
			// effect.
			errorTexts.Add(LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01"));
		}
		Assert.Equal(3, errorTexts.Count);
	}
}
