using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The ten-second countdown before the scan starts, shown on this object's Text. When it ends the
/// scan flow moves on (step 5 to 6). Deactivating the object stops it.
/// </summary>
public class UI_CountDown : MonoBehaviour
{
	public int m_seconds = 10;

	Coroutine m_Coroutine;

	/// <summary>
	/// A second call restarts the count instead of running two.
	/// </summary>
	public void StartCountdown()
	{
		if (m_Coroutine != null)
		{
			StopCoroutine(m_Coroutine);
		}
		m_Coroutine = StartCoroutine(CountDown());
	}

	IEnumerator CountDown()
	{
		Text _text = GetComponent<Text>();
		for (int i = m_seconds; i > 0; i--)
		{
			_text.text = i.ToString();
			yield return new WaitForSeconds(1f);
		}
		_text.text = "0";
		m_Coroutine = null;
		SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.NextStep();
	}
}
