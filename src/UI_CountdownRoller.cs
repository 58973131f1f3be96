using UnityEngine;
using System.Collections;

/// <summary>
/// Scan progress counter under ScanProgress: m_CurrentTime rises from 0 to 100 (a percentage) by
/// m_stepSize every m_duration seconds, and ScanProgress follows each step. The last step waits for
/// the server's finish: whichever of the two comes first sets m_waitFinish, the second one ends it.
/// </summary>
public class UI_CountdownRoller : MonoBehaviour
{
	public float m_CurrentTime;
	public float m_duration = 1f;
	public float m_stepSize = 10f;
	public bool m_waitFinish;

	Coroutine m_Coroutine;

	/// <summary>
	/// Keeps m_waitFinish: the server may have finished before the counter started.
	/// </summary>
	public void StartCountdown()
	{
		if (m_Coroutine != null)
		{
			StopCoroutine(m_Coroutine);
		}
		m_CurrentTime = 0f;
		Sync();
		m_Coroutine = StartCoroutine(Roll());
	}

	IEnumerator Roll()
	{
		while (m_CurrentTime < 100f)
		{
			yield return new WaitForSeconds(m_duration);
			if (m_CurrentTime + m_stepSize < 100f)
			{
				m_CurrentTime += m_stepSize;
			}
			else if (m_waitFinish)
			{
				// The server finished first.
				m_CurrentTime = 100f;
			}
			else
			{
				// Holds here; ScanProgress.FinishByServerMsg calls FinishByMsg.
				m_waitFinish = true;
				m_Coroutine = null;
				yield break;
			}
			Sync();
		}
		m_Coroutine = null;
	}

	public void FinishByMsg()
	{
		m_CurrentTime = 100f;
		Sync();
	}

	public void Reset()
	{
		if (m_Coroutine != null)
		{
			StopCoroutine(m_Coroutine);
			m_Coroutine = null;
		}
		m_CurrentTime = 0f;
		m_waitFinish = false;
	}

	/// <summary>
	/// At 100 ScanProgress hides this object and moves the scan flow on.
	/// </summary>
	void Sync()
	{
		ScanProgress _progress = GetComponentInParent<ScanProgress>();
		_progress.m_PercentageText.text = (int)m_CurrentTime + "%";
		_progress.ArrowAndPicSync();
	}
}
