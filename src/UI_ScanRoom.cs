/*
 * Keeps a horizontal list of scanner cards: two cards placed in the scene, plus copies of the
 * second card for each further scanner. AddRoom fills the first card from the BluetoothtLE_tool
 * singleton, turns on the second card with the given values, and clones the second card on every
 * later call. ClickInitScanner picks a card by the drag area's m_minBtnIndex and calls its Click,
 * which writes m_currentRoomIndex back here. CurrScannerID then uses that index to return the
 * chosen card's scanner ID, and Reset drops the copies and starts counting again.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ScanRoom : SingletonMonoBehaviour<UI_ScanRoom>
{

    public GameObject m_roomTemp;
    public GameObject m_roomTemp2;

    /// <summary>
    /// Number of cards filled so far. It chooses the AddRoom branch (0 means first card, 1 means
    /// second card, 2 or more means a new copy) and gives each copy its index.
    /// </summary>
    int m_RommCount = 0;
    /// <summary>
    /// Index in this list equals the card's room index: 0 and 1 are the scene cards, and copies
    /// follow in creation order. Start and Reset add the two scene cards, so the first copy lands
    /// at index 2.
    /// </summary>
    List<GameObject> m_roomList = new List<GameObject>();
    public DregSnapperTofu3 m_dragArea;
    /// <summary>
    /// Set by ClickInitScanner and by UI_ScanRoomUnit.Click; CurrScannerID reads it.
    /// </summary>
    public int m_currentRoomIndex;

    // Use this for initialization
    void Start()
    {
        m_roomList.Add(m_roomTemp);
        m_roomList.Add(m_roomTemp2);
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    public void AddRoom(string _name , string _ScannerID , string _ScannerSessionKey)
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("新增掃描機: name: " + _name, (int)DebugLog.InfoType.scanDebug);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("ScannerID: " + _ScannerID, (int)DebugLog.InfoType.scanDebug);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("ScannerSessionKey: " + _ScannerSessionKey, (int)DebugLog.InfoType.scanDebug);
        // The first card ignores the arguments and takes name, ID and session key from the
        // BluetoothtLE_tool singleton's current values.
        if (m_RommCount == 0)
        {
            //設定掃描機的資訊
            m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_name.text = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerName;
            m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerID = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerID;
            m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerName = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerName;
            m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerSessionKey = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerSessionKey;
            m_RommCount++;
        }
        else if (m_RommCount == 1)
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("設定第二間房間： name: " + _name + ", ScannerID: " + _ScannerID + ", ScannerSessionKey: " + _ScannerSessionKey, (int)DebugLog.InfoType.scanDebug);
            //設定掃描機的資訊
            m_roomTemp2.gameObject.SetActive(true);
            m_roomTemp2.GetComponent<UI_ScanRoomUnit>().m_name.text = _name;
            m_roomTemp2.GetComponent<UI_ScanRoomUnit>().m_ScannerID = _ScannerID;
            m_roomTemp2.GetComponent<UI_ScanRoomUnit>().m_ScannerName = _name;
            m_roomTemp2.GetComponent<UI_ScanRoomUnit>().m_ScannerSessionKey = _ScannerSessionKey;
            //Panel要可以滑動
            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.m_ScanRoomPanel.GetComponent<UnityEngine.UI.ScrollRect>().movementType = UnityEngine.UI.ScrollRect.MovementType.Unrestricted;
            m_dragArea.Init();
            m_RommCount++;
        }
        else
        {
            // Third and later scanners clone the second card under the same parent, and the
            // clone's fields are then overwritten.
            GameObject _roomUnit = Instantiate(m_roomTemp2);
            _roomUnit.transform.parent = m_roomTemp2.transform.parent;

            _roomUnit.GetComponent<UI_ScanRoomUnit>().m_name.text = _name;
            _roomUnit.GetComponent<UI_ScanRoomUnit>().m_ScannerID = _ScannerID;
            _roomUnit.GetComponent<UI_ScanRoomUnit>().m_ScannerName = _name;
            _roomUnit.GetComponent<UI_ScanRoomUnit>().m_ScannerSessionKey = _ScannerSessionKey;
            // The copy's index is its place in m_roomList (a copy would keep the second card's 1).
            _roomUnit.GetComponent<UI_ScanRoomUnit>().m_RoomIndex = m_RommCount;
            // Copies are spaced by multiples of the second card's x offset: with that offset at
            // 600, the copy made when m_RommCount is 2 sits at x 1200, and the next at 1800.
            _roomUnit.transform.localPosition = new Vector3((m_RommCount) * m_roomTemp2.transform.localPosition.x, 0f, 0f);


            m_dragArea.Init();
            m_RommCount++;
            m_roomList.Add(_roomUnit);
        }
    }
    public void UpdateRoom(string _ScannerID, string _ScannerName, string _ScannerSessionKey)
    {
       
    }

    public void FirstTest()
    {
        m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_name.text = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerName;
        m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerID = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerID;
        m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerName = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerName;
        m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerSessionKey = SingletonMonoBehaviour<BluetoothtLE_tool>.Instance.m_ScannerSessionKey;
    }

    /// <summary>
    /// Indexes 0 and 1 are the scene cards; later ones are looked up in m_roomList.
    /// </summary>
    public string CurrScannerID()
    {
        // Stays empty when the index is past the end of m_roomList.
        string _ScannerID = string.Empty;
        if(m_currentRoomIndex == 0)
        {
            _ScannerID = m_roomTemp.GetComponent<UI_ScanRoomUnit>().m_ScannerID;
        }
        else if(m_currentRoomIndex == 1)
        {
            _ScannerID = m_roomTemp2.GetComponent<UI_ScanRoomUnit>().m_ScannerID;
        }
        else if (m_currentRoomIndex < m_roomList.Count)
        {
            _ScannerID = m_roomList[m_currentRoomIndex].GetComponent<UI_ScanRoomUnit>().m_ScannerID;
        }
        SingletonMonoBehaviour<DebugLog>.Instance.Print("對 "  + m_currentRoomIndex +": " + _ScannerID + " 送訊息" , (int)DebugLog.InfoType.scanDebug);
        return _ScannerID;
    }

    public void ClickInitScanner()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogScanEvent("ScanFlow", "btn_click", "btn_InitScanner", false);
        // With the drag area disabled, the first card is clicked directly, and its own m_RoomIndex
        // sets the current index.
        if (!m_dragArea.enabled)
        {
            m_roomTemp.GetComponent<UI_ScanRoomUnit>().Click();
            return;
        }

        if(m_dragArea.m_minBtnIndex == 0)
        {
            m_currentRoomIndex = 0;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("設定 " + m_currentRoomIndex + "掃描機", (int)DebugLog.InfoType.scanDebug);
            m_roomTemp.GetComponent<UI_ScanRoomUnit>().Click();
        }
        else if (m_dragArea.m_minBtnIndex == 1)
        {
            m_currentRoomIndex = 1;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("設定 " + m_currentRoomIndex + "掃描機", (int)DebugLog.InfoType.scanDebug);
            m_roomTemp2.GetComponent<UI_ScanRoomUnit>().Click();
        }
        else
        {
            // Indexes from 2 upward come from m_roomList, so they rely on the drag area's index
            // matching list order.
            m_currentRoomIndex = m_dragArea.m_minBtnIndex;
            SingletonMonoBehaviour<DebugLog>.Instance.Print("設定 " + m_currentRoomIndex + "掃描機", (int)DebugLog.InfoType.scanDebug);
            m_roomList[m_currentRoomIndex].GetComponent<UI_ScanRoomUnit>().Click();
        }
    }

    //更新 Scanner的附建資訊
    public void UpdateScannerSessionKey(string _roomName, string _ScannerSessionKey)
    {
        
    }

    /// <summary>
    /// Puts the list back to the two scene cards. Copies made earlier are destroyed.
    /// </summary>
    public void Reset()
    {
        m_currentRoomIndex = 0;
        m_RommCount = 0;
        // Starts at 2 so the two scene cards are kept while every copy is destroyed, before the
        // list is rebuilt.
        for (int i = 2; i < m_roomList.Count; i++)
            Destroy(m_roomList[i]);
        m_roomList.Clear();
        m_roomList.Add(m_roomTemp);
        m_roomList.Add(m_roomTemp2);
    }
}
