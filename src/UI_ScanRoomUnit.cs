/*
 * A single scanner card that stores a scanner's ID, name and session key. When clicked, it makes
 * itself the active scanner and starts the scanner-init step of the scan flow.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ScanRoomUnit : UI_CardUnit {

    public Text m_name;
    //掃描機ID
    public string m_ScannerID;
    //掃描機 原本的 名稱
    public string m_ScannerName;
    //掃描機的附加名稱，用來做動態掃描時，分辨不同台掃描機間的情形用。
    public string m_ScannerSessionKey;
    public int m_RoomIndex;

    // Use this for initialization
    void Start () {
		
	}

    // Update is called once per frame
    void Update () {
		
	}

    //按下去，啟動掃描機 和 設定顯示名稱
    public void Click()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogScanEvent("ScanFlow", "btn_click", "btn_InitScanner", false);
        // The ID, session key and current room index are written before Step_02_InitScanner is
        // called, so that step runs with this card's values already in place.
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerID = m_ScannerID;
        SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerSessionKey = m_ScannerSessionKey;
        SingletonMonoBehaviour<UI_ScanRoom>.Instance.m_currentRoomIndex = m_RoomIndex;
        SingletonMonoBehaviour<DebugLog>.Instance.Print("設定 " + SingletonMonoBehaviour<UI_ScanRoom>.Instance.m_currentRoomIndex + "掃描機", (int)DebugLog.InfoType.scanDebug);
        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_02_InitScanner();
    }


}
