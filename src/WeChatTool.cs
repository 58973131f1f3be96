/*
 * Bridges WeChat login between Unity and the Android activity. LoginWeChat calls a Java method on
 * the current activity, and the native side reports back through messages to WeChatCodeGet,
 * WeChatAccessToken, WeChatOpenID or WeChatLoginFail. With an authorization code,
 * fireAuthorization exchanges it at WeChat's OAuth access_token endpoint, stores the token and
 * openid, then has NetProtocol send message 201.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using NativeAlert;

public class WeChatTool : SingletonMonoBehaviour<WeChatTool>
{
	public string m_AccessToken;
	public string m_OpenID;

	string subject = "WORD-O-MAZE";
    string body = "PLAY THIS AWESOME. GET IT ON THE PLAYSTORE";

    static string APP_ID = "WECHAT_APP_ID_PLACEHOLDER";
	static string SECRET = "WECHAT_APP_SECRET_PLACEHOLDER";

	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	public void LoginWeChat()
	{
		// These AndroidJavaClass calls only work on an Android player.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

		DebugLog.Instance.Print("Call Sam WeChat login", 0);
		jo.Call("LoginWeChat");
	}

	public void ReceiveFromWeChat(string _msg)
	{
		JSONNode itemsNode = JSONNode.Parse(_msg);
	}

	public void AndroidFuncTest()
    {
		DebugLog.Instance.Print("點了要觸發外掛的按鈕", 0);
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

		jo.Call("TestObjPrint");
	}
	public void CallFromPlugin(string _s)
	{
		DebugLog.Instance.Print("外掛傳回東西了： " + _s, 0);

	}


    public void WeChatCodeGet(string _code)
    {
		DebugLog.Instance.Print("WeChat 傳回 code： " + _code, 0);

		StartCoroutine(fireAuthorization(_code));

	}


	/// <summary>
	/// Runs the code exchange directly with a supplied code, without the native login step.
	/// </summary>
	public void WeChatPCTest(string _code)
    {
		StartCoroutine(fireAuthorization(_code));
	}


	IEnumerator fireAuthorization(string _code)
	{
		DebugLog.Instance.Print("請求 WeChat access_token...", 0);
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
		Dictionary<string, string> postHeader = new Dictionary<string, string>();
		postHeader.Add("Content-Type", "application/json");

		// The code is appended as is, and the app secret travels in the query; the following log
		// line masks it.
		string _url = "https://api.weixin.qq.com/sns/oauth2/access_token?appid=" + APP_ID + "&secret=" + SECRET + "&code="+ _code + "&grant_type=authorization_code";
		DebugLog.Instance.Print(_url.Replace(SECRET, "***"), 0);
		WWW request = new WWW(_url);

		yield return request;

		// The response is branched three ways: a null parse result, a present errcode field, or
		// otherwise success.
		var N = JSONNode.Parse(request.text);
		if (N == null)
		{
			DebugLog.Instance.Print("<color=#ff3300ff>request error:  " + request.error + "</color>", 0);
		}
		else if (N["errcode"] != null)
		{
			DebugLog.Instance.Print("<color=#ff3300ff>request error:  " + (string)N["errcode"] + "</color>", 0);
			DebugLog.Instance.Print("<color=#ff3300ff>request error:  " + (string)N["errmsg"] + "</color>", 0);

		}
		else
        {
			// Only the access token and openid are stored on the instance; the other fields are
			// read into locals.
			m_AccessToken = (string)N["access_token"];
			int expireSecs = N["expires_in"].AsInt;
			string refreshToken = (string)N["refresh_token"];
			m_OpenID = (string)N["openid"];
			string scope = (string)N["scope"];
			string unionid = (string)N["unionid"];

			// Sent only on success, after both fields are stored.
			NetProtocol.Instance.SendMessage_201();
		}
    }

	public void WeChatAccessToken(string _accessToken)
	{
		m_AccessToken = _accessToken;
	}
    public void WeChatOpenID(string _id)
    {
		m_OpenID = _id;
    }

    /// <summary>
    /// Every error code gets the same handling: log at level 2, a native alert saying WeChat is not
    /// installed, and the login loading panel is hidden.
    /// </summary>
    public void WeChatLoginFail(string errCode)
    {
		DebugLog.Instance.Print(errCode, 2);
		AndroidNativeAlert.ShowAlert(string.Empty, "你沒有安裝微信", "OK");
		UI_LoginFlowControl.Instance.m_LoadingPanel.gameObject.SetActive(false);
	}
}
