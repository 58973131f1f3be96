// Stand-in for the SmartLocalization plug-in: LanguageManager.Instance with ChangeLanguage(code) and
// GetTextValue(key). The texts are key=value lines (UTF-8) in
// <AppContext.BaseDirectory>/Resources/Localization/<code>.txt; "\n" in a value becomes a line break.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager s_instance;
		public static LanguageManager Instance { get { return s_instance ?? (s_instance = new LanguageManager()); } }

		Dictionary<string, string> m_texts = new Dictionary<string, string>();
		string m_code;

		LanguageManager() { ChangeLanguage("en"); }

		/// <summary>Loads the texts of "en", "zh-TW" or "zh-CN"; they are in use at once.</summary>
		public void ChangeLanguage(string code)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", code + ".txt");
			if (!File.Exists(path))
			{
				Debug.Log("[localization] no texts for language " + code + " (" + path + ")");
				return;
			}
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int eq = line.IndexOf('=');
				if (eq <= 0) continue;
				texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			m_texts = texts;
			m_code = code;
		}

		/// <summary>A key with no text gives the key itself (and a line on the output).</summary>
		public string GetTextValue(string key)
		{
			if (key != null && m_texts.TryGetValue(key, out string text)) return text;
			Debug.Log("[localization] missing key " + key + " in " + m_code);
			return key;
		}
	}
}
