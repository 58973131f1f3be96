/*
 * Runs the startup screen: asks the Android activity for permissions, checks the server for a
 * newer build, then either prompts the user to update or hands over to the loading bar. CheckVer
 * passes two callbacks to the SendMsg coroutine. SendMsg adds the API key and headers, sends the
 * request, removes its watcher child object and calls one of the callbacks. The native alert
 * handlers are attached only while an update prompt is pending, and m_nativeEventEable records
 * whether they are attached. NormalErrorHandeling turns a failed request into lines on the shared
 * ErrorPanel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using NativeAlert;
using DG.Tweening;
using SimpleJSON;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class UI_Logo : SingletonMonoBehaviour<UI_Logo> {
	
	public UI_Manager m_UI_Manager;
	public GameObject m_Closets_UI;
	public GameObject m_LogPanel;
	public UI_SceneLoadAsync m_loadinBar;
	
	/// <summary>
	/// True while OnAlertFinish and OnAlertCancel are attached to NativeAlertListener; OnEnable
	/// sets it and OnDisable clears it.
	/// </summary>
	public bool m_nativeEventEable;

	public GameObject m_errPanel;

	[Range(0, 3)]
	public float m_FadeTime = 1f;

	public string m_Domain = "https://dev.server.example";
	public string m_APP_Key = "YOUR_API_KEY";

	/// <summary>
	/// Sent as the ver query value and compared with the server's ver_code in CheckVer.
	/// </summary>
	public int m_BuildNumber;
	
	// Use this for initialization
	void Start () 
	{
		
		// Unity has already run OnEnable before Start, so this detaches the handlers it attached;
		// they are attached again only when CheckVer finds a newer build.
		OnDisable();
		
		m_errPanel.SetActive(false);
		
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
		// Step 1, 先問使用者一切!
		SingletonMonoBehaviour<DebugLog>.Instance.Print("叫使用者同意一切!!");
		// Calls the Java method RequestPermissions on the current Unity activity through JNI.
		jo.Call("RequestPermissions") ;
	}

	void Update()
	{

	}

	public void CloseClosetUI()
	{

		m_LogPanel.GetComponent<CanvasGroup>().alpha = 0f;
		// Alpha is forced to 0 first so the one-second fade always starts from fully hidden.
		m_LogPanel.GetComponent<CanvasGroup>().DOFade(1f, 1f);
		m_UI_Manager.CloseClothsetUI_Step1();



	}
	
	
	public void CloseItSelf()
	{		
		m_LogPanel.GetComponent<CanvasGroup>().alpha = 1f;
		// The panel is deactivated only after the fade completes, so it stays visible while it
		// fades out.
		m_LogPanel.GetComponent<CanvasGroup>().DOFade(0f, 1f).OnComplete(() => m_LogPanel.gameObject.SetActive(false));
	}


	public void CheckLogin()
	{
		
		if(m_loadinBar != null)
		{
			// Every path in CheckVer that does not prompt for an update ends here; with no loading
			// bar assigned the call does nothing.
			m_loadinBar.Init();
		}
	}


	public void CheckVer()
	{
		string path = string.Empty;
		path = "/api/v1/updates/check?app=cloudzet_android&ver=" + m_BuildNumber;
		
		JSONClass json = new JSONClass();
		json["haha"] = string.Empty;
		
		string _httpPath = m_Domain + path;
		// Any response without a newer ver_code goes on to CheckLogin, including an unparsable
		// body or a missing field; only a newer build stops the flow with the update alert.
		Action<WWW> _succeedCB = delegate (WWW request) 
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("CheckVer _succeedCB", 0);

			JSONNode _json = JSONNode.Parse (request.text);
			if (_json != null) 
			{	
				string _app = (string)_json["app"];
				string _severity = (string)_json["severity"];
				string _verCode = (string)_json["ver_code"];
				string _verName = (string)_json["ver_name"];
				string _minVer = (string)_json["min_ver"];
				string _url = (string)_json["url"];
				string _comment = (string)_json["comment"];

				// A non-empty ver_code leads to either the alert or loading; without one, loading.
				if(_verCode != null && _verCode != string.Empty)
				{
					int serverVer = int.Parse(_verCode);

					// For example, with m_BuildNumber 40, ver_code "42" shows the alert and "40"
					// continues to CheckLogin.
					if(serverVer > m_BuildNumber)
					{
						// Handlers are attached before the alert is shown so that the button press
						// reaches OnAlertFinish.
						OnEnable();	
						AndroidNativeAlert.ShowAlert(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_hint"), LanguageManager.Instance.GetTextValue("Cloudzet.078_new_update"), "OK");
					}
					else
					{
						CheckLogin();
					}


				}
				else
				{
					CheckLogin();
				}
				
			}
			else
			{
				CheckLogin();
			}
			
			
		};
		// A failed version check does not block startup; it continues as if no update were needed.
		Action<WWW> _errorCB = delegate (WWW request)
		{
			CheckLogin();
			
			
		};
		
		// Passes no body and the literal token "null", so SendMsg sends no access-token header.
		StartCoroutine (SendMsg (601, _httpPath, null, "null", _succeedCB, _errorCB));
		
	}
	
	
	IEnumerator SendMsg(int _msgIndex, string _httpPath, JSONClass _json = null, string _token = "null", Action<WWW> _succeedCB = null, Action<WWW> _errorCB = null)
	{
		
		UTF8Encoding _encoding = new UTF8Encoding ();
		
		WWWForm _form = new WWWForm ();
		
		// The key is joined with & when the path already has a query; CheckVer's path contains
		// "?app=", so it gets "&apikey=" appended.
		if (_httpPath.IndexOf("?") != -1)
		{
			_httpPath = _httpPath + "&apikey=" + m_APP_Key;
		}
		else
		{
			_httpPath = _httpPath + "?apikey=" + m_APP_Key;
		}
		
		Dictionary<string, string> postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Content-Type", "application/json");
		// The token is compared with the string "null", not with a null reference; that string is
		// the default and means no token.
		if (_token != "null")
		{
			postHeader.Add ("X-User-Access-Token", _token);
			
		}
		
		WWW request;
		
		if (_json != null) 
		{
			
			Debug.Log("request string: " + _json.ToString()); 
			SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>request string: </color>" + _json.ToString());
			
			
			byte[] body = System.Text.Encoding.UTF8.GetBytes(_json.ToString());
			// Supplying a body makes WWW send a POST.
			request = new WWW(_httpPath, body, postHeader);
		}
		else
		{
			
			request = new WWW(_httpPath, null, postHeader);
		}
		



		// Every message index except 11 and 13 gets a NetConnectionTool child that watches the
		// request, named after the index, for example "connect(601)".
		if (_msgIndex != 11 &&  _msgIndex !=13 )
		{
			GameObject _connectionCheck = new GameObject ();
			_connectionCheck.name = "connect(" + _msgIndex + ")";
			_connectionCheck.AddComponent<NetConnectionTool> ().StatCheck (request, _msgIndex, 10f, _succeedCB, _errorCB);
			_connectionCheck.transform.parent = transform;
		}

		yield return request;
		
		// Removes only the watcher bound to this request and leaves watchers of other requests in
		// place.
		NetConnectionTool[] _connectionCheckList = GetComponentsInChildren<NetConnectionTool>();
		foreach (NetConnectionTool _check in _connectionCheckList) 
		{
			if (_check.m_wwwRequest == request)
			{
				Destroy(_check.gameObject);
				
			}
			
		}
		
		// At most one callback runs; if the callback matching the outcome is null, nothing is
		// called.
		if (_succeedCB != null && request.error == null) 
		{
			_succeedCB(request);
			yield break;
		}
		
		if (request.error != null && _errorCB != null)
		{
			_errorCB(request);
			yield break;
			
		}

	}

	/// <summary>
	/// Rebuilds the ErrorPanel contents from a failed request: a code taken from the body or the
	/// error text, a hint chosen by network reachability, and the raw error string.
	/// </summary>
	public void NormalErrorHandeling(WWW request)
	{
		SingletonMonoBehaviour<ErrorPanel>.Instance.Reset();

		if(request != null)
		{

			
			var json = JSON.Parse(request.text);
			
			string errCode = string.Empty;

			if(json == null)
			{
				// When the body is not JSON, the code is the first three characters of the error
				// text plus "00", so "404 Not Found" gives "40400".
				errCode = request.error.Substring( 0, 3 );
				errCode+= "00";
			}
			else
			{
				if(json["error"] != null && json["error"]["errno"] != null )
				{	
					
					
						errCode = (string)json["error"]["errno"];
					
				}
				else if (json["status"] != null)
				{
						// A status of 500 becomes "50000", the same form as the non-JSON case.
						errCode = (string)json["status"];
						errCode += "00";


				}
			}
				
			string hint = string.Empty;
			
			
			// Reachability, not the error code, decides the hint, and losing the network also
			// clears NetReachability's flag.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				
				SingletonMonoBehaviour<NetReachability>.Instance.m_netStatus = false;
				hint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
			}
			else
			{
				hint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
				
			}
			
			SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + 601 + ")有error Hint =   " + hint + "</color>");
			

			
			
			// When neither errno nor status is present, the hint is shown without a code prefix.
			if(errCode == string.Empty)
			{
				SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(hint);
			}
			else
			{
				SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(errCode+ ": " + hint);
			}

			if(request.error != null && request.error != string.Empty)
			{
				SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
			}

				

		}
		else
		{
			SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
		}
	}
	
	
	void OnEnable() 
	{
		
		// The flag stops a second subscription when both Unity and CheckVer call this method.
		if(m_nativeEventEable == false)
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("啟用登出開關偵測", 2);

			NativeAlertListener.onCancel += OnAlertCancel;
			NativeAlertListener.onFinish += OnAlertFinish;	
			m_nativeEventEable = true;
		}
	}
	
	
	void OnDisable() 
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("關閉登出開關偵測", 2);
		// Runs unconditionally; removing a handler that is not attached leaves the event
		// unchanged.
		NativeAlertListener.onFinish -= OnAlertFinish;
		NativeAlertListener.onCancel -= OnAlertCancel;
		m_nativeEventEable = false;
		
		
	}
	
	void OnAlertFinish(string clickedBtn)
	{
		
		SingletonMonoBehaviour<DebugLog>.Instance.Print("Native 被按了..." + clickedBtn);
		// Only "OK" and "No" act; any other button text is just logged and leaves the handlers
		// attached.
		if(clickedBtn == "OK")
		{
			OpenAppStore();

		}
		else if(clickedBtn == "No")
		{
			OnDisable();
		}
	}
	
	/// <summary>
	/// Dismissing the alert detaches the handlers without opening the store.
	/// </summary>
	void OnAlertCancel()
	{
		
		SingletonMonoBehaviour<DebugLog>.Instance.Print("取消登出", 2);
		OnDisable();
	}

	public void OpenAppStore()
	{
		Application.OpenURL("market://details?id=com.example.mtm");
	}
	
}
