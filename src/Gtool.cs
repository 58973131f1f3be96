using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Analytics calls of the app, handed on to the scene's GoogleAnalyticsV3 tracker. Without a
/// tracker the calls do nothing.
/// </summary>
public class Gtool : SingletonMonoBehaviour<Gtool>
{
	public GoogleAnalyticsV3 m_googleAnalytics;

	// When each screen was opened, for LogScanUITime; and when the scan session started.
	Dictionary<string, float> m_screenTime = new Dictionary<string, float>();
	float m_scanStartTime;

	GoogleAnalyticsV3 Tracker()
	{
		if (m_googleAnalytics == null)
		{
			m_googleAnalytics = FindObjectOfType<GoogleAnalyticsV3>();
		}
		return m_googleAnalytics;
	}

	public void LogUI(string _screen)
	{
		m_screenTime[_screen] = Time.time;
		if (Tracker() != null) Tracker().LogScreen(_screen);
	}

	public void LogEvent(string _category, string _action, string _label)
	{
		if (Tracker() != null) Tracker().LogEvent(_category, _action, _label, 0);
	}

	/// <summary>
	/// A scan flow event; its value is the seconds since the scan button (_start true) was pressed.
	/// </summary>
	public void LogScanEvent(string _category, string _action, string _label, bool _start)
	{
		if (_start)
		{
			m_scanStartTime = Time.time;
		}
		if (Tracker() != null) Tracker().LogEvent(_category, _action, _label, (long)(Time.time - m_scanStartTime));
	}

	/// <summary>
	/// Time spent on a screen that LogUI opened, sent when the flow leaves it.
	/// </summary>
	public void LogScanUITime(string _screen, bool _final)
	{
		float _start;
		if (m_screenTime.TryGetValue(_screen, out _start))
		{
			LogTime("ScanFlow", _screen, null, Time.time - _start);
		}
	}

	public void LogTime(string _category, string _name, string _label, float _seconds)
	{
		if (Tracker() != null) Tracker().LogTiming(_category, (long)(_seconds * 1000), _name, _label);
	}

	public void LoginBy(string _category, string _action, string _label)
	{
		LogEvent(_category, _action, _label);
	}
}
