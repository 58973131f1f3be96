using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SmartLocalization;
using SimpleJSON;

public class UI_ScanFlowControl : SingletonMonoBehaviour<UI_ScanFlowControl>
{
    public int m_step = 0;

    public GameObject m_Process1;
    public GameObject m_Process2;
    public GameObject m_Process3;

    public Image m_Icon_Voice;
    public Image m_Icon_VoiceClose;
    public Image m_Icon_VoiceRepeat;
    public Image m_Icon_ScanFinish;

    public UI_WaveEffect m_WaveUnitLeft1;
    public UI_WaveEffect m_WaveUnitLeft2;
    public UI_WaveEffect m_WaveUnitLeft3;
    public UI_WaveEffect m_WaveUnitLeft4;

    public UI_WaveEffect m_WaveUnitRightt1;
    public UI_WaveEffect m_WaveUnitRightt2;
    public UI_WaveEffect m_WaveUnitRightt3;
    public UI_WaveEffect m_WaveUnitRightt4;

    public GameObject m_TitileText1;
    public GameObject m_TitileDescription1;
    public GameObject m_TitileText2;
    public GameObject m_TitileText3;
    public GameObject m_TitileText3_1;
    public GameObject m_TitileText3_2;
    public GameObject m_TitileText4_1;
    public GameObject m_TitileText4_2;
    public GameObject m_TitileText4;

    public bool m_directBluetoothScan; //不偵測基地台

    public GameObject m_RoomDetectAnime;
    public DregSnapperTofu3 m_ScanRoomPanel;

    public GameObject m_ScanWaveAnime;
    public TextAnime m_TextDetect;
    public TextAnime m_TextDetectFail;
    public Text m_DetectFail;

    public GameObject m_10SecCD;
    public ScanProgress m_ScanProgress;

    public GameObject m_PullHandleAnime;
    public Animator m_Phone_FootAnime;
    public GameObject m_FootOnObj;
    public Image m_WomanStandBy;
    public Image m_ManStandBy;
    public Image m_Ponytail;
    public Button m_BtnIamReady;

    public UI_ScanSucceedAnime m_ScanSucceedAnime;
    public Image m_ScanSucceedAnimeBG;

    public GameObject m_ScanViewLoadingAnime;
    public GameObject m_ScanViewLoadingPanel;


    public GameObject m_BtnNextStep;
    public GameObject m_BtnInitScanner;
    public GameObject m_BtnRefindScanner;
    public GameObject m_BtnStartScan;
    public GameObject m_BtnScanFinish;
    public GameObject m_BtnReScan;

    public bool m_ReScanFlag = false;
    public GameObject m_SubtitlePanel;
    public GameObject m_CurrSubtitle;
    public GameObject m_Subtitle_01;
    public GameObject m_Subtitle_02;
    public GameObject m_Subtitle_03_1;
    public GameObject m_Subtitle_03_2;
    public GameObject m_Subtitle_04_1;
    public GameObject m_Subtitle_04_2;
    public GameObject m_Subtitle_05;
    public GameObject m_Subtitle_06;
    public GameObject m_Subtitle_07;
    public GameObject m_Subtitle_08;
    public GameObject m_Subtitle_09;

    public GameObject m_PanelCentralInfo;
    public GameObject m_LoadingPanel;

    public bool m_PC_Test_All_UI_Test = false;

    public Coroutine coroutine;
    // Use this for initialization
    void Start()
    {
        ResetAll();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenThisFlow(bool _directBluetoothScan = false)
    {
        //關閉自動待機功能
#if UNITY_EDITOR
#else
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
#endif
        m_directBluetoothScan = _directBluetoothScan;
        this.ResetAll();
        this.NextStep();
    }

    /// <summary>
    /// 收起掃描流程
    /// </summary>
    public void CloseScanFlow()
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("CloseScanFlow...", 2);
        //關閉藍芽裝置
        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_12(string.Empty, string.Empty);
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
    }

