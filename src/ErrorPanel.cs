using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel listing the errors of the last failed request, one entry a line. Close hides it and the
/// loading overlays that stayed up for it.
/// </summary>
public class ErrorPanel : SingletonMonoBehaviour<ErrorPanel>
{
	public GameObject m_Panel;
	public Text m_ErrorText;
	public bool m_errShow;

	// A scanner error leaves the scan flow's loading panel up until the panel is closed.
	bool m_scannerError;

	public void AddError(string _error)
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("ErrorPanel: " + _error);
		if (m_ErrorText != null)
		{
			m_ErrorText.text += _error + "\n";
		}
		if (m_Panel != null)
		{
			m_Panel.SetActive(true);
		}
		m_errShow = true;
	}

	public void AddScannerError(string _error)
	{
		m_scannerError = true;
		AddError(_error);
	}

	public void Reset()
	{
		if (m_ErrorText != null)
		{
			m_ErrorText.text = string.Empty;
		}
		m_scannerError = false;
	}

	/// <summary>
	/// The close button. The main screen's cards keep MainControl's loading panel up while an error
	/// shows, so it is hidden here.
	/// </summary>
	public void Close()
	{
		m_errShow = false;
		if (m_Panel != null)
		{
			m_Panel.SetActive(false);
		}
		// MainControl and the scan flow exist only in the main scene, not in the logo scene.
		if (FindObjectOfType<MainControl>() != null)
		{
			SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
			if (m_scannerError)
			{
				SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.m_LoadingPanel.SetActive(false);
			}
		}
		Reset();
	}
}
