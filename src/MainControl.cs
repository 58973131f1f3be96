using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using DG.Tweening;
using System.Text.RegularExpressions;
using System;
using NativeAlert;

public class MainControl : SingletonMonoBehaviour<MainControl> 
{
	public VERSION m_appVersion;
	public Text m_appVersionNum;
	public string m_appVersionString;
	public string m_buildNumber;
	public bool m_ExitUserData;
	public bool m_LoginFlag;
	//UI
	public GameObject m_Layer1;
	public GameObject m_Layer2;
	public GameObject m_Layer3;
	public GameObject m_Layer4;
	public GameObject m_Layer5;
	public GameObject RegisterUI;
	public GameObject MainUI;
	public GameObject ScanProgressUI;
	public GameObject ScanResultUI;
	public GameObject BtnBackToMainUI;
	public GameObject BtnRescan;
	public GameObject LoadingPanel;
	public Image m_ScanSceneBG;

	//Camera Scene
	public GameObject m_CameraSceneBG;
	public GameObject m_CameraScanSceneBG;

	public CamControl CamAnchor;
	public SCENE_STATUS m_CurrScenStatus;

	public ObjLoader m_ObjectLoader;
	public bool m_pc_Test;

	private bool m_BluetoothFlag;
	private bool m_nativeEventEable;
	public bool m_reloadRecordScanModel;
	//Delay init Bluetooth tool
	//Android 多少要有一個delay
	public float m_bluetoothLagInitTime = 2;
	//Ios 不會有問題
	// 用coroutine會好一點
	private Coroutine m_Coroutine;
	
	void Start() 
	{

		Screen.sleepTimeout = 30;
		Application.targetFrameRate = 30;

		m_CurrScenStatus = SCENE_STATUS.OTHERS;
		ScanResultUI.SetActive(false);

		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>Native 啟用了...</color>",TEST_LEVEL.DEBUG);

		m_appVersionNum.text += " " + Application.version;
		m_pc_Test = Application.isEditor;


		SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_pc_Test = m_pc_Test;
		SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.m_PC_Test_All_UI_Test = m_pc_Test;

		//debug tool
		//秒數調過
		GameObject _scanFinishAnime = GameObject.Find("ScanFinish Anime");
		if(_scanFinishAnime != null)
		{
			_scanFinishAnime.GetComponent<UI_ScanSucceedAnime>().m_cdTime = 3f;
		}
		OnDisable();
	}

