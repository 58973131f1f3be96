using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Log of the whole app. Every Print goes to standard output through Debug.Log and into a buffer
/// that Log() returns for the feedback upload. Messages up to m_levelLimit also go to the on-screen
/// console of the debug cheat while Switch has turned it on.
/// </summary>
public class DebugLog : SingletonMonoBehaviour<DebugLog>
{
	// Levels: 0 general, 1 request error and text, 2 connection watcher and alert hooks, 3 scan debug.
	public enum InfoType { scanDebug = 3 }
	public enum PRINT_LEVEL { PRINT }

	public Text m_ConsoleText;
	public int m_levelLimit = 0;
	public bool m_enable;
	public int m_consoleMaxLength = 4000;

	StringBuilder m_log = new StringBuilder();

	public void Print(string _msg, int _level = 0)
	{
		if (_msg == null)
		{
			_msg = "Null";
		}
		Debug.Log(_msg);
		m_log.AppendLine(_msg);

		if (m_enable && m_ConsoleText != null && _level <= m_levelLimit)
		{
			string _text = m_ConsoleText.text + _msg + "\n";
			// Keeps only the newest lines on screen.
			if (_text.Length > m_consoleMaxLength)
			{
				_text = _text.Substring(_text.Length - m_consoleMaxLength);
			}
			m_ConsoleText.text = _text;
		}
	}

	public void Print(string _msg, TEST_LEVEL _level)
	{
		Print(_msg, 0);
	}

	public void Print(string _msg, PRINT_LEVEL _level)
	{
		Print(_msg, 0);
	}

	public void Switch(bool _on)
	{
		m_enable = _on;
		if (m_ConsoleText != null)
		{
			m_ConsoleText.gameObject.SetActive(_on);
		}
	}

	public void ChangeDebugLevel(int _level)
	{
		m_levelLimit = _level;
	}

	public string Log()
	{
		return m_log.ToString();
	}
}
