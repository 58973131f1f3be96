/*
 * Watches a single WWW request each frame after StatCheck starts it, and flags it as stalled when
 * its progress stays below 1 and unchanged for longer than timeOut seconds. A stall is reported to
 * NetReachability, whose callback runs ErrorHandel. That calls the caller's error callback, or
 * else falls back to NetProtocol's error handling. On completion, or on that fallback, Bye
 * destroys the whole game object, so each instance serves one request.
 */
using UnityEngine;
using System;

public class NetConnectionTool : MonoBehaviour 
{
	public WWW m_wwwRequest;
	private bool checkFlag;
	private float currTime;
	private float currProgress;
	private float totalTime;
	/// <summary>
	/// Stall limit in seconds; StatCheck replaces this, with 10 when no argument is given.
	/// </summary>
	private float timeOut = 2.5f;
	private int msgIndex = -1;

	private Action<WWW> m_succeedCB;
	private Action<WWW> m_errorCB;


	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( checkFlag == false )
			return;
		// The stall timer runs while progress stays at currProgress; new progress restarts it.
		if ( m_wwwRequest != null && m_wwwRequest.progress < 1 && m_wwwRequest.progress == currProgress )
		{
			float t = Time.deltaTime;
			currTime += t;
			// currTime counts only the current stall, while totalTime keeps the request's whole
			// elapsed time for the logs.
			totalTime += t;
			// Fires after timeOut seconds without progress.
			if ( currTime > timeOut )
			{
				SingletonMonoBehaviour<DebugLog>.Instance.Print( "<color=#E0A026ff>訊息(" + msgIndex + "): </color>TimeOut (totalTime: " + totalTime + ")", 2 );
				SingletonMonoBehaviour<NetReachability>.Instance.UpdateStatus( false,
				 (WWW request) => {
					ErrorHandel();
				}
				);
				// Stops checking after a single timeout so the failure is reported once.
				checkFlag = false;
			}
		}
		else if ( m_wwwRequest.progress >= 1 )
		{

			
			SingletonMonoBehaviour<DebugLog>.Instance.Print( "<color=#E0A026ff>訊息(" + msgIndex + "): </color>完成 (totalTime: " + totalTime + ")", 2 );
			Bye();
		}
		else
		{
			// New progress restarts the stall timer. For example, with timeOut 10, progress that
			// moves from 0.3 to 0.4 at 9 s gives the request another full 10 s.
			currProgress = m_wwwRequest.progress;
			currTime = 0f;
		}
	}

	void ErrorHandel()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print( "<color=#E0A026ff>訊息(" + msgIndex + "): </color>ErrorHandel", 2 );

		if ( m_errorCB != null )
		{
			// The error callback receives null instead of a request. The object is not destroyed
			// on this path, and checking has already stopped.
			m_errorCB( null );
		}
		else
		{
			SingletonMonoBehaviour<NetProtocol>.Instance.ErrorHandeling( msgIndex, string.Empty, false );
			SingletonMonoBehaviour<DebugLog>.Instance.Print( "<color=#E0A026ff>訊息(" + msgIndex + "): </color>失敗 (totalTime: " + totalTime + "), Time:" + DateTime.Now, 2 );
			Bye();
		}
	}

	/// <summary>
	/// Must be called before Update does anything, since checkFlag starts false. Each call resets
	/// all counters and replaces the request and callbacks.
	/// </summary>
	public void StatCheck( WWW _www, int _msgIndex, float _timeOut = 10, Action<WWW> _succeedCB = null, Action<WWW> _errorCB = null)
	{
		m_wwwRequest = _www;
		currTime = 0f;
		totalTime = 0f;
		currProgress = 0f;
		checkFlag = true;
		msgIndex = _msgIndex;
		timeOut = _timeOut;
		m_succeedCB = _succeedCB;
		m_errorCB = _errorCB;

		SingletonMonoBehaviour<DebugLog>.Instance.Print( "<color=#E0A026ff>訊息(" + msgIndex + "): </color>發送, Time:" + DateTime.Now, 2 );
	}

	public void Bye()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print( "<color=#E0A026ff>訊息(" + msgIndex + "): </color>結束檢查 (totalTime: " + totalTime + ")", 2 );
		checkFlag = false;
		Destroy( gameObject );
	}
}