    public void NextStep()
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("Scan流程: 下一步", 0);
        m_step++;
        SingletonMonoBehaviour<Gtool>.Instance.LogScanEvent("ScanFlow", "btn_click", "btn_NextStep", false);
        switch (m_step)
        {
            case 1:
                Step_01();
                break;
            case 2:
                Step_02();
                break;
            case 3:
                Step_03();
                break;
            case 4:
                Step_04();
                break;
            case 5:
                Step_05(-1);
                break;
            case 6:
                Step_06();
                break;
            case 7:
                Step_07();
                break;
        }
    }

    public void Step_01()
    {
        m_Process1.SetActive(true);
        m_Icon_VoiceClose.gameObject.SetActive(SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_Voice.gameObject.SetActive(!SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_TitileText1.SetActive(true);
        m_RoomDetectAnime.SetActive(true);

        m_BtnNextStep.SetActive(false);
        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(0, null, -1);

        m_TextDetectFail.gameObject.SetActive(false);
        m_DetectFail.gameObject.SetActive(false);

        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.BLScan();
        m_ScanWaveAnime.SetActive(true);

        //SubTitle
        m_TextDetect.gameObject.SetActive(true);
        m_TextDetect.SetLoadingSubtitle(LanguageManager.Instance.GetTextValue("Lorsator.029_scanning_room"), true);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_scan_selectRoom");
    }

    public void Step_01_CheckPoint(int _i)
    {
        if (SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerList.Count == 0)
        {
            m_TextDetect.gameObject.SetActive(false);
            m_ScanWaveAnime.SetActive(false);
            m_DetectFail.gameObject.SetActive(true);
            m_TextDetectFail.gameObject.SetActive(true);
            m_TextDetectFail.SetLoadingSubtitle(LanguageManager.Instance.GetTextValue("Lorsator.029_didnt_detected_scanning"), false);
            SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
            SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.CancelScanning();
            m_BtnRefindScanner.SetActive(true);
        }
        else if (SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerList.Count == 1)
        {
            m_ScanRoomPanel.enabled = false;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("只有一台掃描機", 0);
            m_ScanRoomPanel.GetComponent<ScrollRect>().movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;
            SingletonMonoBehaviour<UI_ScanRoom>.Instance.m_roomTemp.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            SingletonMonoBehaviour<UI_ScanRoom>.Instance.m_roomTemp2.gameObject.SetActive(false);
            if (m_step == 1)
            {
                NextStep();
            }
        }
        else if (SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerList.Count >= 2)
        {

            m_ScanRoomPanel.enabled = true;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("有2台掃描機", 0);
            m_ScanRoomPanel.GetComponent<ScrollRect>().movementType = UnityEngine.UI.ScrollRect.MovementType.Unrestricted;
            SingletonMonoBehaviour<UI_ScanRoom>.Instance.m_roomTemp2.gameObject.SetActive(true);
            m_ScanRoomPanel.Init();
            if (m_step == 1)
            {
                NextStep();
            }
        }
    }

    public void Step_01_ReScanScanner()
    {
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(0, Step_01_CheckPoint, -1);

        m_TextDetectFail.gameObject.SetActive(false);
        m_DetectFail.gameObject.SetActive(false);

        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.BLScan();
        m_BtnRefindScanner.SetActive(false);
        m_ScanWaveAnime.SetActive(true);

        //SubTitle
        m_TextDetect.gameObject.SetActive(true);
        m_TextDetect.SetLoadingSubtitle(LanguageManager.Instance.GetTextValue("Lorsator.029_scanning_room"), true);
    }

    void Step_02()
    {

        m_TitileDescription1.SetActive(true);
        m_Icon_VoiceClose.gameObject.SetActive(SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_Voice.gameObject.SetActive(!SingletonMonoBehaviour<AudioController>.Instance.m_mute);

        m_BtnNextStep.SetActive(false);
        m_BtnInitScanner.SetActive(true);

        m_Subtitle_01.SetActive(true);

        m_RoomDetectAnime.SetActive(false);

        //scan room panel
        m_ScanRoomPanel.GetComponent<Animator>().Play("MainUI_RightToCenter", 0);
        m_Icon_VoiceRepeat.gameObject.SetActive(false);

    }

    public void Step_02_InitScanner()
    {
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_7();
        m_LoadingPanel.SetActive(true);
        m_LoadingPanel.GetComponentInChildren<TextAnime>().SetLoadingSubtitle(string.Empty, false);
    }

    public void Step_02_CheckPoint()
    {
        m_LoadingPanel.SetActive(false);
        m_BtnInitScanner.SetActive(false);
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
        m_SubtitlePanel.SetActive(true);
        NextStep();
    }

    void Step_03()
    {
        m_Process1.SetActive(false);
        m_Process2.SetActive(true);
        m_Icon_VoiceClose.gameObject.SetActive(SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_Voice.gameObject.SetActive(!SingletonMonoBehaviour<AudioController>.Instance.m_mute);

        m_BtnNextStep.SetActive(true);
        m_BtnInitScanner.SetActive(false);

        m_Subtitle_02.SetActive(true);

        m_TitileText1.SetActive(false);
        m_TitileText2.SetActive(true);

        m_ScanRoomPanel.GetComponent<Animator>().Play("MainUI_GoLeft", 0);
        m_ScanProgress.gameObject.SetActive(true);
        m_Phone_FootAnime.gameObject.SetActive(true);
        m_Phone_FootAnime.Play("setPhone", 0);
        m_PullHandleAnime.SetActive(false);

        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(1, null, -1);

        SingletonMonoBehaviour<Gtool>.Instance.LogScanUITime("app_scan_selectRoom", false);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_scan_step_placephone");
    }

    public void Step_03_2()
    {
        m_Phone_FootAnime.GetComponent<Image>().DOFade(0.0f,0.3f).OnComplete( ()=> { m_Phone_FootAnime.Play("footOn2", 0, 0); });
        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(3, Step_03_VoiceEnd, 3);
    }

    public void Step_03_3()
    {
        m_Subtitle_05.SetActive(true);
        m_Phone_FootAnime.Play("footOnOut2", 0, 0);
        m_PullHandleAnime.SetActive(true);
        m_PullHandleAnime.GetComponent<Animator>().Play("pullingHandle_tut_000", 0, 0);

        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(4, Step_03_VoiceEnd, 4);
    }

    public void Step_03_VoiceEnd(int _next)
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("CB 進來了", 0);

        if (_next == 2)
        {
            Step_03_2();
        }
        else if (_next == 3)
        {
            Step_03_3();
        }
        else if (_next == 4)
        {
            Step_05(-1);
        }
    }

    IEnumerator Step_03_VoiceEnd(float _voiceTime, int _next)
    {
        yield return new WaitForSeconds(_voiceTime);

        if (_next == 2)
        {
            Step_03_2();
        }
        else if (_next == 3)
        {
            Step_03_3();
        }
    }

    public void Btn_Click_Iam_Ready()
    {

    }

    void Step_04()
    {
        m_Phone_FootAnime.gameObject.SetActive(false);
        m_BtnNextStep.SetActive(false);
        m_BtnIamReady.gameObject.SetActive(true);

        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender == 1)
        {
            m_ManStandBy.gameObject.SetActive(true);
            m_ManStandBy.DOFade(1.0f, 0.5f);
        }
        else
        {
            m_WomanStandBy.gameObject.SetActive(true);
            m_WomanStandBy.DOFade(1.0f, 0.5f);
        }

        m_BtnIamReady.gameObject.SetActive(true);
        m_BtnIamReady.onClick.RemoveAllListeners();
        m_BtnIamReady.onClick.AddListener(Step_04_Iam_Ready_3);

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(2, Step_04_Iam_Ready_2, -1);

        SingletonMonoBehaviour<Gtool>.Instance.LogScanUITime("app_scan_step_placephone", false);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_scan_step_takeoffclothes");
    }

    public void Step_04_Iam_Ready_2(int _i)
    {
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender == 1)
        {
            m_ManStandBy.DOFade(0.0f, 0.5f);
        }
        else
        {
            m_WomanStandBy.DOFade(0.0f, 0.5f);
        }

        m_Ponytail.gameObject.SetActive(true);
        m_WomanStandBy.DOFade(0.0f, 0.3f);
        m_Ponytail.DOFade(1.0f, 0.3f);

        m_BtnIamReady.onClick.RemoveAllListeners();
        m_BtnIamReady.onClick.AddListener(Step_04_Iam_Ready_3);
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(3, null, -1);
    }

    public void Step_04_Iam_Ready_3()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogScanEvent("ScanFlow", "btn_click", "btn_IamReadyTo3", false);

        m_Phone_FootAnime.gameObject.SetActive(true);
        m_Phone_FootAnime.Play("footOn2", 0, 0);

        m_Ponytail.DOFade(0.0f, 0.3f);

        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender == 1)
        {
            m_ManStandBy.DOFade(0.0f, 0.5f);
        }
        else
        {
            m_WomanStandBy.DOFade(0.0f, 0.5f);
        }

        m_BtnIamReady.gameObject.SetActive(false);
        m_BtnIamReady.onClick.RemoveAllListeners();
        m_BtnStartScan.SetActive(true);

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(4, Step_04_Iam_Ready_4, -1);
    }

    public void Step_04_Iam_Ready_4(int _i)
    {
        m_Phone_FootAnime.Play("footOnOut2", 0, 0);
        m_PullHandleAnime.SetActive(true);
        m_PullHandleAnime.GetComponent<Animator>().Play("pullingHandle_tut_000", 0, 0);


        m_BtnStartScan.SetActive(true);
        m_BtnIamReady.onClick.RemoveAllListeners();
        m_BtnIamReady.gameObject.SetActive(false);

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(5, Step_05, -1);

        SingletonMonoBehaviour<Gtool>.Instance.LogScanUITime("app_scan_step_takeoffclothes", false);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_scan_step_holdhandle");
    }

    public void Step_05(int _n)
    {
        m_step = 5;
        SingletonMonoBehaviour<Gtool>.Instance.LogScanEvent("ScanFlow", "btn_click", "btn_StartScan", false);

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.CancelSubtitle();

        m_10SecCD.SetActive(true);
        m_10SecCD.GetComponentInChildren<UI_CountDown>().StartCountdown();

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(6, null, -1);
    }

    void Step_06()
    {
        m_Process2.SetActive(false);
        m_Process3.SetActive(true);

        m_TitileText2.SetActive(false);
        m_TitileText3.SetActive(true);

        m_Phone_FootAnime.gameObject.SetActive(false);
        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        m_Icon_VoiceClose.gameObject.SetActive(false);
        m_Icon_Voice.gameObject.SetActive(true);
        m_BtnNextStep.SetActive(false);
        m_BtnStartScan.SetActive(false);
        m_10SecCD.SetActive(false);

        m_ScanProgress.ActivateScanStep_01();

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(7, SingletonMonoBehaviour<UI_SubtitleController>.Instance.SilentEnd, -1);
        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_8();

        SingletonMonoBehaviour<Gtool>.Instance.LogScanUITime("app_scan_step_holdhandle", false);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_scan_step_inprogress");

    }

    public void Step_06_CheckPoint()
    {
        m_ScanProgress.FinishByServerMsg();
    }

    void Step_07()
    {
        m_TitileText3.SetActive(false);
        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        m_Icon_VoiceClose.gameObject.SetActive(false);
        m_Icon_Voice.gameObject.SetActive(true);

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(8, Step_07_2, -1);

        m_ScanSucceedAnimeBG.DOFade(1f, 0.2f);
        m_ScanSucceedAnime.gameObject.SetActive(true);
        m_ScanSucceedAnime.StartCd();

        m_Process1.SetActive(false);
        m_Process2.SetActive(false);
        m_Process3.SetActive(false);

        SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus = SCENE_STATUS.WAIT_SCAN_RESULT;
    }

    public void Step_07_2(int _i)
    {

        SingletonMonoBehaviour<UI_SubtitleController>.Instance.ShowSubtitle(9, null, -1);
        Debug.Log("跟Server要下載位置");
        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_11();
        m_ScanProgress.Reset();
        m_ScanProgress.gameObject.SetActive(false);
    }

    IEnumerator Step_07_2(float _voiceTime)
    {
        yield return new WaitForSeconds(_voiceTime);

        float voiceLength = SingletonMonoBehaviour<AudioController>.Instance.PlayAudio(8);
        Debug.Log("跟Server要下載位置");
        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_11();

    }

    public void Step_07_03()
    {
        Debug.Log("取得下載位置，開啟結果面板");
        SingletonMonoBehaviour<UserManager>.Instance.m_UserLastScanDateProfileCard.text = DateTime.Now.ToString("MMM. dd,yyyy");

        //紀錄本機資料
        JSONNode tempUserData = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");

        tempUserData["ScanDate"] = SingletonMonoBehaviour<UserManager>.Instance.m_UserLastScanDateProfileCard.text;
        tempUserData.SaveToFile(Application.persistentDataPath + "/User.data");

        SingletonMonoBehaviour<MainControl>.Instance.OpenScanResultScane(true, false);

        SingletonMonoBehaviour<UI_MainPanel>.Instance.NormalCards();
    }

    public void OpenScanViewLoading()
    {
    }

    public void OpenScanResultScane()
    {
        if (!SingletonMonoBehaviour<MainControl>.Instance.ScanProgressUI.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CommonPanel_Up_Down_StandBy"))
        {
            SingletonMonoBehaviour<MainControl>.Instance.ScanProgressUI.GetComponent<Animator>().Play("CommonPanel_Up_Down_GetOut");
        }
        //掃描結果載入動畫
        m_ScanViewLoadingAnime.SetActive(true);
        m_ScanViewLoadingPanel.SetActive(true);

        SingletonMonoBehaviour<MainControl>.Instance.MainUI.SetActive(false);
        SingletonMonoBehaviour<Gtool>.Instance.LogScanUITime("app_scan_step_inprogress", false);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_scan_step_create3d");
    }

    public void Cancel_Scanning()
    {

        SingletonMonoBehaviour<DebugLog>.Instance.Print("Cancel_Scanning...", 2);

        //開啟自動待機功能
#if UNITY_EDITOR

#else
        UnityEngine.Screen.sleepTimeout = 30;
#endif

        SingletonMonoBehaviour<AudioController>.Instance.StopAudio();
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.CancelSubtitle();

        m_ScanRoomPanel.enabled = false;
        // The panel slides out as in Leave_Scanning, and the 10 s countdown stops with its object.
        this.GetComponent<Animator>().Play("CommonPanel_Up_Down_GetOut");
        m_10SecCD.SetActive(false);

        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_12(string.Empty, string.Empty);
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.CancelScanning();

        SingletonMonoBehaviour<MainControl>.Instance.MainUI.SetActive(true);
        m_LoadingPanel.SetActive(false);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_my_home");
        SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus = SCENE_STATUS.OTHERS;
    }

    public void Leave_Scanning(bool _sendCancel = false)
    {
        m_ScanViewLoadingAnime.SetActive(false);
        m_ScanViewLoadingPanel.SetActive(false);
        SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus = SCENE_STATUS.OTHERS;

        SingletonMonoBehaviour <MainControl>.Instance.MainUI.SetActive(true);
        if (this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CommonPanel_Up_Down_StandBy"))
        {
            return;
        }
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_my_home");

        //開啟自動待機功能
#if UNITY_EDITOR

#else
        UnityEngine.Screen.sleepTimeout = 30;
#endif

        SingletonMonoBehaviour<AudioController>.Instance.StopAudio();
        SingletonMonoBehaviour<UI_SubtitleController>.Instance.CancelSubtitle();

        m_ScanRoomPanel.enabled = false;

        this.GetComponent<Animator>().Play("CommonPanel_Up_Down_GetOut");

        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.StopScan();
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.CancelScanning();
        if(_sendCancel)
        {
            SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_12(string.Empty, string.Empty);
        }
    }

    public void ScanSuccess()
    {
        m_BtnScanFinish.SetActive(true);
        SingletonMonoBehaviour<UserManager>.Instance.m_UserLastScanDateProfileCard.text = DateTime.Now.ToString("MMM. dd,yyyy");
        SingletonMonoBehaviour<DebugLog>.Instance.Print(DateTime.Now.ToString("MMM. dd,yyyy"), 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print(SingletonMonoBehaviour<UserManager>.Instance.m_UserLastScanDateProfileCard.text, 0);
    }

    IEnumerator VoiceEnd(float _voiceTime)
    {
        yield return new WaitForSeconds(_voiceTime);
        if (m_step < 6)
        {
            m_Icon_VoiceRepeat.gameObject.SetActive(true);
            m_Icon_VoiceClose.gameObject.SetActive(false);
            m_Icon_Voice.gameObject.SetActive(false);

            m_WaveUnitLeft1.gameObject.SetActive(false);
            m_WaveUnitLeft2.gameObject.SetActive(false);
            m_WaveUnitLeft3.gameObject.SetActive(false);
            m_WaveUnitLeft4.gameObject.SetActive(false);

            m_WaveUnitRightt1.gameObject.SetActive(false);
            m_WaveUnitRightt2.gameObject.SetActive(false);
            m_WaveUnitRightt3.gameObject.SetActive(false);
            m_WaveUnitRightt4.gameObject.SetActive(false);
        }
    }

    public void VoiceEnd()
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("這個字幕跑完了", 0);
    }

    public void RepeatVoice()
    {
        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        m_Icon_VoiceClose.gameObject.SetActive(SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_Voice.gameObject.SetActive(!SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        if (m_step == 3)
        {
            Step_03();
        }
        else
        {
            SingletonMonoBehaviour<UI_SubtitleController>.Instance.Replay();
        }

        m_WaveUnitLeft1.gameObject.SetActive(true);
        m_WaveUnitLeft2.gameObject.SetActive(true);
        m_WaveUnitLeft3.gameObject.SetActive(true);
        m_WaveUnitLeft4.gameObject.SetActive(true);

        m_WaveUnitRightt1.gameObject.SetActive(true);
        m_WaveUnitRightt2.gameObject.SetActive(true);
        m_WaveUnitRightt3.gameObject.SetActive(true);
        m_WaveUnitRightt4.gameObject.SetActive(true);
    }

    public void ReScanStep01()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("ScanFlow", "btn_click", "btn_rescan");
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#33FF99ff>Re Scan...</color>", 0);

        m_ReScanFlag = true;

        m_BtnScanFinish.SetActive(false);
        m_BtnReScan.SetActive(false);

        m_TitileText4.SetActive(false);
        m_Icon_ScanFinish.gameObject.SetActive(false);
        m_ScanProgress.Reset();

        m_FootOnObj.SetActive(false);

        m_WomanStandBy.color = new Color(1f, 1f, 1f, 0f);
        m_ManStandBy.color = new Color(1f, 1f, 1f, 0f);
        m_Ponytail.color = new Color(1f, 1f, 1f, 0f);

        m_WomanStandBy.gameObject.SetActive(false);
        m_ManStandBy.gameObject.SetActive(false);
        m_Ponytail.gameObject.SetActive(false);

        m_Subtitle_01.SetActive(false);
        m_Subtitle_02.SetActive(false);
        m_Subtitle_03_1.SetActive(false);
        m_Subtitle_03_2.SetActive(false);
        m_Subtitle_04_1.SetActive(false);
        m_Subtitle_04_2.SetActive(false);
        m_Subtitle_05.SetActive(false);
        m_Subtitle_06.SetActive(false);
        m_Subtitle_07.SetActive(false);
        m_Subtitle_08.SetActive(false);
        m_Subtitle_09.SetActive(false);

        m_ScanSucceedAnime.gameObject.SetActive(false);
        m_ScanSucceedAnimeBG.color = new Color(1f, 1f, 1f, 0f);


        m_PanelCentralInfo.SetActive(false);
        m_LoadingPanel.SetActive(true);

        ReScanCheckPoint01();
    }

    public void ReScanCheckPoint01()
    {
        if (m_ReScanFlag)
        {

            m_step = 2;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>OK 重掃...</color>", 0);

            this.Step_02_InitScanner();


            m_ReScanFlag = false;
        }
    }

    public void ResetAll()
    {
        m_step = 0;
        m_Process1.SetActive(true);
        m_Process2.SetActive(false);
        m_Process3.SetActive(false);

        m_Icon_VoiceClose.gameObject.SetActive(SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_Voice.gameObject.SetActive(!SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_VoiceRepeat.gameObject.SetActive(false);
        m_Icon_ScanFinish.gameObject.SetActive(false);

        m_TitileText1.SetActive(true);
        m_TitileDescription1.SetActive(false);
        m_TitileText2.SetActive(false);
        m_TitileText3.SetActive(false);
        m_TitileText4.SetActive(false);
        m_TitileText3_1.SetActive(false);
        m_TitileText3_2.SetActive(false);
        m_TitileText4_1.SetActive(false);
        m_TitileText4_2.SetActive(false);

        m_RoomDetectAnime.SetActive(false);
        m_ScanRoomPanel.GetComponent<Animator>().Play("MainUI_GoRight",0,1);

        m_10SecCD.SetActive(false);

        m_FootOnObj.SetActive(false);

        m_WomanStandBy.color = new Color(1f, 1f, 1f, 0f);
        m_ManStandBy.color = new Color(1f, 1f, 1f, 0f);
        m_Ponytail.color = new Color(1f, 1f, 1f, 0f);

        m_WomanStandBy.gameObject.SetActive(false);
        m_ManStandBy.gameObject.SetActive(false);
        m_Ponytail.gameObject.SetActive(false);

        m_ScanProgress.Reset();
        m_ScanProgress.gameObject.SetActive(false);

        m_BtnNextStep.SetActive(true);
        m_BtnNextStep.GetComponent<Button>().interactable = true;

        m_BtnInitScanner.SetActive(false);

        m_BtnRefindScanner.SetActive(false);
        m_BtnIamReady.gameObject.SetActive(false);
        m_BtnStartScan.SetActive(false);
        m_BtnScanFinish.SetActive(false);
        m_BtnReScan.SetActive(false);
        m_ReScanFlag = false;

        m_SubtitlePanel.SetActive(true);

        m_Subtitle_01.SetActive(true);
        m_Subtitle_02.SetActive(false);
        m_Subtitle_03_1.SetActive(false);
        m_Subtitle_03_2.SetActive(false);
        m_Subtitle_04_1.SetActive(false);
        m_Subtitle_04_2.SetActive(false);
        m_Subtitle_05.SetActive(false);
        m_Subtitle_06.SetActive(false);
        m_Subtitle_07.SetActive(false);
        m_Subtitle_08.SetActive(false);
        m_Subtitle_09.SetActive(false);

        m_ScanSucceedAnime.gameObject.SetActive(false);
        m_ScanSucceedAnimeBG.color = new Color(1f, 1f, 1f, 0f);

        m_PanelCentralInfo.SetActive(false);
        m_LoadingPanel.SetActive(false);

        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.CancelScanning();
        SingletonMonoBehaviour<UI_ScanRoom>.Instance.Reset();
    }

    public void ClickMute()
    {
        SingletonMonoBehaviour<AudioController>.Instance.ClickMute();

        m_Icon_VoiceClose.gameObject.SetActive(SingletonMonoBehaviour<AudioController>.Instance.m_mute);
        m_Icon_Voice.gameObject.SetActive(!SingletonMonoBehaviour<AudioController>.Instance.m_mute);

        if (!SingletonMonoBehaviour<AudioController>.Instance.m_mute)
        {
            m_WaveUnitLeft1.Reset();
            m_WaveUnitLeft2.Reset();
            m_WaveUnitLeft3.Reset();
            m_WaveUnitLeft4.Reset();

            m_WaveUnitRightt1.Reset();
            m_WaveUnitRightt2.Reset();
            m_WaveUnitRightt3.Reset();
            m_WaveUnitRightt4.Reset();
        }
        else
        {
            m_WaveUnitLeft1.Stop();
            m_WaveUnitLeft2.Stop();
            m_WaveUnitLeft3.Stop();
            m_WaveUnitLeft4.Stop();

            m_WaveUnitRightt1.Stop();
            m_WaveUnitRightt2.Stop();
            m_WaveUnitRightt3.Stop();
            m_WaveUnitRightt4.Stop();
        }
    }

}
