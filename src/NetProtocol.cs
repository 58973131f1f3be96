/*
 * Talks to the body-scan backend's REST API: account checks, email and phone registration,
 * sign-in, token exchange, profile read and write, scanner session control, scan records and
 * measurements, feedback upload and update checks. Each public SendMessage_N fills a JSON body,
 * builds the URL from m_Domain, sets m_MsgIndex and starts the SendMsg coroutine with optional
 * success and failure callbacks. SendMsg appends the API key, adds the access-token header, runs a
 * NetConnectionTool watchdog and then either calls a callback or passes the response text to
 * ReceiveMessage_N by name. Steps chain through shared fields and User.data: sign-in stores
 * auth_token and provider, and /auth then yields the m_token that later requests send.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.IO;
using System.Linq;
using SmartLocalization;
using NativeAlert;
using SimpleJSON;

/// <summary>
/// Singleton component. The connection watchdogs SendMsg creates are parented under it, and the
/// BroadcastMessage calls made here reach the ReceiveMessage_N and SendMessage_N methods on this
/// object and its children.
/// </summary>
public class NetProtocol : SingletonMonoBehaviour<NetProtocol> {

    /// <summary>
    /// Base URL that every API path is appended to. Start may replace it with the one on a
    /// CheatObj's VertionTool, and any value containing "dev" turns the dev hint on.
    /// </summary>
    public string m_Domain = "https://dev.bodyscan.example";
    /// <summary>
    /// Sent as the apikey query parameter by SendMsg and by SendFeedback, which builds its own URL.
    /// </summary>
    public string m_APP_Key = "YOUR_API_KEY";
    string m_FB_AppID = "YOUR_FACEBOOK_APP_ID";
    public UnityEngine.UI.Text m_testText;

    //註冊資訊
    public string m_email = "test.user@example.com";
    /// <summary>
    /// Kept between steps: SendMessage_0, 91, 95 and 101 store it, and the sign-in chained after
    /// registration or a phone check reads it back from here.
    /// </summary>
    public string m_password = "YOUR_TEST_PASSWORD";
    /// <summary>
    /// Always stored with a "+86" prefix by the phone steps 92, 93, 94 and 95, and reused as the
    /// login name after phone registration.
    /// </summary>
    public string m_phone;
    /// <summary>
    /// Stored by SendMessage_94 and sent again as confirm_token by SendMessage_95, so the code must
    /// be confirmed before phone registration is requested.
    /// </summary>
    public string m_code;


    //認證資訊
    public string m_LoginUserName;
    /// <summary>
    /// Taken from the sign-in response. Together with m_provider and m_LoginUserName it forms the
    /// body of /auth in SendMessage_1 and 111.
    /// </summary>
    public string m_auth_token;
    /// <summary>
    /// Held as text from the sign-in response. SendMessage_1 and 111 run int.Parse on it, so it
    /// must hold digits before /auth is sent.
    /// </summary>
    public string m_provider;
    /// <summary>
    /// Sent as the token field of the Facebook sign-in, SendMessage_2, with provider 1.
    /// </summary>
    public string m_FB_token;
    public string m_cognito_id;

    /// <summary>
    /// The text "null" marks "no token": SendMsg adds X-User-Access-Token only when the token it
    /// receives differs from that text. SendMessage_1 and 111 replace it with the server's
    /// access_token.
    /// </summary>
    public string m_token = "null";
    /// <summary>
    /// Lifetime value copied as an int from expired_in in the /auth response.
    /// </summary>
    public int m_expired_in;
    public string m_ScannerID = "aLBxW2M";
    public string m_session_key = "FFF1";
    public string m_Scanner_Name = "NORMEDOR-Demo1";

    //Log資訊
    public int m_MsgIndex;
    /// <summary>
    /// In SendMsg, a successful response that has no success callback is passed by name to
    /// ReceiveMessage_N only while this is false.
    /// </summary>
    bool m_ReGetToken;
    /// <summary>
    /// The scan transaction id (tid) from SendMessage_7. It goes into the start, wait_scan,
    /// wait_finish, wait_measurement and cancel URLs, and SendMessage_12 empties it once it has
    /// built its cancel URL.
    /// </summary>
    public string m_Transaction_ID;
    /// <summary>
    /// md5 field of the wait_finish response, stored next to the model URLs.
    /// </summary>
    public string m_md5;

    //模型
    public string m_modelURL;
    /// <summary>
    /// Both model URLs come from the wait_finish response and are copied into ObjLoader before any
    /// scene check.
    /// </summary>
    public string m_modelLocalURL;

    //ConsoleText
    public UnityEngine.UI.Text m_consoleText;

    // 錯誤訊息
    public UI_ErrorHandler m_ErrorMsgAnime;

    //登入後回傳是否需更新Profile
    public bool m_LoginFlag;
    /// <summary>
    /// Together with m_LoginFlag, picks which screen SendMessage_5's success notifies. The login
    /// flow wins when both are set, and only the flag that was acted on is cleared.
    /// </summary>
    public bool m_EditorFlag;

    //下載模型的IP
    public JSONArray m_records;
    int m_reverseIndex; //自動校正模型用
    /// <summary>
    /// Position in m_records. SendMessage_301 resets it to 0. A 302 failure and ReceiveMessage_302
    /// advance it, and the 302 success path reads it to choose which record's size data 303
    /// fetches.
    /// </summary>
    int m_currrecordsIndex;
    /// <summary>
    /// Id of the record last requested by 301 (index 0) or by SendMessage_302; m_currRecordTID
    /// holds the tid of record 0 from 301.
    /// </summary>
    public string m_currRecordID;
    public string m_currRecordTID;


    //檢查網路
    public bool m_testErrorOnThisRequest;
    /// <summary>
    /// Watchdog timeout in seconds for messages 11 (wait_finish) and 13 (wait_measurement). Every
    /// other request gets 10 seconds.
    /// </summary>
    public float m_ScanResultWaitTime = 90f;

    //可於Scaning Scene中指定某個Request打入錯誤訊息
    public int m_testThisRequest = -1;
    public int m_testErrorCode = 403;
    public NetConnectionTool m_connectionCheck;

    /// <summary>
    /// Chooses the server and marks development builds: an optional CheatObj overrides the domain,
    /// and a "dev" domain leaves an empty _devServer marker file and shows MainControl's dev hint.
    /// </summary>
    private void Start() {
        // Only a scene object named CheatObj with a VertionTool can change the domain. Without it
        // the serialized value stays.
        GameObject go = GameObject.Find("CheatObj");
        if (go != null) {
            m_Domain = go.GetComponent<VertionTool>().m_Domain;
        }
        // IndexOf matches "dev" anywhere in the URL, host or path. The marker file is created only
        // when it is missing, so later launches keep the same file.
        string _path = Application.persistentDataPath + "/_devServer";
        if (m_Domain.IndexOf("dev") != -1) {
            if (!File.Exists(_path)) {
                // File.Create returns an open stream. It is closed at once so that nothing holds
                // the empty marker open.
                FileStream _newFile = File.Create(_path);
                _newFile.Close();
            }
            SingletonMonoBehaviour<MainControl>.Instance.m_devHint.SetActive(true);
        } else {
            SingletonMonoBehaviour<MainControl>.Instance.m_devHint.SetActive(false);
        }
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Curr Domain = " + m_Domain, 0);
    }

    private void Update() {
    }

    /// <summary>
    /// Common transport for the JSON requests. It sends, waits, removes the watchdog, then
    /// dispatches in a fixed order: the editor test hook first, then the matching callback, and
    /// only when the outcome has no callback, the by-name handlers or ErrorHandeling. _token uses
    /// the text "null" to mean no header. The message index names the watchdog and the
    /// ReceiveMessage_N target, and picks the timeout.
    /// </summary>
    IEnumerator SendMsg(int _msgIndex, string _httpPath, JSONClass _json = null, string _token = "null", System.Action<WWW> _succeedCB = null, System.Action<WWW> _errorCB = null) {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        WWWForm _form = new WWWForm();

        // Paths that already carry a query get "&apikey=":
        // "/api/v1/updates/check?app=cloudzet_android&ver=12" ends "&ver=12&apikey=...". A plain
        // path such as "/api/v1/users/signin" gets "?apikey=...".
        if (_httpPath.IndexOf("?") != -1) {
            _httpPath = _httpPath + "&apikey=" + m_APP_Key;
        } else {
            _httpPath = _httpPath + "?apikey=" + m_APP_Key;
        }

        Dictionary<string, string> postHeader = new Dictionary<string, string>();
        // Every request declares a JSON body type, including the ones sent with no body.
        postHeader.Add("Content-Type", "application/json");
        // This compares against the four-letter text "null", not a C# null reference. Callers that
        // have not signed in pass the default and send no token header.
        if (_token != "null") {
            postHeader.Add("X-User-Access-Token", _token);
        }

        //將申請訊息發送出去
        WWW request;
        if (_json != null) {
            // The logged copy hides the password: the log goes out with feedback.
            JSONNode _logJson = JSON.Parse(_json.ToString());
            if (_logJson["password"] != null) {
                _logJson["password"] = "***";
            }
            Debug.Log("request string: " + _logJson.ToString());
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>request string: </color>" + _logJson.ToString(), 0);
            // The body is the UTF-8 text of the unmasked JSON, password included.
            var body = System.Text.Encoding.UTF8.GetBytes(_json.ToString());
            request = new WWW(_httpPath, body, postHeader);
        } else {
            // No body is attached when there is no JSON. The profile fetch, the scan-records list,
            // and the tgs and size_xt downloads use this form.
            request = new WWW(_httpPath, null, postHeader);
        }

        // Each request gets a child GameObject named "connect(N)" whose NetConnectionTool receives
        // the same callbacks and a timeout: 10 seconds normally, m_ScanResultWaitTime for 11 and
        // 13. The else-if is the exact complement, so one branch always runs.
        if (_msgIndex != 11 && _msgIndex != 13) {
            GameObject _connectionCheck = new GameObject();
            _connectionCheck.name = "connect(" + _msgIndex + ")";
            _connectionCheck.AddComponent<NetConnectionTool>().StatCheck(request, _msgIndex, 10f, _succeedCB, _errorCB);
            _connectionCheck.transform.parent = this.transform;
        } else if (_msgIndex == 11 || _msgIndex == 13) {
            GameObject _connectionCheck = new GameObject();
            _connectionCheck.name = "connect(" + _msgIndex + ")";
            _connectionCheck.AddComponent<NetConnectionTool>().StatCheck(request, _msgIndex, m_ScanResultWaitTime, _succeedCB, _errorCB);
            _connectionCheck.transform.parent = this.transform;
        }

        //網路資訊確認
        yield return request;

        // After the request finishes, only the watchdogs holding this exact WWW are destroyed.
        // Watchdogs of other requests still in flight under this object stay active.
        NetConnectionTool[] _connectionCheckList = this.GetComponentsInChildren<NetConnectionTool>();
        foreach (NetConnectionTool _check in _connectionCheckList) {
            if (_check.m_wwwRequest == request) {
                Destroy(_check.gameObject);
            }
        }
        // Editor-only test hook: when m_testErrorOnThisRequest is set and the index equals
        // m_testThisRequest, the failure callback is forced even if the request succeeded. The
        // flag is then cleared so that only one request is affected. The chosen message needs a
        // failure callback here.
        if (Application.isEditor && m_testErrorOnThisRequest && m_testThisRequest == _msgIndex) {

            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff0000>訊息測試</color>", 0);
            _errorCB(request);
            m_testErrorOnThisRequest = false;
            yield break;
        }

        //請求成功回呼
        if (_succeedCB != null && request.error == null) {
            // A success with a success callback ends here, and an error with a failure callback
            // ends in the next branch. Only outcomes without the matching callback go on to the
            // by-name handling below.
            _succeedCB(request);
            yield break;
            //請求失敗回呼
        } else if (request.error != null && _errorCB != null) {
            _errorCB(request);
            yield break;
        }


        //判斷是否中斷網路確認
        if (GameObject.Find("connect(" + _msgIndex + ")") != null) {
            // On the fallback path the watchdog is also told to stop through Bye. GameObject.Find
            // returns the first object with that name, so with two requests of the same index in
            // flight it may reach either one.
            if (GameObject.Find("connect(" + _msgIndex + ")").GetComponent<NetConnectionTool>() != null) {
                GameObject.Find("connect(" + _msgIndex + ")").GetComponent<NetConnectionTool>().Bye();
            }
        }

        //若收到錯誤訊息
        if (request.error != null) {
            // Errors are written to the in-app DebugLog and the Unity console before any handling,
            // so the raw status text and body are kept.
            SingletonMonoBehaviour<DebugLog>.Instance.Print("error msg no. = " + _msgIndex, 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>request error:  " + request.error + "</color>", 1);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>request text:  " + request.text + "</color>", 1);
            Debug.Log("request error: " + request.error);
            Debug.Log("request text: " + request.text);
            //網路失敗跳出通知
            if (request.error.IndexOf("Could not resolve host") != -1 || request.error.IndexOf("to resolve host") != -1) {
                // DNS failures, matched by their error text, go to ErrorHandeling with
                // _networkFail set, which adds the localized offline message before the per-index
                // handling.
                ErrorHandeling(_msgIndex, request.text, true);
            } else {
                // The handler name is built from the index: message 94 becomes
                // "ReceiveMessage_94".
                string _methodName = "ReceiveMessage_" + _msgIndex.ToString();
                // Messages 94, 95, 101, 2, 201, 7 and 12 have handlers that read the error body
                // themselves, so the error text is sent to them. The two branches do the same
                // thing. Any other index falls to ErrorHandeling.
                if (_msgIndex == 94 || _msgIndex == 95
                    || _msgIndex == 101) {
                    BroadcastMessage(_methodName, request.text);
                } else if (_msgIndex == 2 || _msgIndex == 201 || _msgIndex == 7
                    || _msgIndex == 12) {
                    BroadcastMessage(_methodName, request.text);
                } else {
                    ErrorHandeling(_msgIndex, request.text);
                }
            }

            // Optional on-screen debug output. It is written only when a Text is assigned.
            if (m_consoleText) {
                m_consoleText.text = "request error\n";
                m_consoleText.text += "returned error: " + request.text;
            }

        } else {
            if (m_consoleText) {
                m_consoleText.text = "request success\n";
                m_consoleText.text += "returned data: " + request.text;
            }
            //無錯誤訊息，取得訊息
            if (m_ReGetToken == false) {
                // A success that had no callback is dispatched here. Message 302 is handled
                // inline, repeating SendMessage_302's success callback: the raw response goes to
                // ObjLoader and the size data of the current record is requested. Every other
                // index gets the response text through ReceiveMessage_N.
                string _methodName = "ReceiveMessage_" + _msgIndex.ToString();
                if (_msgIndex == 302) {
                    StartCoroutine(SingletonMonoBehaviour<ObjLoader>.Instance.GetLastScanFile(request));
                    // This reads m_records, so it works only after a 301 response has filled the
                    // list.
                    string _scan_record_id = (string)m_records[m_currrecordsIndex]["id"];
                    SendMessage_303(_scan_record_id);
                } else {
                    BroadcastMessage(_methodName, request.text);
                }
            }
        }
    }

    /// <summary>
    /// Sends the registration with the stored m_email and m_password.
    /// </summary>
    public void TestSend() {
        SendMessage_0(m_email, m_password);
    }

    /// <summary>
    /// Resends the last message after 0.2 seconds. Index 0 re-registers with the stored
    /// credentials. Any other index is broadcast as "SendMessage_N" with no argument, so it reaches
    /// a sender that takes none, such as 1, 6, 7 or 93.
    /// </summary>
    IEnumerator AutoReSendMsg() {
        yield return new WaitForSeconds(0.2f);
        if (m_MsgIndex == 0) {
            SendMessage_0(m_email, m_password);
        } else {
            string _methodName = "SendMessage_" + m_MsgIndex.ToString();
            BroadcastMessage(_methodName);
        }
    }

    /// <summary>
    /// Email registration. On success the server-assigned username is written to User.data and
    /// sign-in (101) follows at once with the stored password. No failure callback is passed, so an
    /// error takes SendMsg's fallback, and since 0 is not in its broadcast lists it ends in
    /// ErrorHandeling's generic alert.
    /// </summary>
    public void SendMessage_0(string _email, string _password) {  //Sign up (Email)
        //請求地址
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Email / 手機 註冊", 0);
        string _path = "/api/v1/users/register_email";
        JSONClass _json = new JSONClass();
        // The chained assignments keep the address and password in fields for the sign-in step and
        // for AutoReSendMsg.
        _json["email"] = m_email = _email;
        _json["password"] = m_password = _password;

        string _httpPath = m_Domain + _path;
        m_MsgIndex = 0;

        Action<WWW> _SC = (request) => {
            Debug.Log("阿呀，_succeedCB 成功了嗎?");
            var _node = JSONNode.Parse(request.text);
            // Sign-in uses the username returned by the server, not the email that was sent.
            m_LoginUserName = _node["username"];

            //將資料存到USER.DATA
            JSONNode _Userdata;
            // An existing User.data is loaded so that its other keys survive. Only "username" is
            // overwritten before saving.
            if (File.Exists(Application.persistentDataPath + "/User.data")) {
                _Userdata = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
            } else {
                _Userdata = new JSONClass();
            }
            // 無條件補登USERNAME
            _Userdata["username"] = m_LoginUserName;
            _Userdata.SaveToFile(Application.persistentDataPath + "/User.data");
            // Server端帳號建立完成 => 登入動作
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName = m_LoginUserName;
            m_MsgIndex = 101;
            SendMessage_101(m_LoginUserName, m_password);
            // GTool Log
            SingletonMonoBehaviour<Gtool>.Instance.LoginBy("Register", "email", "email");
            //***設完很重要***//
        };

        Action<WWW> _FC = (request) => {
            NormalErrorHandeling(request);
        };

        // Index 0 with the stored success callback. A failure goes through SendMsg's fallback, not
        // through the _FC built above.
        StartCoroutine(SendMsg(0, _httpPath, _json, "null", _SC, null));

    }
    /// <summary>
    /// Same steps as SendMessage_0's success callback, for a response that arrives by name: store
    /// the username, save User.data, then sign in.
    /// </summary>
    void ReceiveMessage_0(string _msg) {
        var _node = JSONNode.Parse(_msg);
        m_LoginUserName = _node["username"];


        //將資料存到USER.DATA
        JSONNode _Userdata;
        if (File.Exists(Application.persistentDataPath + "/User.data")) {
            _Userdata = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
        } else {
            _Userdata = new JSONClass();
        }
        // 無條件補登USERNAME
        _Userdata["username"] = m_LoginUserName;
        _Userdata.SaveToFile(Application.persistentDataPath + "/User.data");
        // Server端帳號建立完成 => 登入動作
        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName = m_LoginUserName;
        m_MsgIndex = 101;
        SendMessage_101(m_LoginUserName, m_password);
        //***設完很重要***//


    }

    /// <summary>
    /// Asks whether the email is free before registering. The password is stored now because
    /// registration runs later, from the callback.
    /// </summary>
    public void SendMessage_91(string _email, string _password) { //Email 或 手機號碼檢查
        //請求地址
        string _path = "/api/v1/users/check_account";
        JSONClass _json = new JSONClass();
        _json["username"] = m_email = _email;
        m_password = _password;
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 91;

        Action<WWW> _SC = (request) => {
            JSONNode _N = JSONNode.Parse(request.text);
            // available false means the address is taken: the loading panel is hidden and a
            // localized alert is shown. Otherwise registration (0) is sent with the stored email
            // and password.
            bool _avaliable = _N["available"].AsBool;
            if (_avaliable == false) {
                SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoadingPanel.SetActive(false);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("Email已被使用過了", 0);
                AndroidNativeAlert.ShowAlert(string.Empty, LanguageManager.Instance.GetTextValue("Cloudzet.004_EmailError"), "OK");
            } else {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("Email可以使用", 0);
                SendMessage_0(m_email, m_password);
            }
        };
        Action<WWW> _FC = (request) => {
            NormalErrorHandeling(request);
        };
        StartCoroutine(SendMsg(91, _httpPath, _json, "null", _SC, _FC));
    }
    /// <summary>
    /// Same decision as SendMessage_91's success callback, for a response that arrives by name.
    /// </summary>
    void ReceiveMessage_91(string _msg) {
        var _N = JSONNode.Parse(_msg);
        bool _avaliable = _N["available"].AsBool;
        if (_avaliable == false) {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Email已被使用過了", 0);
            AndroidNativeAlert.ShowAlert(string.Empty, LanguageManager.Instance.GetTextValue("Cloudzet.004_EmailError"), "OK");
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoadingPanel.SetActive(false);
        } else {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Email可以使用", 0);
            SendMessage_0(m_email, m_password);
        }
    }

    /// <summary>
    /// Checks whether a phone number is already an account. The result feeds either sign-in or the
    /// SMS-code request, depending on UI_LoginFlowControl.m_LoginFlag.
    /// </summary>
    public void SendMessage_92(string _phone) { //Email 或 手機號碼檢查
        //請求地址
        string _path = "/api/v1/users/check_account";
        m_phone = _phone;
        // The prefix is added only when "+86" appears nowhere in the text: "5551234" becomes
        // "+865551234", and "+865551234" is left as it is.
        if (m_phone.IndexOf("+86") == -1) {
            m_phone = "+86" + m_phone;
        }

        JSONClass _json = new JSONClass();
        _json["username"] = m_phone;

        string _httpPath = m_Domain + _path;
        m_MsgIndex = 92;

        // Four cases. Taken and login flow: sign in with the phone and the stored password. Taken
        // and registering: show the already-registered alert. Free and login flow: still send
        // sign-in. Free and registering: request the SMS code (93). The loading panel is hidden
        // only in the taken case.
        Action<WWW> _SC = (request) => {
            JSONNode _N = JSONNode.Parse(request.text);
            bool _avaliable = _N["available"].AsBool;
            if (_avaliable == false) {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("手機已被使用過了", 0);
                if (SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoginFlag) {
                    SendMessage_101(m_phone, m_password);
                } else {
                    AndroidNativeAlert.ShowAlert("提示", "此号码已注册...", "OK");
                }
                SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoadingPanel.SetActive(false);
            } else {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("手機可以使用", 0);
                if (SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoginFlag) {
                    SendMessage_101(m_phone, m_password);
                } else {
                    SendMessage_93();
                }
            }
        };
        // Failure handling. An error code is derived first, then the message is chosen: offline
        // first, then "40001" (unsupported number format, shown as a native alert), then a generic
        // server error. Any raw request.error is added to ErrorPanel as a separate entry.
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>檢查手機可否使用 error: " + request.text + "</color>", 0);

                string _errCode = string.Empty;
                // The code comes from the body's error.errno when present, else from status plus
                // "00" ({"status":404} gives "40400"). A body that yields no node takes the first
                // three characters of request.error plus "00": "400 Bad Request" gives "40000".
                if (_errMsg == null)
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }


                string _errHint = string.Empty;
                // Reachability is checked before the code, so an offline device always gets the
                // network message, whatever the server sent.
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                    if (_errCode == string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errHint);
                    } else {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode + ": " + _errHint);
                    }
                    if (request.error != null && request.error != string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
                    }
                } else if (_errCode == "40001") {
                    SingletonMonoBehaviour<DebugLog>.Instance.Print("提示,不支援此号码格式", 0);
                    SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
                    AndroidNativeAlert.ShowAlert("提示", "不支援此号码格式", "OK");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
                    if (_errCode == string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errHint);
                    } else {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode + ": " + _errHint);
                    }
                    if (request.error != null && request.error != string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
                    }
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
            } else {
                // A null request gets only the localized connection-error text.
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
        };

        StartCoroutine(SendMsg(92, _httpPath, _json, "null", _SC, _FC));
    }
    /// <summary>
    /// Same as SendMessage_92's success callback, except that in the registering branch the code
    /// cooldown is also started here, right after requesting the SMS code.
    /// </summary>
    void ReceiveMessage_92(string _msg) {
        var _N = JSONNode.Parse(_msg);
        bool _avaliable = _N["available"].AsBool;
        if (_avaliable == false) {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("手機已被使用過了", 0);
            if (SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoginFlag) {
                SendMessage_101(m_phone, m_password);
            } else {
                AndroidNativeAlert.ShowAlert("提示", "此號碼已注册...", "OK");
            }
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoadingPanel.SetActive(false);
        } else {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("手機可以使用", 0);
            if (SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoginFlag) {
                SendMessage_101(m_phone, m_password);
            } else {
                SendMessage_93();
                SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.StartPhoneCodeCD_Time(-1);
            }
        }
    }

    //請求簡訊認證碼
    public void SendMessage_93() {
        //請求地址
        string _path = "/api/v1/users/req_confirmation_token";
        // Asks the server to send a confirmation code to m_phone. On success the resend cooldown
        // starts (argument -1) and the loading panel is hidden.
        JSONClass _json = new JSONClass();

        // The prefix is applied again here because this sender can be reached without going
        // through SendMessage_92.
        if (m_phone.IndexOf("+86") == -1) {
            m_phone = "+86" + m_phone;
        }
        _json["mobile_phone"] = m_phone;

        string _httpPath = m_Domain + _path;
        m_MsgIndex = 93;

        Action<WWW> _SC = (request) => {
            // The cooldown starts only when the server accepted the request. Failures leave the
            // button state alone.
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.StartPhoneCodeCD_Time(-1);
            SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
        };
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>請求簡訊認證碼 error: " + request.text + "</color>", 0);

                string _errCode = string.Empty;
                if (_errMsg == null)
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }


                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                    if (_errCode == string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errHint);
                    } else {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode + ": " + _errHint);
                    }
                    if (request.error != null && request.error != string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
                    }
                } else if (_errCode == "40001" || _errCode == "50000") {
                    SingletonMonoBehaviour<DebugLog>.Instance.Print("提示,不支援此号码格式", 0);
                    SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
                    AndroidNativeAlert.ShowAlert("提示", "不支援此号码格式", "OK");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
                    if (_errCode == string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errHint);
                    } else {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode + ": " + _errHint);
                    }
                    if (request.error != null && request.error != string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
                    }
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + ")有error Hint =   " + _errHint + "</color>", 0);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
        };
        StartCoroutine(SendMsg(93, _httpPath, _json, "null", _SC, _FC));

    }
    void ReceiveMessage_93(string _msg) {

    }


    //確認簡訊認證碼
    public void SendMessage_94(string _code) {
        //請求地址
        string _path = "/api/v1/users/confirm_phone";
        // Confirms the SMS code. No callbacks are passed, and 94 is in SendMsg's broadcast lists,
        // so both success and error bodies reach ReceiveMessage_94 as text.
        JSONClass _json = new JSONClass();
        if (m_phone.IndexOf("+86") == -1) {
            m_phone = "+86" + m_phone;
        }
        _json["mobile_phone"] = m_phone;
        // The code is kept because SendMessage_95 sends it again with the password.
        m_code = _code;
        _json["confirm_token"] = m_code;


        string _httpPath = m_Domain + _path;
        m_MsgIndex = 94;

        StartCoroutine(SendMsg(94, _httpPath, _json, "null", null, null));

    }
    /// <summary>
    /// Any occurrence of "error" in the text counts as failure. This is a substring test, so a
    /// success body containing that word also takes the failure path.
    /// </summary>
    void ReceiveMessage_94(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("簡訊認證結果：" + _msg, 0);
        if (_msg.IndexOf("error") != -1) {
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.PhoneCodeConfirmFail();
            return;
        }
        SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.PhoneCodeConfirmNext();
    }

    //向server要求註冊帳號
    public void SendMessage_95(string _password) {
        //請求地址
        string _path = "/api/v1/users/register_phone";
        // Phone registration with the confirmed code and a new password. The phone is written to
        // UserManager as MobilePhone and as login name before the request is sent. Both outcomes
        // arrive at ReceiveMessage_95 by name.
        JSONClass _json = new JSONClass();
        if (m_phone.IndexOf("+86") == -1) {
            m_phone = "+86" + m_phone;
        }
        // The chained assignment sets the JSON field and UserManager's MobilePhone to the same
        // prefixed number.
        _json["mobile_phone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone = m_phone;
        _json["confirm_token"] = m_code;
        // Stored so that ReceiveMessage_95 can sign in with it after registration.
        _json["password"] = m_password = _password;
        // 改 m_LoginUserName
        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName = m_phone;
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 95;

        StartCoroutine(SendMsg(95, _httpPath, _json, "null", null, null));

    }
    /// <summary>
    /// If the response text lacks "error", signs in with the prefixed phone as username and logs a
    /// phone registration. A body with "error" ends silently.
    /// </summary>
    void ReceiveMessage_95(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("簡訊認證結果：" + _msg, 0);
        if (_msg.IndexOf("error") != -1) {
            return;
        } else {
            SendMessage_101(m_phone, m_password);
            SingletonMonoBehaviour<Gtool>.Instance.LoginBy("Register", "phone", "phone");
        }
    }
    /// <summary>
    /// Password sign-in, step one of two. Success saves auth_token, provider, username and system
    /// language to User.data and UserManager, then exchanges them for an access token through
    /// SendMessage_1.
    /// </summary>
    public void SendMessage_101(string _LoginUserName, string _password) {  //Sign in (使用註冊後的帳號密碼登入)
        //請求地址
        string _path = "/api/v1/users/signin";
        JSONClass _json = new JSONClass();
        // The username sent here is replaced by the one the server returns once sign-in succeeds.
        _json["username"] = m_LoginUserName = _LoginUserName;
        _json["password"] = m_password = _password;
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 101;

        Action<WWW> _SC = (request) => {

            //送這個訊息是防止註冊/login 過程中中斷，
            //會引發使用者無法利用Email 註冊account的錯誤
            //(因為email/phone被設定為使用過)
            //目前已知條件： 
            //   複雜的UI流程中會因為意外中止，造成註冊/login 失敗。
            //   使用者若第一次註冊，送的Email帳號與密碼不會被
            //   自動記錄，當中途失敗時，需重新填寫。FB登入不受
            //   此限制。

            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>SNS 登入完成，準備建立user data</color>", 0);

            // auth_token and provider come from this response. /auth needs both.
            JSONNode _N = JSONNode.Parse(request.text);
            m_auth_token = _N["auth_token"];
            m_provider = _N["provider"];
            //將資料存到USER.DATA
            JSONNode _Userdata;
            if (File.Exists(Application.persistentDataPath + "/User.data")) {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查有user data", 0);
                _Userdata = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
                // The language entry is refreshed from the system language on every successful
                // sign-in, whether or not User.data already existed.
                _Userdata["Language"] = LocalizationFunction.GetSystemLanguage().ToString();
            } else {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查無user data", 0);
                _Userdata = new JSONClass();
                _Userdata["Language"] = LocalizationFunction.GetSystemLanguage().ToString();
            }
            // 無條件補登USERNAME
            _Userdata["username"] = m_LoginUserName = _N["username"];
            _Userdata["auth_token"] = m_auth_token;
            _Userdata["provider"] = m_provider;
            // The file is saved before /auth is sent, so the credentials remain stored even if the
            // token request fails.
            _Userdata.SaveToFile(Application.persistentDataPath + "/User.data");
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_auth_token = m_auth_token;
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_provider = m_provider;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("user data 建立/更新 完成", 0);

            //Step 2. 送出 /auth 取得取後使用的Token
            m_MsgIndex = 1;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>準備向server要access token</color>", 0);
            // SendMessage_1 reads m_LoginUserName, m_provider and m_auth_token, so the assignments
            // above must come before this call.
            SendMessage_1();
        };
        // Same error-code derivation as in SendMessage_92. "40100" is treated as a wrong email or
        // password: a 401 whose body yields no node, with error text "401 Unauthorized", becomes
        // "40100".
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Update user's profile  error: " + request.text + "</color>", 0);

                string _errCode = string.Empty;
                if (_errMsg == null)
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }


                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                    if (_errCode == string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errHint);
                    } else {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode + ": " + _errHint);
                    }
                    if (request.error != null && request.error != string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
                    }
                } else if (_errCode == "40100") {
                    SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.Email_or_PasswordError();
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
                    if (_errCode == string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errHint);
                    } else {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode + ": " + _errHint);
                    }
                    if (request.error != null && request.error != string.Empty) {
                        SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(request.error);
                    }
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
        };

        StartCoroutine(SendMsg(101, _httpPath, _json, "null", _SC, _FC));

    }
    /// <summary>
    /// Shared success handling for sign-in responses. It is reached by name for 101 and called
    /// directly by ReceiveMessage_2 and _201, since /signin_sns returns the same fields. A body
    /// with an "error" key shows the credentials error. Otherwise it performs the same
    /// save-then-/auth steps as SendMessage_101's success callback.
    /// </summary>
    void ReceiveMessage_101(string _msg) {
        var _N = JSONNode.Parse(_msg);
        bool _ErrorCheck = false;
        if (_N["error"] != null) {
            _ErrorCheck = true;
            JSONNode _error = _N["error"];
            JSONNode.Parse(_error);
            string _errno = _error["errno"];
            SingletonMonoBehaviour<DebugLog>.Instance.Print(_errno, 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print(_error["msg"], 0);
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.Email_or_PasswordError();
        } else {

            //送這個訊息是防止註冊/login 過程中中斷，
            //會引發使用者無法利用Email 註冊account的錯誤
            //(因為email/phone被設定為使用過)
            //目前已知條件： 
            //   複雜的UI流程中會因為意外中止，造成註冊/login 失敗。
            //   使用者若第一次註冊，送的Email帳號與密碼不會被
            //   自動記錄，當中途失敗時，需重新填寫。FB登入不受
            //   此限制。

            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>SNS 登入完成，準備建立user data</color>", 0);

            m_auth_token = _N["auth_token"];
            m_provider = _N["provider"];
            //將資料存到USER.DATA
            JSONNode _Userdata;
            if (File.Exists(Application.persistentDataPath + "/User.data")) {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查有user data", 0);
                _Userdata = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
                _Userdata["Language"] = LocalizationFunction.GetSystemLanguage().ToString();
            } else {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查無user data", 0);
                _Userdata = new JSONClass();
                _Userdata["Language"] = LocalizationFunction.GetSystemLanguage().ToString();
            }
            // 無條件補登USERNAME
            _Userdata["username"] = m_LoginUserName = _N["username"];
            _Userdata["auth_token"] = m_auth_token;
            _Userdata["provider"] = m_provider;
            _Userdata.SaveToFile(Application.persistentDataPath + "/User.data");
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_auth_token = m_auth_token;
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_provider = m_provider;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("user data 建立/更新 完成", 0);

            //Step 2. 送出 /auth 取得取後使用的Token
            m_MsgIndex = 1;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>準備向server要access token</color>", 0);
            SendMessage_1();
        }
    }

    /// <summary>
    /// Step two of sign-in: exchanges username, provider and auth_token for the access token that
    /// later requests send. Success stores m_token and the lifetime and advances the login flow.
    /// </summary>
    public void SendMessage_1() {
        //請求地址
        string _path = "/api/v1/users/auth";
        JSONClass _json = new JSONClass();
        _json["username"] = m_LoginUserName;
        // The provider goes out as a JSON number: "1" becomes 1. int.Parse throws if m_provider
        // holds no digits.
        _json["provider"] = new JSONData(int.Parse(m_provider));
        _json["auth_token"] = m_auth_token;

        string _httpPath = m_Domain + _path;
        m_MsgIndex = 1;

        Action<WWW> _SC = (request) => {
            Debug.Log("阿呀，_succeedCB 成功了嗎?");
            var _N = JSONNode.Parse(request.text);
            m_token = _N["access_token"];
            m_expired_in = _N["expired_in"].AsInt;
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.CheckPointSuccess_1();
        };
        Action<WWW> _FC = (request) => {
            NormalErrorHandeling(request);

            #region 檢查
            // After reporting the error, the main panel's cards are chosen from local models: any
            // file in TGSModel gives AuthNormalCards, none gives AuthNoviceCards. A missing folder
            // only logs and returns, so neither set is shown.
            DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/TGSModel");
            List<FileInfo> _sortedFileList;
            try {
                _sortedFileList = dir.GetFiles().OrderBy(f => f.LastWriteTime).ToList();
            } catch (DirectoryNotFoundException ex) {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("Directory not found: " + ex.Message, 0);
                return;
            }


            // The file count is all that matters. The sort order is not used in this choice.
            if (_sortedFileList.Count > 0) {
                SingletonMonoBehaviour<UI_MainPanel>.Instance.AuthNormalCards();
            } else {
                SingletonMonoBehaviour<UI_MainPanel>.Instance.AuthNoviceCards();
            }
            #endregion
        };

        StartCoroutine(SendMsg(1, _httpPath, _json, "null", _SC, _FC));
    }
    /// <summary>
    /// Same /auth request as SendMessage_1, but it only refreshes m_token and the lifetime and
    /// leaves the login flow alone. m_MsgIndex is not changed, so error logs show the previous
    /// message number.
    /// </summary>
    public void SendMessage_111() {  //再次確認token是否還存在
        //請求地址
        string _path = "/api/v1/users/auth";
        JSONClass _json = new JSONClass();
        _json["username"] = m_LoginUserName;
        _json["provider"] = new JSONData(int.Parse(m_provider));
        _json["auth_token"] = m_auth_token;

        string _httpPath = m_Domain + _path;

        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("", 0);
            var _N = JSONNode.Parse(request.text);
            m_token = _N["access_token"];
            m_expired_in = _N["expired_in"].AsInt;
        };
        Action<WWW> _FC = (request) => {

            NormalErrorHandeling(request);
        };
        StartCoroutine(SendMsg(111, _httpPath, _json, "null", _SC, _FC));
    }

    /// <summary>
    /// Facebook sign-in with provider 1 and m_FB_token. No callbacks are passed, so the response,
    /// success or error, reaches ReceiveMessage_2 by name. The registration is logged to Gtool as
    /// soon as the request starts, before any reply.
    /// </summary>
    public void SendMessage_2() {   //FB 登入
        //Step 1. 送出Access Token 到 /signin_sns ， 取得 auth_token、 username、 provider
        m_MsgIndex = 2;
        string _path = "/api/v1/users/signin_sns";
        JSONClass _json = new JSONClass();
        _json["token"] = m_FB_token;
        // The provider is a JSON number here as well: 1 for Facebook, 3 for WeChat in
        // SendMessage_201.
        _json["provider"] = new JSONData(1);


        string _httpPath = m_Domain + _path;

        StartCoroutine(SendMsg(2, _httpPath, _json));

        //若原Account存在則Reset 過去讓資料同步。 GTool Log
        SingletonMonoBehaviour<Gtool>.Instance.LoginBy("Register", "fb", "fb");
    }
    /// <summary>
    /// An "error" key only logs and hides the loading panel. Any other body continues through
    /// ReceiveMessage_101, which saves the credentials and requests the access token.
    /// </summary>
    void ReceiveMessage_2(string _msg) {
        var _N = JSONNode.Parse(_msg);
        bool _ErrorCheck = false;
        if (_N["error"] != null) {
            _ErrorCheck = true;
            JSONNode _error = _N["error"];
            JSONNode.Parse(_error);
            string _errno = _error["errno"];
            SingletonMonoBehaviour<DebugLog>.Instance.Print(_errno, 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print(_error["msg"], 0);
            SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
        } else {
            //Step 2. 送出 /auth 取得取後使用的Token
            ReceiveMessage_101(_msg);
        }
    }
    /// <summary>
    /// WeChat sign-in with provider 3, sending WeChatTool's access token and OpenID as uid. Like
    /// SendMessage_2, it has no callbacks and depends on by-name dispatch.
    /// </summary>
    public void SendMessage_201() {
        //Step 1. 送出Access Token 到 /signin_sns ， 取得 auth_token、 username、 provider
        m_MsgIndex = 201;
        string _path = "/api/v1/users/signin_sns";
        JSONClass _json = new JSONClass();
        _json["token"] = SingletonMonoBehaviour<WeChatTool>.Instance.m_AccessToken;
        // WeChat adds the uid field, which the Facebook request does not send.
        _json["provider"] = new JSONData(3);
        _json["uid"] = SingletonMonoBehaviour<WeChatTool>.Instance.m_OpenID;


        string _httpPath = m_Domain + _path;

        StartCoroutine(SendMsg(201, _httpPath, _json));
    }
    /// <summary>
    /// Like ReceiveMessage_2, except that an error leaves the loading panel as it is, and the Gtool
    /// registration log is written only after a successful response.
    /// </summary>
    void ReceiveMessage_201(string _msg) {
        var _N = JSONNode.Parse(_msg);
        bool _ErrorCheck = false;
        if (_N["error"] != null) {
            _ErrorCheck = true;
            JSONNode _error = _N["error"];
            JSONNode.Parse(_error);
            string _errno = _error["errno"];
            SingletonMonoBehaviour<DebugLog>.Instance.Print(_errno, 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print(_error["msg"], 0);
        } else {
            //Step 2. 送出 /auth 取得取後使用的Token
            ReceiveMessage_101(_msg);
            SingletonMonoBehaviour<Gtool>.Instance.LoginBy("Register", "wechat", "wechat");
        }
    }

    //更新User Profile
    public void SendMessage_5(bool _loginFlag, bool _editorFlag) {
        // The two flags are stored on the object, not captured in the callback, so a later call to
        // this method before the reply arrives changes which screen is notified.
        m_LoginFlag = _loginFlag;
        m_EditorFlag = _editorFlag;
        //請求地址
        string _path = "/api/v1/users/profile";

        // Optional fields are left out when unset: empty strings for text, and -1 for height and
        // weight.
        JSONClass _json = new JSONClass();
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName != string.Empty) {
            _json["nick_name"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
        }
        // Gender is sent as the text of the int, for example "1".
        _json["gender"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender.ToString();
        // Birthday is always sent, formatted as four-digit year, two-digit month and two-digit day
        // with dashes.
        _json["birthday"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday.ToString("yyyy-MM-dd");
        // -1 marks an unknown height or weight, so those fields are left out of the body.
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height != -1) {
            _json["height"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height.ToString();
        }
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight != -1) {
            _json["weight"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight.ToString();
        }
        // A landline number gets the same "+86" prefix rule as the mobile fields.
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone != string.Empty) {
            string _phone;
            if (SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone.IndexOf("+86") == -1) {
                _phone = "+86" + SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone;
            } else {
                _phone = SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone;
            }
            _json["telephone"] = _phone;
        }
        // mobile_phone is sent only when it is non-empty, differs from the login name (phone
        // accounts use the phone as username, set in SendMessage_95), and its input field is
        // editable.
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone != string.Empty
            && SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone != SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName
            && SingletonMonoBehaviour<UI_UserDataSetting>.Instance.m_InputField_MobilePhone.interactable) {
            string _phone;
            if (SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone.IndexOf("+86") == -1) {
                _phone = "+86" + SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone;
            } else {
                _phone = SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone;
            }
            _json["mobile_phone"] = _phone;
        }
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.Address != string.Empty) {
            _json["address"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Address;
        }
        // email is sent only when it differs from the login name, which is the case for phone and
        // SNS accounts.
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email != string.Empty
            && SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email != SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName) {
            _json["email"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email;
        }
        string _httpPath = m_Domain + _path;

        m_MsgIndex = 5;

        // Exactly one screen is notified on success. The login flow is checked first.
        Action<WWW> _SC = (request) => {
            if (m_LoginFlag) {
                SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.UpdateProfileSuccess();
                m_LoginFlag = false;
            } else if (m_EditorFlag) {
                SingletonMonoBehaviour<UI_UserDataSetting>.Instance.UpdateProfileSuccess();
                m_EditorFlag = false;
            }
        };
        Action<WWW> _FC = (request) => {
            NormalErrorHandeling(request);
        };

        // Sent with m_token, so /auth must have succeeded first.
        StartCoroutine(SendMsg(5, _httpPath, _json, m_token, _SC, _FC));

    }
    /// <summary>
    /// By-name version of SendMessage_5's success callback.
    /// </summary>
    void ReceiveMessage_5(string _msg) {
        if (m_LoginFlag) {
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.UpdateProfileSuccess();
            m_LoginFlag = false;
        } else if (m_EditorFlag) {
            SingletonMonoBehaviour<UI_UserDataSetting>.Instance.UpdateProfileSuccess();
            m_EditorFlag = false;
        }
    }

    //取得User Profile
    public void SendMessage_6() {
        //請求地址
        string _path = "/api/v1/users/profile";

        // Fetches the profile with no body, using the access token. Both success and failure go on
        // to the scan-record list (301).
        string _httpPath = m_Domain + _path;

        m_MsgIndex = 6;

        // Success fills UserManager, refreshes the profile card texts and the settings UI, reports
        // the height check to the login flow, writes the values to User.data, then requests the
        // scan records.
        Action<WWW> _SC = (request) => {
            var _N = JSONNode.Parse(request.text);

            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email = _N["email"].AsString;
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName = _N["nick_name"];
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender = _N["gender"].AsInt;
            // A birthday that reads as the text "null" is skipped, which leaves m_Birthday
            // unchanged. That kept value is then written to User.data below.
            string _checkNULL = _N["birthday"].AsString;
            if (_checkNULL != "null") {
                SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday = DateTime.Parse(_N["birthday"]);
            }
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height = _N["height"].AsFloat;
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight = _N["weight"].AsFloat;

            SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone = _N["telephone"];
            SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone = _N["mobile_phone"];
            SingletonMonoBehaviour<UserManager>.Instance.m_user.Address = _N["address"];
            SingletonMonoBehaviour<UserManager>.Instance.m_user.PicIp = _N["avatar_url"];

            SingletonMonoBehaviour<UserManager>.Instance.m_UserName_MainUIProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
            SingletonMonoBehaviour<UserManager>.Instance.m_UserHeightProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height.ToString();
            SingletonMonoBehaviour<UserManager>.Instance.m_UserWeightProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight.ToString();

            SingletonMonoBehaviour<UI_UserDataSetting>.Instance.InitUI();

            // CheckPointSuccess_2 receives true when height reads as "null", and false otherwise.
            if (_N["height"].AsString == "null") {
                SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.CheckPointSuccess_2(true);
            } else {
                SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.CheckPointSuccess_2(false);
            }

            // 將資料讀到USER.DATA中
            JSONNode _Userdata = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
            _Userdata["email"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email;
            _Userdata["nick_name"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
            _Userdata["gender"].AsInt = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender;

            _Userdata["birthday"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday.ToString("yyyy-MM-dd");
            _Userdata["height"].AsFloat = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height;
            _Userdata["weight"].AsFloat = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight;
            _Userdata["telephone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone;
            _Userdata["mobile_phone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone;
            _Userdata["address"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Address;
            _Userdata.SaveToFile(Application.persistentDataPath + "/User.data");

            // The records are fetched after the file is saved. The failure callback below also
            // calls 301, so the main panel cards are set either way.
            SendMessage_301(false);
        };
        Action<WWW> _FC = (request) => {
            SendMessage_301(false);
        };
        StartCoroutine(SendMsg(6, _httpPath, null, m_token, _SC, _FC));
    }
    /// <summary>
    /// By-name version of SendMessage_6's success callback. It also writes gender, height and
    /// weight to m_testText when one is assigned.
    /// </summary>
    void ReceiveMessage_6(string _msg) {
        var _N = JSONNode.Parse(_msg);

        if (m_testText != null) {
            m_testText.text = "性別:" + _N["gender"].ToString();
            m_testText.text += "\n身高:" + _N["height"].ToString();
            m_testText.text += "\n體重:" + _N["weight"].ToString();
        }

        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email = _N["email"].AsString;
        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName = _N["nick_name"];
        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender = _N["gender"].AsInt;
        string _checkNULL = _N["birthday"].AsString;
        if (_checkNULL != "null") {
            SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday = DateTime.Parse(_N["birthday"]);
        }
        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height = _N["height"].AsFloat;
        SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight = _N["weight"].AsFloat;

        SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone = _N["telephone"];
        SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone = _N["mobile_phone"];
        SingletonMonoBehaviour<UserManager>.Instance.m_user.Address = _N["address"];
        SingletonMonoBehaviour<UserManager>.Instance.m_user.PicIp = _N["avatar_url"];

        SingletonMonoBehaviour<UserManager>.Instance.m_UserName_MainUIProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
        SingletonMonoBehaviour<UserManager>.Instance.m_UserHeightProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height.ToString();
        SingletonMonoBehaviour<UserManager>.Instance.m_UserWeightProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight.ToString();


        SingletonMonoBehaviour<UI_UserDataSetting>.Instance.InitUI();

        if (_N["height"].AsString == "null") {
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.CheckPointSuccess_2(true);
        } else {
            SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.CheckPointSuccess_2(false);
        }

        // 將資料讀到USER.DATA中
        JSONNode _Userdata = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
        _Userdata["email"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email;
        _Userdata["nick_name"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
        _Userdata["gender"].AsInt = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender;

        _Userdata["birthday"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday.ToString("yyyy-MM-dd");
        _Userdata["height"].AsFloat = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height;
        _Userdata["weight"].AsFloat = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight;
        _Userdata["telephone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone;
        _Userdata["mobile_phone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone;
        _Userdata["address"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Address;
        _Userdata.SaveToFile(Application.persistentDataPath + "/User.data");

        SendMessage_301(false);

    }

    //要求掃描
    public void SendMessage_7() {
        //請求地址
        string _path = "/api/v1/scanners/" + SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerID;
        // Opens a scan transaction on the scanner whose id and session key come from
        // BluetoothtLE_tool. Success stores the tid, advances the scan flow to step 02 and tags
        // the flow as started in MainControl.
        JSONClass _json = new JSONClass();
        _json["session_key"] = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerSessionKey;
        string _httpPath = m_Domain + _path;

        m_MsgIndex = 7;
        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Initial a scanning succeed...", 0);
            var _N = JSONNode.Parse(request.text);

            m_Transaction_ID = _N["tid"];
            SingletonMonoBehaviour<DebugLog>.Instance.Print("m_Transaction_ID1: " + m_Transaction_ID, 0);

            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_02_CheckPoint();
            SingletonMonoBehaviour<MainControl>.Instance.ScanFlowTag(SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID(), m_Transaction_ID, false);
        };
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _N = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Initial a scanning error: " + request.text + "</color>", 0);
                string _errCode = string.Empty;
                if (_N == null) {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_N["error"] != null && _N["error"]["errno"] != null) {
                    _errCode = _N["error"]["errno"];
                } else if (_N["status"] != null) {
                    _errCode = _N["status"];
                    _errCode += "00";
                }

                // Uses the same code derivation as SendMessage_92. Offline comes first, then
                // "40303" (busy), "40003" (not active), and "40302" or anything else (not
                // available). The hint goes to AddScannerError.
                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                } else if (_errCode == "40303") {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerBusy");
                } else if (_errCode == "40003") {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotActive");
                } else if (_errCode == "40302") {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotAvailable");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotAvailable");
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(_errHint);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotAvailable"));
            }
        };
        StartCoroutine(SendMsg(7, _httpPath, _json, m_token, _SC, _FC));
    }
    /// <summary>
    /// By-name handling for a start-scan body that contains "error". It pulls errno out of the raw
    /// text, picks a hint, shows a native alert outside the editor and hides the loading panel. A
    /// body without "error" stores the tid and moves to step 02.
    /// </summary>
    void ReceiveMessage_7(string _msg) {
        JSONNode _N = JSONNode.Parse(_msg);
        if (_N != null && _N["error"] != null) {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Netprotocol (1029): 有error = " + _msg + "</color>", 0);

            string _errLog = _msg;
            // The code is cut from the raw text between this index and the first comma anywhere in
            // it. For {"error":{"errno":40303,"msg":"x"}}, "errno" starts at 11, so the cut starts
            // at 18, the first comma is at 23, and the code is "40303".
            int _errCodeSTR_Index = _errLog.IndexOf("errno") + 7; // + 7 是 因為 ["errno": "] 找到n 開始切，所以要往後移7位
            int _errCodeEnd_Index = _errLog.IndexOf(",");
            string _errorCode = string.Empty;
            if (_errCodeSTR_Index == -1 || _errCodeEnd_Index == -1) {
            } else {
                _errorCode = _msg.Substring(_errCodeSTR_Index, _errCodeEnd_Index - _errCodeSTR_Index);
            }

            string _errHint = string.Empty;
            if (_errorCode == "40303") {
                _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.078_error_ScannerBusy");
            } else if (_errorCode == "40003") {
                _errHint = "掃描室尚未開通，請洽服務人員";
            } else if (_errorCode == "40302") {
                _errHint = "掃描機無回應，請稍後";
            } else {
                _errHint = "掃描機無回應，請稍後";
            }
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>有error Hint =   " + _errHint + "</color>", 0);

            // Native alerts are skipped in the editor. The hint is still logged.
            if (!Application.isEditor) {
                AndroidNativeAlert.ShowAlert(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_hint"), _errHint, "OK");
            }
            SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
            return;
        }
        // Success path: the same tid storage and step 02 as SendMessage_7's callback, with extra
        // logging but without the MainControl tag.
        m_Transaction_ID = _N["tid"];
        SingletonMonoBehaviour<DebugLog>.Instance.Print("m_Transaction_ID1: " + m_Transaction_ID, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("msg: " + _msg, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("N: " + _N, 0);
        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_02_CheckPoint();
    }


    //開始掃描
    public void SendMessage_8() {
        //請求地址
        SingletonMonoBehaviour<DebugLog>.Instance.Print("m_Transaction_ID2: " + m_Transaction_ID, 0);
        // Starts the scan on the current room's scanner under the stored tid. The body carries one
        // descriptive field.
        string _path = "/api/v1/scanners/" + SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID() + "/" + m_Transaction_ID + "/start";
        JSONClass _json = new JSONClass();
        _json["haha"] = "Start scanning";
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 8;

        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#E0A026ff>訊息(" + 8 + "): </color>完成", 2);
            // A successful start leads straight to wait_scan (10).
            SendMessage_10();
        };
        // Any start failure ends with leaving the scan flow, after an offline or server-error
        // hint, whatever code the server sent.
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Start scanning error: " + request.text + "</color>", 0);


                string _errCode = string.Empty;
                if (_errMsg == null)
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }

                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(_errHint);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
            SingletonMonoBehaviour<DebugLog>.Instance.Print("掃描過程失去連線，離開掃描流程", 0);
            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Leave_Scanning(true);

        };
        StartCoroutine(SendMsg(8, _httpPath, _json, m_token, _SC, _FC));
    }
    void ReceiveMessage_8(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#E0A026ff>訊息(" + 8 + "): </color>完成", 2);

        SendMessage_10();
    }

    //取消掃描
    public void SendMessage_9() {
        //請求地址
        string _path = "/api/v1/scanners/" + SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID() + "/" + m_Transaction_ID + "/cancel";
        // Cancel without callbacks or guards. Index 9 is in neither broadcast list, so a failure
        // ends in ErrorHandeling's generic alert.
        JSONClass _json = new JSONClass();
        _json["haha"] = "haha";
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 9;

        StartCoroutine(SendMsg(9, _httpPath, _json, m_token));
    }
    void ReceiveMessage_9(string _msg) {

    }

    //等待掃描完成
    public void SendMessage_10() {
        //請求地址
        string _path = "/api/v1/scanners/" + SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID() + "/" + m_Transaction_ID + "/wait_scan";
        // Waits for the scanner to finish capturing. Success moves the flow to step 06. Failure
        // maps errno "40004" to a scanner-error hint, shows other codes as not available, and
        // leaves the scan flow.
        JSONClass _json = new JSONClass();
        _json["haha"] = "Wait for scanning";
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 10;

        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Scan Finish _succeedCB", 0);

            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_06_CheckPoint();
        };
        Action<WWW> _FC = (request) => {
            if (request != null) {
                string _errLog = request.text;
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Wait for scanning error: " + _errLog + "</color>", 0);
                int _errCodeSTR_Index = _errLog.IndexOf("errno");
                // Here the comma is searched only after "errno":
                // {"error":{"errno":40004,"msg":"x"}} gives "40004" even when an earlier field
                // contains a comma.
                int _errCodeEnd_Index = _errCodeSTR_Index == -1 ? -1 : _errLog.IndexOf(",", _errCodeSTR_Index);
                string _errorCode = string.Empty;
                if (_errCodeSTR_Index == -1 || _errCodeEnd_Index == -1) {
                } else {
                    _errCodeSTR_Index += 7; // + 7 是 因為 ["errno": "] 找到n 開始切，所以要往後移7位
                    _errorCode = _errLog.Substring(_errCodeSTR_Index, _errCodeEnd_Index - _errCodeSTR_Index);
                }

                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                } else if (_errorCode == "40004") {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerError");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotAvailable");
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(_errHint);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Leave_Scanning(true);
        };
        StartCoroutine(SendMsg(10, _httpPath, _json, m_token, _SC, _FC));
    }
    void ReceiveMessage_10(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Scan Finish", 0);

        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_06_CheckPoint();
    }

    //等待掃描完成
    public void SendMessage_11() {
        //請求地址
        string _path = "/api/v1/scanners/" + SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID() + "/" + m_Transaction_ID + "/wait_finish";
        // Waits for the finished model, under the long timeout m_ScanResultWaitTime. Success
        // stores md5 and the model URLs into ObjLoader, then requests the measurement (13) if the
        // scene is still waiting for the result.
        JSONClass _json = new JSONClass();
        _json["haha"] = "Wait for scanning finished";

        string _httpPath = m_Domain + _path;
        m_MsgIndex = 11;

        Action<WWW> _SC = (request) => {
            JSONNode _N = JSONNode.Parse(request.text);
            if (_N != null && _N["error"] != null) {
            }

            m_md5 = _N["md5"];
            m_modelURL = _N["url"];
            m_modelLocalURL = _N["local_url"];

            SingletonMonoBehaviour<ObjLoader>.Instance.m_wwwPath = m_modelURL;
            SingletonMonoBehaviour<ObjLoader>.Instance.m_modelLocalURL = m_modelLocalURL;

            // If the user has left the WAIT_SCAN_RESULT state, the model URLs stay stored, but the
            // flow is not advanced and no measurement is requested.
            if (SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus != SCENE_STATUS.WAIT_SCAN_RESULT) {
                return;
            }
            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_07_03();
            //送13取得數據
            SendMessage_13();
            SingletonMonoBehaviour<DebugLog>.Instance.Print("模型位置：" + m_modelURL, 0);
        };
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Wait for scanning error: " + request.text + "</color>", 0);

                string _errCode = string.Empty;
                if (_errMsg == null)
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }

                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotAvailable");
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(_errHint);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Leave_Scanning(true);
        };

        StartCoroutine(SendMsg(11, _httpPath, _json, m_token, _SC, _FC));
    }
    void ReceiveMessage_11(string _msg) {

        JSONNode _N = JSONNode.Parse(_msg);
        if (_N != null && _N["error"] != null) {
        }


        m_md5 = _N["md5"];
        m_modelURL = _N["url"];
        m_modelLocalURL = _N["local_url"];

        SingletonMonoBehaviour<ObjLoader>.Instance.m_wwwPath = m_modelURL;
        SingletonMonoBehaviour<ObjLoader>.Instance.m_modelLocalURL = m_modelLocalURL;

        if (SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus != SCENE_STATUS.WAIT_SCAN_RESULT) {
            return;
        }
        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_07_03();
        //送13取得數據
        SendMessage_13();
        SingletonMonoBehaviour<DebugLog>.Instance.Print("模型位置：" + m_modelURL, 0);

    }

    //取消掃描
    public void SendMessage_12(string _Transaction_ID = "", string _roomID = "") {
        //請求地址


        if (_Transaction_ID == string.Empty) {
            // Cancels a scan. With no tid argument and no stored tid, nothing is sent. A tid
            // argument replaces the stored one, and _roomID replaces the current room in the URL.
            if (m_Transaction_ID == null || m_Transaction_ID == string.Empty) {
                SingletonMonoBehaviour<DebugLog>.Instance.Print("還沒拿到 Transaction_ID，不送訊息", 0);
                return;
            }
        }
        // The argument is stored even when the WAIT_SCAN_RESULT check below then returns without
        // sending anything.
        if (_Transaction_ID != string.Empty) {
            m_Transaction_ID = _Transaction_ID;
        }
        // No cancel is sent while the app waits for the scan result.
        if (SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus == SCENE_STATUS.WAIT_SCAN_RESULT) {
            return;
        }

        string _path = string.Empty;
        if (_roomID == string.Empty) {
            _path = "/api/v1/scanners/" + SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID() + "/" + m_Transaction_ID + "/cancel";
        } else {
            _path = "/api/v1/scanners/" + _roomID + "/" + m_Transaction_ID + "/cancel";
        }
        JSONClass _json = new JSONClass();
        _json["haha"] = "cancel scanning";
        // The tid is cleared before sending, so a second call without arguments finds nothing to
        // cancel and returns early.
        m_Transaction_ID = string.Empty;
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 12;

        // No callbacks are passed. Index 12 is in SendMsg's error broadcast list, so both outcomes
        // reach ReceiveMessage_12.
        StartCoroutine(SendMsg(12, _httpPath, _json, m_token));



    }
    /// <summary>
    /// ReScanCheckPoint01 runs for every reply. An error body only logs. Any other body logs
    /// "Cancel OK" and tags the flow as ended with the current m_Transaction_ID, which
    /// SendMessage_12 emptied before sending.
    /// </summary>
    void ReceiveMessage_12(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Cancel Scanning 有回傳到Func了</color>", 0);
        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.ReScanCheckPoint01();
        JSONNode _N = JSONNode.Parse(_msg);
        if (_N != null && _N["error"] != null) {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>有error?  </color>", 0);
            string _code = _N["errno"];
            string _codeMsg;
            if (_code == "400") {
                _codeMsg = "Bad Request: Wrong  paramaters";
            } else if (_code == "402") {
                _codeMsg = "Unauthorized: Token is invalid";
            } else if (_code == "404") {
                _codeMsg = "Not Found: No such transaction";
            } else if (_code == "408") {
                _codeMsg = "Request timeout: Timed out";
            }
        } else {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Cancel OK...</color>", 0);
            SingletonMonoBehaviour<MainControl>.Instance.ScanFlowTag(SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID(), m_Transaction_ID, true);
        }
    }

    // 量體數據資訊
    public void SendMessage_13() {
        // Fetches the measurement of the current transaction. It deletes the previous local
        // measurement file first, then on success shows Line and Value, saves them to that file,
        // refreshes the scan records and tags the scan flow as ended.
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>等待量體數據...</color>", 0);

        //先檢查有沒有舊檔並刪除
        if (File.Exists(Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath)) {
            // Because the old file is deleted first, the file saved on success holds only this
            // scan's Line and Value.
            File.Delete(Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath);
        }


        //請求地址
        string _path = "/api/v1/scanners/" + SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID() + "/" + m_Transaction_ID + "/wait_measurement";
        JSONClass _json = new JSONClass();
        _json["haha"] = "Wait for measurement result";
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 13;

        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>量體數據回來了...</color>", 0);

            JSONNode _N = JSONNode.Parse(request.text);
            // Point is only logged. Line and Value are shown and saved.
            var _Line = _N["Line"];
            var _Value = _N["Value"];
            var _Point = _N["Point"];

            SingletonMonoBehaviour<DebugLog>.Instance.Print("Lines：" + _Line.ToString(), 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Value：" + _Value.ToString(), 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Point：" + _Point.ToString(), 0);
            SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.SetMeasurementData(_Line, _Value);

            string _filePath = Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath;
            JSONNode _JsonData;
            // The file normally does not exist here, since it was deleted before the request. The
            // check covers a file written again in the meantime.
            if (File.Exists(_filePath)) {
                _JsonData = JSONNode.LoadFromFile(_filePath);
            } else {
                _JsonData = new JSONClass();
            }
            _JsonData["Line"] = _N["Line"];
            _JsonData["Value"] = _N["Value"];
            _JsonData.SaveToFile(_filePath);

            // The record list is refreshed so that the main panel shows the new scan.
            SendMessage_301(false);
            SingletonMonoBehaviour<MainControl>.Instance.ScanFlowTag(SingletonMonoBehaviour<UI_ScanRoom>.Instance.CurrScannerID(), m_Transaction_ID, true);
        };
        Action<WWW> _FC = (request) => {
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Wait for measurement result error: " + request.text + "</color>", 0);

                string _errCode = string.Empty;
                if (_errMsg == null)
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }

                // The same code derivation as SendMessage_92 applies. "40801" gets the
                // automatic-measurement error hint, and every other code gets the
                // scanner-unavailable hint.
                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                } else if (_errCode == "40801") {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerAutoMeasurementError");
                } else {
                    _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ScannerIsNotAvailable");
                }
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + "(有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(_errHint);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"
                ));
            }

        };

        StartCoroutine(SendMsg(13, _httpPath, _json, m_token, _SC, _FC));
    }
    /// <summary>
    /// By-name version of the measurement success. It does not refresh the record list's flow tag.
    /// </summary>
    void ReceiveMessage_13(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>量體數據回來了...</color>", 0);
        JSONNode _N = JSONNode.Parse(_msg);

        var _Line = _N["Line"];
        var _Value = _N["Value"];
        var _Point = _N["Point"];

        SingletonMonoBehaviour<DebugLog>.Instance.Print("Lines：" + _Line.ToString(), 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Value：" + _Value.ToString(), 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Point：" + _Point.ToString(), 0);
        SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.SetMeasurementData(_Line, _Value);

        string _filePath = Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath;
        JSONNode _JsonData;
        if (File.Exists(_filePath)) {
            _JsonData = JSONNode.LoadFromFile(_filePath);
        } else {
            _JsonData = new JSONClass();
        }
        _JsonData["Line"] = _N["Line"];
        _JsonData["Value"] = _N["Value"];
        _JsonData.SaveToFile(_filePath);

        SendMessage_301(false);
    }

    public void SendMessage_14(string _path) {
    }

    //更新GTool 的 profile
    public void SendMessage_301(bool _cardClick = false) {
        //請求地址
        string _path = "/api/v1/scan_records";

        // Lists scan records without a body. With _cardClick set, the main panel's card-click
        // callbacks also run after the list loads or fails.
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 301;

        Action<WWW> _SC = (request) => {
            var _N = JSONNode.Parse(request.text);
            // The array is kept in m_records for the 302 and 303 steps that use
            // m_currrecordsIndex.
            int _total = _N["total"].AsInt;
            JSONArray _records = _N["records"].AsArray;
            m_records = _N["records"].AsArray;
            // A total of 0, a missing array or an empty array all count as a user without scans:
            // novice cards are shown and the method returns.
            if (_total == 0 || _records == null || _records.Count < 1) {
                //尚未掃描過，是新人
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>沒有最後一次的掃描資料</color>", 0);
                SingletonMonoBehaviour<UI_MainPanel>.Instance.NoviceCards();
                return;
            }
            // Record 0 is taken as the latest scan. Its id, its tid and its updated_at, formatted
            // as full month name, two-digit day and year, fill the profile card.
            m_currrecordsIndex = 0;
            //最後一次掃描資料的ID
            string _CurrID = m_currRecordID = _records[m_currrecordsIndex]["id"];
            //最後一次掃描資料的任務ID
            string _CurrTranscationID = m_currRecordTID = _records[m_currrecordsIndex]["tid"];
            //最後一次掃描資料更新時間
            string _CurrUpdatedDate = DateTime.Parse(_records[m_currrecordsIndex]["updated_at"]).ToString("MMMM dd, yyyy");


            if (m_records.Count > 0) {
                SingletonMonoBehaviour<UI_MainPanel>.Instance.NormalCards();
                SingletonMonoBehaviour<UserManager>.Instance.m_UserLastScanDateProfileCard.text = _CurrUpdatedDate;
                SingletonMonoBehaviour<DebugLog>.Instance.Print("取得最後一次的掃描檔id: " + _CurrID + ", Date: " + _CurrUpdatedDate + ", Model name: " + _CurrTranscationID, 0);
            } else {
                SingletonMonoBehaviour<UI_MainPanel>.Instance.NoviceCards();
            }

            // The card-click callback runs only after the cards and the date have been set.
            if (_cardClick) {
                SingletonMonoBehaviour<UI_MainPanel>.Instance.ClickCards301CB();
            }
        };
        // On failure, a card click gets its fail callback. Otherwise the cards are chosen from
        // local models in TGSModel, and a missing folder counts as empty, which gives
        // AuthNoviceCards.
        Action<WWW> _FC = (request) => {
            NormalErrorHandeling(request);
            if (_cardClick) {
                SingletonMonoBehaviour<UI_MainPanel>.Instance.ClickCards301FailCB();
            } else {
                DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/TGSModel");
                List<FileInfo> _sortedFileList;
                try {
                    _sortedFileList = dir.GetFiles().OrderBy(f => f.LastWriteTime).ToList();
                } catch (DirectoryNotFoundException ex) {
                    SingletonMonoBehaviour<DebugLog>.Instance.Print("Directory not found: " + ex.Message, 0);
                    _sortedFileList = new List<FileInfo>();
                }
                if (_sortedFileList.Count > 0) {
                    SingletonMonoBehaviour<UI_MainPanel>.Instance.AuthNormalCards();
                } else {
                    SingletonMonoBehaviour<UI_MainPanel>.Instance.AuthNoviceCards();
                }
            }
        };
        StartCoroutine(SendMsg(301, _httpPath, null, m_token, _SC, _FC));
    }
    /// <summary>
    /// By-name version of SendMessage_301's success callback, without the card-click step.
    /// </summary>
    void ReceiveMessage_301(string _msg) {
        var _N = JSONNode.Parse(_msg);
        int _total = _N["total"].AsInt;
        JSONArray _records = _N["records"].AsArray;
        m_records = _N["records"].AsArray;
        if (_total == 0 || _records == null || _records.Count < 1) {
            //尚未掃描過，是新人
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>沒有最後一次的掃描資料</color>", 0);
            SingletonMonoBehaviour<UI_MainPanel>.Instance.NoviceCards();
            return;
        }
        m_currrecordsIndex = 0;
        //最後一次掃描資料的ID
        string _CurrID = m_currRecordID = _records[m_currrecordsIndex]["id"];
        //最後一次掃描資料更新時間
        string _CurrUpdatedDate = DateTime.Parse(_records[m_currrecordsIndex]["updated_at"]).ToString("MMMM dd, yyyy");
        //最後一次掃描資料的任務ID
        string _CurrTranscationID = m_currRecordTID = _records[m_currrecordsIndex]["tid"];
        if (m_records.Count > 0) {
            SingletonMonoBehaviour<UI_MainPanel>.Instance.NormalCards();
            SingletonMonoBehaviour<UserManager>.Instance.m_UserLastScanDateProfileCard.text = _CurrUpdatedDate;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("取得最後一次的掃描檔id: " + _CurrID + ", Date: " + _CurrUpdatedDate + ", Model name: " + _CurrTranscationID, 0);
        } else {
            SingletonMonoBehaviour<UI_MainPanel>.Instance.NoviceCards();
        }

    }

    //取得量體字串
    public void SendMessage_302(string _scan_record_id) {
        //請求地址
        string _path = "/api/v1/scan_records/";
        // Downloads the tgs model of one record. Success hands the raw response to ObjLoader and
        // asks for size data (303). Failure opens the newest local model, reports the error, and
        // tries the next record in m_records.
        m_currRecordID = _scan_record_id;
        string _httpPath = m_Domain + _path + _scan_record_id + "/tgs";
        m_MsgIndex = 302;

        Action<WWW> _SC = (request) => {
            // ObjLoader reads the model from the response while the size-data request goes out.
            StartCoroutine(SingletonMonoBehaviour<ObjLoader>.Instance.GetLastScanFile(request));

            //查看是不是有上傳
            _scan_record_id = (string)m_records[m_currrecordsIndex]["id"];
            SendMessage_303(_scan_record_id);
        };
        Action<WWW> _FC = (request) => {
            string _modelPath = Application.persistentDataPath + "/TGSModel";
            // Uses the newest local model (last by write time) while the server one is missing.
            // A missing TGSModel folder counts as no local model.
            List<FileInfo> _localFileList = Directory.Exists(_modelPath) ? new DirectoryInfo(_modelPath).GetFiles().OrderBy(f => f.LastWriteTime).ToList() : new List<FileInfo>();
            if (_localFileList.Count > 0) {
                // After the ascending sort by write time, the last entry is the newest file. It is
                // converted and the scan result scene is opened.
                string _lastModelName = _localFileList[_localFileList.Count - 1].Name;
                SingletonMonoBehaviour<DebugLog>.Instance.Print("local has last model...", 0);
                SingletonMonoBehaviour<Tgscoverter>.Instance.Converter(_modelPath + "/" + _lastModelName);
                SingletonMonoBehaviour<MainControl>.Instance.OpenScanResultScane(false, false);
            }
            // The panel is cleared so that only this failure's messages remain.
            SingletonMonoBehaviour<ErrorPanel>.Instance.Reset();
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>NormalErrorHandeling error: " + request.text + "</color>", 0);


                string _errCode = string.Empty;
                if (_errMsg == null) {
                    // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                    if (request.error != null) {
                        _errCode = request.error.Substring(0, 3);
                        _errCode += "00";
                    } else {
                        _errCode = "未知錯誤";
                    }
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }


                string _errHint = string.Empty;
                // When offline, the method returns before the index moves, so no further record is
                // tried.
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
                    return;
                }
                _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + ")有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }
            // Moves to the next record. With 3 records, a failure at index 0 sets it to 1, and 3 −
            // 1 > 0, so record 1 is requested. After record 2 fails, the index is 3, the
            // difference is 0, and the loading panel is hidden.
            m_currrecordsIndex++;
            if (m_records.Count - m_currrecordsIndex > 0) {
                _scan_record_id = m_records[m_currrecordsIndex]["id"];
                SendMessage_302(_scan_record_id);
            } else {
                SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
            }

        };

        StartCoroutine(SendMsg(302, _httpPath, null, m_token, _SC, _FC));
    }
    /// <summary>
    /// Same advance-and-retry as the 302 failure path, for a reply dispatched by name.
    /// </summary>
    void ReceiveMessage_302(string _msg) {
        m_currrecordsIndex++;
        if (m_records.Count - m_currrecordsIndex > 0) {
            string _scan_record_id = m_records[m_currrecordsIndex]["id"];
            SendMessage_302(_scan_record_id);
        } else {
            SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
        }
    }
    /// <summary>
    /// Downloads the size data (Line, Value, Point) of one scan record, shows Line and Value, and
    /// merges them into the local measurement file. Unlike SendMessage_13, it does not delete the
    /// file first, so other keys in it are kept.
    /// </summary>
    public void SendMessage_303(string _scan_record_id) {
        //請求地址
        string _path = "/api/v1/scan_records/";

        string _httpPath = m_Domain + _path + _scan_record_id + "/size_xt";
        m_MsgIndex = 303;

        // Same display and save steps as SendMessage_13's success, without refreshing records or
        // tagging the scan flow.
        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>量體數據回來了...</color>", 0);

            JSONNode _N = JSONNode.Parse(request.text);
            var _Line = _N["Line"];
            var _Value = _N["Value"];
            var _Point = _N["Point"];

            SingletonMonoBehaviour<DebugLog>.Instance.Print("Lines：" + _Line.ToString(), 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Value：" + _Value.ToString(), 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Point：" + _Point.ToString(), 0);
            SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.SetMeasurementData(_Line, _Value);

            string _filePath = Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath;
            JSONNode _JsonData;
            if (File.Exists(_filePath)) {
                _JsonData = JSONNode.LoadFromFile(_filePath);
            } else {
                _JsonData = new JSONClass();
            }
            _JsonData["Line"] = _N["Line"];
            _JsonData["Value"] = _N["Value"];
            _JsonData.SaveToFile(_filePath);
        };
        // Failure reports only the derived error code. The localized hint is logged, not shown.
        Action<WWW> _FC = (request) => {
            SingletonMonoBehaviour<ErrorPanel>.Instance.Reset();
            if (request != null) {
                JSONNode _errMsg = JSONNode.Parse(request.text);
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>NormalErrorHandeling error: " + request.text + "</color>", 0);


                string _errCode = string.Empty;
                if (_errMsg == null) {
                    // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                    if (request.error != null) {
                        _errCode = request.error.Substring(0, 3);
                        _errCode += "00";
                    } else {
                        _errCode = "未知錯誤";
                    }
                } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                    _errCode = _errMsg["error"]["errno"];
                } else if (_errMsg["status"] != null) {
                    _errCode = _errMsg["status"];
                    _errCode += "00";
                }


                string _errHint = string.Empty;
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    // When offline, the failure ends silently after the panel reset.
                    return;
                }
                _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
                SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + ")有error Hint =   " + _errHint + "</color>", 0);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode);
            } else {
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
            }

        };

        StartCoroutine(SendMsg(303, _httpPath, null, m_token, _SC, _FC));
    }
    /// <summary>
    /// By-name version of SendMessage_303's success callback.
    /// </summary>
    void ReceiveMessage_303(string _msg) {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>量體數據回來了...</color>", 0);
        JSONNode _N = JSONNode.Parse(_msg);

        var _Line = _N["Line"];
        var _Value = _N["Value"];
        var _Point = _N["Point"];

        SingletonMonoBehaviour<DebugLog>.Instance.Print("Lines：" + _Line.ToString(), 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Value：" + _Value.ToString(), 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Point：" + _Point.ToString(), 0);
        SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.SetMeasurementData(_Line, _Value);

        string _filePath = Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath;
        JSONNode _JsonData;
        if (File.Exists(_filePath)) {
            _JsonData = JSONNode.LoadFromFile(_filePath);
        } else {
            _JsonData = new JSONClass();
        }
        _JsonData["Line"] = _N["Line"];
        _JsonData["Value"] = _N["Value"];
        _JsonData.SaveToFile(_filePath);
    }

    //Feedback(分享訊息)
    public void SendMessage_501(string _feedback) {

        // Feedback: the DebugLog contents are dumped to log.txt, then SendFeedback zips that file
        // and uploads it with the app name and comment as a multipart request.
        string _httpPath = SingletonMonoBehaviour<NetProtocol>.Instance.m_Domain + "/api/v1/feedbacks/";
        JSONClass _json = new JSONClass();
        string _app = string.Empty;
        _json["app"] = "cloudzet_android";
        _app = "cloudzet_android";
        _json["comments"] = _feedback;


        // The dump is taken when the feedback is sent, so the log contains everything printed up
        // to this call.
        string _path = Application.persistentDataPath + "/log.txt";
        string _dump = SingletonMonoBehaviour<DebugLog>.Instance.Log();
        byte[] _logBytes = System.Text.Encoding.UTF8.GetBytes(_dump);
        // Both branches do the same thing: WriteAllBytes creates the file or replaces its
        // contents.
        if (File.Exists(_path)) {
            File.WriteAllBytes(_path, _logBytes);
        } else {
            File.WriteAllBytes(_path, _logBytes);
        }

        string _httpPath2 = m_Domain + _httpPath;
        m_MsgIndex = 501;
        // The upload runs as a coroutine with its own URL and headers, not through SendMsg, so
        // there is no watchdog and no callback.
        StartCoroutine(SendFeedback(_feedback, _app));

    }
    /// <summary>
    /// Waits for log.txt, zips it into log.zip, reads the zip, builds the multipart body by hand
    /// with app, comments and logs parts, and posts it with the access-token header. The result is
    /// only logged.
    /// </summary>
    IEnumerator SendFeedback(string _feedback, string _app) {
        string path = Application.persistentDataPath + "/log.txt";
        while (!File.Exists(path)) {
            yield return null;
        }

        ICSharpCode.SharpZipLib.Zip.FastZip _fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
        // CreateZip takes the target zip, the source folder, a recurse flag and a regex file
        // filter. The "log.txt" filter keeps other files in persistentDataPath, including log.zip
        // itself, out of the archive.
        _fastZip.CreateZip(Application.persistentDataPath + "/log.zip", Application.persistentDataPath, true, "log.txt");

        // Polls once per frame until the zip is on disk.
        while (!File.Exists(Application.persistentDataPath + "/log.zip")) {
            yield return null;
        }
        // The whole zip is read into memory and placed between the part headers and the closing
        // delimiter.
        byte[] _logZip = File.ReadAllBytes(Application.persistentDataPath + "/log.zip");



        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>要送feedback了</color>", 0);

        // The httprequest path
        string _httpPath = m_Domain + "/api/v1/feedbacks/?apikey=" + m_APP_Key;

        // post form
        WWWForm postForm = new WWWForm();

        // unity has its own dictionary... it will replace content-type
        Dictionary<string, string> postHeader = postForm.headers;
        // The boundary in this header must match the one written between the parts below. Setting
        // the header here replaces the default content type that WWWForm would send.
        postHeader["Content-Type"] = "multipart/form-data; boundary=O4vkfuIJ08pco60U1lk68jXkK3vCTOEFuTf1Oo8S";
        postHeader.Add("X-User-Access-Token", m_token);

        //--------- manually write the post body.------------
        MemoryStream _postBody = new MemoryStream();
        // Each part opens with "--" plus the boundary, then its headers, an empty line, its
        // content and CRLF. The third part's content is the zip bytes written after this text.
        string _partsHead = "--O4vkfuIJ08pco60U1lk68jXkK3vCTOEFuTf1Oo8S\r\n" +
            "Content-Type: text/plain; charset=utf-8\r\n" +
            "Content-disposition: form-data; name=\"app\"\r\n" +
            "\r\n" +//form1 first line
            _app + "\r\n" +//content: cloudzet_android
            "--O4vkfuIJ08pco60U1lk68jXkK3vCTOEFuTf1Oo8S\r\n" +//boundry
            "Content-Type: text/plain; charset=utf-8\r\n" +//content type
            "Content-disposition: form-data; name=\"comments\"\r\n" +
            "\r\n" +
            _feedback + "\r\n" +//content: description
            "--O4vkfuIJ08pco60U1lk68jXkK3vCTOEFuTf1Oo8S\r\n" +
            "Content-Type: application/zip\r\n" +
            "Content-disposition: form-data; name=\"logs\"; filename=\"logs.zip\"\r\n" +
            "\r\n";
        byte[] _headBytes = System.Text.Encoding.UTF8.GetBytes(_partsHead);
        // The closing delimiter is the boundary followed by "--". ASCII encoding is enough for
        // these characters.
        byte[] _endBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--O4vkfuIJ08pco60U1lk68jXkK3vCTOEFuTf1Oo8S--\r\n");

        _postBody.Write(_headBytes, 0, _headBytes.Length);
        _postBody.Write(_logZip, 0, _logZip.Length);
        _postBody.Write(_endBytes, 0, _endBytes.Length);

        // The exact request body is also saved as data.zip in persistentDataPath.
        File.WriteAllBytes(Application.persistentDataPath + "/data.zip", _postBody.ToArray());

        // Posts the body with the multipart headers. Success and failure are both only written to
        // DebugLog.
        WWW upload = new WWW(_httpPath, _postBody.ToArray(), postHeader);
        yield return upload;
        if (upload.error == null) {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>feedback done :" + upload.text + "</color>", 0);
        } else {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Error during feedback: " + upload.error + "</color>", 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Error during feedback: " + upload.text + "</color>", 0);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>Error during feedback: " + upload.bytes.ToString() + "</color>", 0);
        }
    }

    /// <summary>
    /// Returns str as UTF-8 in a fresh readable stream, without compression. StreamWriter with
    /// Encoding.UTF8 writes the three-byte BOM first, so "ab" becomes five bytes.
    /// </summary>
    public static MemoryStream ZipStr(string str) {
        using (MemoryStream output = new MemoryStream()) {
            using (StreamWriter writer = new StreamWriter(output, System.Text.Encoding.UTF8)) {
                writer.Write(str);
                writer.Flush();
            }
            // The writer has closed output; its bytes go back in a new, readable stream.
            return new MemoryStream(output.ToArray());
        }
    }
    void ReceiveMessage_501(string _msg) {
    }

    //Check Update via the API
    public void SendMessage_601() {
        //請求地址
        string _path = string.Empty;
        // Update check: the build number goes in the query, and SendMsg adds "&apikey=...".
        // Success continues into UI_Logo's login check.
        _path = "/api/v1/updates/check?app=cloudzet_android&ver=" + SingletonMonoBehaviour<MainControl>.Instance.m_buildNumber;
        JSONClass _json = new JSONClass();
        _json["haha"] = string.Empty;
        string _httpPath = m_Domain + _path;
        m_MsgIndex = 601;

        Action<WWW> _SC = (request) => {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("Scan Finish _succeedCB", 0);
            SingletonMonoBehaviour<UI_Logo>.Instance.CheckLogin();
        };
        Action<WWW> _FC = (request) => {
            NormalErrorHandeling(request);
        };
        // The index passed to SendMsg is 10, not 601, so the watchdog is named "connect(10)" and
        // logs and fallback dispatch use message 10.
        StartCoroutine(SendMsg(10, _httpPath, _json, m_token, _SC, _FC));
    }

    //Error
    public void ErrorHandeling(int codeNum, string _msg, bool _networkFail = false) { // 若有match的case會回傳錯誤訊息
        SingletonMonoBehaviour<DebugLog>.Instance.Print("該死的bug們!!!", 0);
        SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
                
        // A DNS failure adds the localized offline message before the per-index handling below.
        if (_networkFail) {
            SingletonMonoBehaviour<DebugLog>.Instance.Print(SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01"), 0);
            SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01"));
        }

        // Scan messages leave the scan flow instead of showing the alert, so the user is taken out
        // of a scan whose connection was lost.
        switch (codeNum) {
            case 7:
            case 8:
            case 10:
            case 11: //掃描開始或結束
                SingletonMonoBehaviour<DebugLog>.Instance.Print("掃描過程失去連線，離開掃描流程", 0);
                SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Leave_Scanning(true);
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddError("掃描機失去連線");
                break;
            default:
                AndroidNativeAlert.ShowAlert(string.Empty, "Server無回應，請稍後再試", "OK");
                break;
        }
    }

    //server log
    public void NormalErrorHandeling(WWW request) {
        // Shared failure reporter used by many callbacks. It clears ErrorPanel, derives a code as
        // described in SendMessage_92, and shows only that code, or the offline message when there
        // is no network.
        SingletonMonoBehaviour<ErrorPanel>.Instance.Reset();
        if (request != null) {
            JSONNode _errMsg = JSONNode.Parse(request.text);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>NormalErrorHandeling error: " + request.text + "</color>", 0);


            string _errCode = string.Empty;
            // A body that yields no node falls back to request.error: "500 Internal Server Error"
            // gives "50000". With no error text either, the code becomes a fixed unknown-error
            // label.
            if (_errMsg == null) {
                // Not Found Page(status 404), No Account Information(status 404) => no error manifest, status = "40401"
                if (request.error != null) {
                    _errCode = request.error.Substring(0, 3);
                    _errCode += "00";
                } else {
                    _errCode = "未知錯誤";
                }
            } else if (_errMsg["error"] != null && _errMsg["error"]["errno"] != null) {
                _errCode = _errMsg["error"]["errno"];
            } else if (_errMsg["status"] != null) {
                _errCode = _errMsg["status"];
                _errCode += "00";
            }


            string _errHint = string.Empty;
            // When offline, NetReachability is marked down and the localized network message is
            // shown as a scanner error, with no server code.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                SingletonMonoBehaviour<NetReachability>.Instance.m_netStatus = false;
                _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01");
                SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(_errHint);
                return;
            }
            _errHint = LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerError");
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>(" + m_MsgIndex + ")有error Hint =   " + _errHint + "</color>", 0);
            SingletonMonoBehaviour<ErrorPanel>.Instance.AddError(_errCode);
        } else {
            // A null request is reported as a connection error through AddScannerError.
            SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
        }
    }

}