	private void OnEnable()
	{
		if(m_nativeEventEable == false)
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("啟用APP開關偵測",TEST_LEVEL.RELEASE);
			NativeAlertListener.onCancel += OnAlertCancel;
			NativeAlertListener.onFinish += OnAlertFinish;
			m_nativeEventEable = true;
		}
	}

	private void OnDisable()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("關閉APP開關偵測",TEST_LEVEL.RELEASE);
		NativeAlertListener.onFinish -= OnAlertFinish;
		NativeAlertListener.onCancel -= OnAlertCancel;
		m_nativeEventEable = false;
	}


	void OnAlertFinish(string clickedBtn)
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("Native 被按了..."+ clickedBtn,TEST_LEVEL.DEBUG);

		if(clickedBtn == "Yes")
		{
			if (!m_BluetoothFlag) 
			{
				CloseApp ();
			}
			else
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");  
				SingletonMonoBehaviour<DebugLog>.Instance.Print("打開系統啟動藍芽",TEST_LEVEL.DEBUG);

				m_BluetoothFlag = false;
			}
		}
		else if(clickedBtn == "No")
		{
			m_BluetoothFlag = false;
			OnDisable();
		}
	}

	void OnAlertCancel()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("取消APP關閉",TEST_LEVEL.RELEASE);
		OnDisable();
	}

    

    void Update(){
        
		#if UNITY_ANDROID || UNITY_WINRT || !UNITY_EDITOR && UNITY_WIN
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			OnEnable ();
			NativeAlert.AndroidNativeAlert.ShowAlert (
				SmartLocalization.LanguageManager.Instance.GetTextValue ("Lorsator.076_System_out_Title"),
				SmartLocalization.LanguageManager.Instance.GetTextValue ("Lorsator.076_System_out_describe"),
				"Yes", 
				"No");
		}
		#endif
    }

	public void CloseApp()
	{
		Application.Quit ();
	}


	//登入驗證
	public void LoginCheck()
	{
		//判斷 UserPassword存不存在
		if(!File.Exists(Application.persistentDataPath + "/User.data"))
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查過了，沒這個檔案",TEST_LEVEL.DEBUG);
			m_ExitUserData = false;
			OpenRegisterFlow(true);
		}
		else
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查過了，有這個檔案",TEST_LEVEL.DEBUG);
			SingletonMonoBehaviour<NetReachability>.Instance.m_netStatus = true;
			SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.Login();
		}
	}

	//登出動作
	public void LogOut()
	{
	}

	public void OpenRegisterFlow(bool _netReachability)
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("啟動登入流程",TEST_LEVEL.DEBUG);
		if(File.Exists(Application.persistentDataPath + "/User.data"))
		{
			File.Delete (Application.persistentDataPath + "/User.data");
		}

		List<FileInfo> files;

		string _measurementRecPath = Application.persistentDataPath + "/TGSModel";
		try
		{
			DirectoryInfo d = new DirectoryInfo (_measurementRecPath);
			files = d.GetFiles().OrderBy(f=>f.LastWriteTime).ToList();
		}catch(DirectoryNotFoundException _DNFE)
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print ("Directory not found: " + _DNFE.Message);
			files = new List<FileInfo>();
		}
		if (files.Count > 0)
		{
			for (int i = 0; i < files.Count; i++) 
			{
				File.Delete (_measurementRecPath + "/" + files [i].Name);
			}
		}


		string _measurementLocalRecPath = Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath;
		if (File.Exists (_measurementLocalRecPath))
		{
			File.Delete (_measurementLocalRecPath);
		}

		if (LocalizationFunction.GetSystemLanguage () == SystemLanguage.ChineseSimplified) 
		{
			GetComponent<LocalizationFunction> ().SwitchLanguage ("zh-CN");
			m_appVersion = VERSION.CHINA;
		} 
		else if (Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.Chinese) {
			GetComponent<LocalizationFunction> ().SwitchLanguage ("zh-TW");
		} else {
			GetComponent<LocalizationFunction> ().SwitchLanguage ("en");
		}

		RegisterUI.SetActive (true);
		//新版  region 的產生
		RegisterUI.GetComponent<UI_LoginFlowControl> ().SetVersion (m_appVersion);
	}


	//下一個畫面 (掃描後的等待登入畫面，沒有進行查看)
	public void OpenScanResultScane(bool byScanMode = true, bool byReloadFromServer=false)
	{
		//開啟載入結果畫面
		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>點下開啟掃描結果...</color>",TEST_LEVEL.DEBUG);
		MainUI.SetActive(false);
		//因為有影像產生的時候需要上次留下來的記錄檔，在做完影像後再重置
		ScanResultUI.GetComponent<UI_ScanBodyViewer>().ResetMeasurment();
		

		if(!byScanMode && !m_reloadRecordScanModel)
		{
			string _serverScanHeightPath = Application.persistentDataPath + SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.m_LocalMeasurementFilePath;
			if (File.Exists (_serverScanHeightPath))
			{
				JSONNode _resultNode = JSONNode.LoadFromFile(_serverScanHeightPath);
				JSONNode _line_ScanHeightData = _resultNode ["Line"];
				JSONNode _value_ScanHeightData = _resultNode ["Value"];
				SingletonMonoBehaviour<UI_ScanBodyViewer> .Instance.SetMeasurementData (_line_ScanHeightData,_value_ScanHeightData);
			}


			LoadingPanel.SetActive (true);
			LoadingPanel.GetComponentInChildren<TextAnime>().SetLoadingSubtitle(string.Empty);
		}

		m_reloadRecordScanModel = false;

		m_CameraSceneBG.SetActive(false);
		m_CameraScanSceneBG.SetActive(true);
		Color _camSceneBGColor = m_CameraScanSceneBG.GetComponent<Image>().color;
		m_CameraScanSceneBG.GetComponent<Image>().color = new Vector4(_camSceneBGColor.r, _camSceneBGColor.g, _camSceneBGColor.b, 1);
		m_CameraScanSceneBG.GetComponent<Image>().DOFade(0, 0.5f);

		BtnBackToMainUI.SetActive(true);

		if(byScanMode)
		{
			BtnRescan.SetActive(true);
			m_ObjectLoader.DownloadObjLocal_Zip();
		}
		else
		{
			BtnRescan.SetActive(false);
		}

		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>開啟掃描結果，下載掃描檔...</color>",TEST_LEVEL.DEBUG);
	}

	//返回按鈕
	public void OpenBodyDetaileScen()
	{
		ScanResultUI.SetActive(true);
		ScanResultUI.GetComponent<UI_BodyDetail>().OpenScanBodyDetailScene();
	}

	public void BlutoothCheck ()
	{
		SingletonMonoBehaviour<Gtool>.Instance.LogScanEvent("ScanFlow", "btn_click", "btn_scan", true);
		if (m_pc_Test) 
		{
			GoScanFlow ();
			return;
		}

		if(SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_pc_Test == true)
		{
			GoScanFlow();
		}
		else
		{
			BluetoothLEHardwareInterface.FinishDeInitialize ();
			BluetoothLEHardwareInterface.Initialize (true, false, () => {
				SingletonMonoBehaviour<DebugLog>.Instance.Print ("Successfully bluetooth Initialize.", TEST_LEVEL.DEBUG);
				GoScanFlow (true);

			}, (string error) =>
				{

					#if UNITY_ANDROID
					AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
					AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");  
					jo.Call ("EnableBluetooth");  
					#endif

					SingletonMonoBehaviour<DebugLog>.Instance.Print("打開系統啟動藍芽",TEST_LEVEL.DEBUG);
				});
		}


	}

	//確認藍芽可用
	public void BluetoothCheckCallback(string _result)
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("已打開系統啟動藍芽1",TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_result,TEST_LEVEL.DEBUG);

		if(_result == "1")
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("已打開系統啟動藍芽2",TEST_LEVEL.DEBUG);
			BluetoothInitAndroid ();
		}
		else if(_result == "2")
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#00ffffff>BluetoothLEReceiver 原本就開著藍芽</color>",TEST_LEVEL.DEBUG);
			SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
			SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.CancelScanning();
			GoScanFlow();
		}
		else
		{
			NativeAlert.AndroidNativeAlert.ShowAlert (string.Empty, "需開啟藍芽功能，才能進行掃描。", "OK");
		}
	}





	void BluetoothInitAndroid()
	{
		LoadingPanel.SetActive(true);
		LoadingPanel.GetComponentInChildren<TextAnime>().SetLoadingSubtitle(string.Empty);
		_sTime = DateTime.Now;

		BluetoothLEHardwareInterface.FinishDeInitialize ();
		if (m_Coroutine != null) 
		{
			StopCoroutine (m_Coroutine);
		}
		m_Coroutine = StartCoroutine (BluetoothInit ());

	}

	private DateTime _sTime;
	private DateTime _eTime;
	IEnumerator BluetoothInit () 
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print ("BluetoothInit... ",TEST_LEVEL.DEBUG);
		if (GameObject.Find ("BluetoothLEReceiver") == null)
		{
			BluetoothLEHardwareInterface.Initialize (true, false, () => {
				SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300>藍芽可以用了</color>",TEST_LEVEL.DEBUG);
				SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
				SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.CancelScanning();
				GoScanFlow();

			}, (string error) =>
				{
					SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>藍芽出error了</color>",TEST_LEVEL.DEBUG);
					SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>"+ error.ToString() + "</color>",TEST_LEVEL.DEBUG);
					LoadingPanel.SetActive(false);
				});
		} 
		else 
		{
			yield return null;
			SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300>藍芽還沒好</color>",TEST_LEVEL.DEBUG);
			m_Coroutine = StartCoroutine (BluetoothInit ());
		}
	}



	public void TestBluetooth()
	{
		_eTime = DateTime.Now;
		TimeSpan _catchTimeInterval = _eTime.Subtract (_sTime);
		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>掃描等待間格 = "+ _catchTimeInterval.Duration() + "</color>",TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print ("測試--開始掃描...",TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan ();
		SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.OnScan ();
	}

	public void FindBLTool()
	{
		if (GameObject.Find ("BluetoothLEReceiver") == null) 
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print ("BluetoothLEReceiver 還沒建出來",TEST_LEVEL.DEBUG);
		} 
		else 
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print ("BluetoothLEReceiver 建出來了",TEST_LEVEL.DEBUG);
		}

	}

	// Change Bluetooth delay Executing Time
	IEnumerator AndroidBluetoothLagInit () 
	{
		yield return new WaitForSeconds(m_bluetoothLagInitTime);
		GoScanFlow ();
	}


	//送藍芽後進入Flow
	public void GoScanFlow(bool _directBluetoothScan = false)
	{
		//掃描作為init的區間時間
		LoadingPanel.SetActive(false);
		_eTime = DateTime.Now;
		TimeSpan _catchTimeInterval = _eTime.Subtract (_sTime);
		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>掃描等待間格 = "+_catchTimeInterval.Duration() + "</color>",TEST_LEVEL.DEBUG);

		ScanProgressUI.GetComponent<Animator>().Play("CommonPanel_Up_Down_GetIn",0,0.0f);
		ScanProgressUI.GetComponent<UI_ScanFlowControl>().OpenThisFlow(_directBluetoothScan);
		m_CurrScenStatus = SCENE_STATUS.SCANNING;
	}

	//掃描用檔做標記 (進行掃描)
	public void ScanFlowTag(string _roomID,string _Transaction_ID, bool _finish)
	{
		string _scanFlagPath = Application.persistentDataPath + "/Scanflag.scanC";
		JSONNode _flagNodeUpdate = JSONNode.LoadFromFile (_scanFlagPath);
		_flagNodeUpdate ["m_roomID"] = _roomID;
		_flagNodeUpdate ["m_Transaction_ID"] = _Transaction_ID;
		if (_finish)
		{
			_flagNodeUpdate ["Finish"] = "true";
		}
		else
		{
			_flagNodeUpdate ["Finish"] = "false";
		}
		_flagNodeUpdate.SaveToFile (_scanFlagPath);
	}

	public void CloseLoadingPanel()
	{
		LoadingPanel.SetActive(false);
	}



	//測試   秘技
	public int m_debugkeyCount;
	public bool m_debugEnable;
	public GameObject m_debugTool;
	public Text m_debugLevelText;
	public GameObject m_devHint;


	//開啟DebugLog
	public void cheatKey()
	{
		m_debugkeyCount++;
		cheatFunction();
	}
	public void cheatFunction()
	{
		if(m_debugkeyCount >= 10)
		{
			if(m_debugEnable == false)
			{
				m_debugTool.gameObject.SetActive(true);
				SingletonMonoBehaviour<DebugLog>.Instance.Switch(true);
				m_debugEnable = true;
			}
			else
			{
				m_debugEnable = false;
				m_debugTool.gameObject.SetActive(false);
				SingletonMonoBehaviour<DebugLog>.Instance.Switch(false);
			}
			m_debugLevelText.text = SingletonMonoBehaviour<DebugLog>.Instance.m_levelLimit.ToString();
			m_debugkeyCount = 0;
		}
		else
		{
			return;
		}
	}

	public void cheatDevVer()
	{
	}

	public void cheatDebugSwitch()
	{
		m_debugEnable = !m_debugEnable;
		SingletonMonoBehaviour<DebugLog>.Instance.Switch(m_debugEnable);
	}

	public void changeDebugLevel(int _level)
	{
		int _currLevelLimit = SingletonMonoBehaviour<DebugLog>.Instance.m_levelLimit;
		_currLevelLimit += _level;

		if(_currLevelLimit < 0)
		{
			_currLevelLimit = 0;
		}

		SingletonMonoBehaviour<DebugLog>.Instance.ChangeDebugLevel(_currLevelLimit);

		m_debugLevelText.text = SingletonMonoBehaviour<DebugLog>.Instance.m_levelLimit.ToString();
	}


	public void testRex()
	{
		string _regexStr = "\\b200\\b";

		string _matchStrCase1 = "Http 200 OK";
		string _matchStrCase2 = "Http 200";
		string _matchStrCase3 = "Http 200\nOK";
		string _matchStrCase4 = "HTTP / 1.1 200 no error";
		string _matchStrCase5 = "Http 2001";
		string _matchStrCase6 = "Http 200-1";
		string _matchStrCase7 = "200";

		Regex _tempRegex = new Regex (_regexStr, RegexOptions.IgnoreCase);

		Match _regexMatchCase1 = _tempRegex.Match(_matchStrCase1);
		Match _regexMatchCase2 = _tempRegex.Match(_matchStrCase2);
		Match _regexMatchCase3 = _tempRegex.Match(_matchStrCase3);
		Match _regexMatchCase4 = _tempRegex.Match(_matchStrCase4);
		Match _regexMatchCase5 = _tempRegex.Match(_matchStrCase5);
		Match _regexMatchCase6 = _tempRegex.Match(_matchStrCase6);
		Match _regexMatchCase7 = _tempRegex.Match(_matchStrCase7);

		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase1.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase2.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase3.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase4.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase5.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase6.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase7.ToString(),TEST_LEVEL.DEBUG);

		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase1.Success.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase2.Success.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase3.Success.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase4.Success.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase5.Success.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase6.Success.ToString(),TEST_LEVEL.DEBUG);
		SingletonMonoBehaviour<DebugLog>.Instance.Print(_regexMatchCase7.Success.ToString(),TEST_LEVEL.DEBUG);
	}

	public void TestSleep()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#E0A026ff>睡覺</color>",TEST_LEVEL.RELEASE);
		System.Threading.Thread.Sleep (2000);
	}

	public void OpenAppStore()
	{
		Application.OpenURL ("market://details?id=com.dalsazo.mtm");
		CloseApp ();
	}
}
