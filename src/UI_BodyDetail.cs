/*
 * Drives the body-measurement detail panel, a collapsible scroll list of measurement units plus
 * the buttons around it. Start indexes the units, locks the expand buttons and shows a waiting
 * message. DelayStart then sizes the list after one frame and, three seconds later, unlocks the
 * buttons through GetBodyDataInClient. Expanding and collapsing play PicEffect moves, and their
 * completion callback Expand_Close_DetailUI_Phase2 rotates the expand arrow and resets the title
 * scroller. Open and OpenScanBodyDetailScene show the panel in normal or view-only mode, which
 * decides whether the rescan button returns on collapse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMS;

public class UI_BodyDetail : SingletonMonoBehaviour<UI_BodyDetail> {

    public bool m_webVersion = false;

    public GameObject m_UI_BodyDetail;
    public bool m_expanded = false;
    public float m_RectHeight01 = 350f;
    public float m_RectHeight02 = 1733.5f;

    public Button m_BtnExpandArea;
    public GameObject m_BtnExpand;
    public ScrollRect m_DetailScrollRect;
    public GameObject m_ContentPanel;
    public GridLayoutGroup m_GridLayoutSuggestionPart;
    public GridLayoutGroup m_GridLayoutMeasurementsPart;
    public UI_InstScrollControl m_TitileScrollArea;
    public GameObject m_TitileRect;
    public UI_MeasurementUnit[] m_MeasurementUnitList;

    public GameObject m_WaitingMessage;

    public Image m_ScanSceneBG;
    public GameObject m_CameraSceneBG;
    public GameObject m_ScanModelBox;
    public GameObject m_BtnClose;
    public Button m_BtnReScan;
    public GameObject m_ClothsetUI;

    //bool flag, indicate zone is view only;
    private bool m_veiwOnlyFlag;

    // Use this for initialization
    void Start () {
        m_MeasurementUnitList = GetComponentsInChildren<UI_MeasurementUnit>();
        for (int i=0, n=m_MeasurementUnitList.Length; i < n; i++)
        {
            // Each unit learns its position in the list, which is the same index
            // HighlightMeasurementUnit(int) takes.
            m_MeasurementUnitList[i].m_index = i;
        }
        StartCoroutine(DelayStart());
        m_BtnExpand.GetComponent<Button>().interactable = false;
        m_BtnExpandArea.interactable = false;
        m_WaitingMessage.SetActive(true);
    }

    public void OpenScanBodyDetailScene()
    {
        gameObject.SetActive(true);
        m_CameraSceneBG.SetActive(false);
        m_ClothsetUI.SetActive(false);
        m_BtnClose.SetActive(true);
        m_veiwOnlyFlag = true;
    }

    public void ResetMeasurment()
    {
        for (int i = 0, n = m_MeasurementUnitList.Length; i < n; i++)
        {
            m_MeasurementUnitList[i].Reset();
        }
    }

    public void CloseScanBodyDetailScene()
    {
        m_ScanSceneBG.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
    }

    public void Expand_Close_DetailUI()
    {
        if (m_expanded)
        {
            // Collapsing shrinks the list back to m_RectHeight01 and shows the close button again.
            // The rescan button returns only when the panel was opened with Open, not in view-only
            // mode.
            m_UI_BodyDetail.GetComponent<PicEffect>().DoMoveFrom(false, Expand_Close_DetailUI_Phase2);
            m_expanded = false;
            m_DetailScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(m_DetailScrollRect.GetComponent<RectTransform>().sizeDelta.x, m_RectHeight01);
            m_BtnClose.SetActive(true);
            if (!m_veiwOnlyFlag)
                m_BtnReScan.gameObject.SetActive(true);
        }
        else
        {
            m_UI_BodyDetail.GetComponent<PicEffect>().DoMove(false, Expand_Close_DetailUI_Phase2);
            m_expanded = true;
            // Expanding makes the visible area as tall as the whole content panel, and hides close
            // and rescan until the next collapse.
            m_DetailScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(m_DetailScrollRect.GetComponent<RectTransform>().sizeDelta.x, m_ContentPanel.GetComponent<RectTransform>().sizeDelta.y);
            m_BtnClose.SetActive(false);
            m_BtnReScan.gameObject.SetActive(false);
        }
    }

    public void Expand_Close_DetailUI_Phase2()
    {
        if (m_expanded)
        {
            // This runs after the PicEffect move finishes, so m_expanded already holds the new
            // state and picks the arrow's direction.
            m_BtnExpand.GetComponent<PicEffect>().DoRot();
        }
        else
        {
            m_BtnExpand.GetComponent<PicEffect>().DoRotBack();
        }
        m_TitileScrollArea.Reset();
        m_TitileScrollArea.m_testBool = false;
    }

    IEnumerator DelayStart()
    {
        yield return new WaitForEndOfFrame();

        // In the web version the scroll rect keeps the height set in the scene; other builds force
        // the collapsed height.
        if (!m_webVersion) {
        m_DetailScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(m_DetailScrollRect.GetComponent<RectTransform>().sizeDelta.x, m_RectHeight01);
        }

        Resize();

        yield return new WaitForSeconds(3);

        // Three seconds after sizing, this hides the waiting message and unlocks both expand
        // controls, the same steps RecieveBodyData performs.
        GetBodyDataInClient("...");
    }

    public void Resize()
    {
        m_GridLayoutMeasurementsPart.cellSize = new Vector2(m_ContentPanel.GetComponent<RectTransform>().rect.width, m_GridLayoutMeasurementsPart.cellSize.y);

        // Content height is the grid's distance below its anchor plus the grid's minimum height.
        // For example, offset -400 and minHeight 900 give 1300. Setting verticalNormalizedPosition
        // to 1 then scrolls back to the top.
        float _contentHeight = Mathf.Abs(m_GridLayoutMeasurementsPart.GetComponent<RectTransform>().anchoredPosition.y) + m_GridLayoutMeasurementsPart.GetComponent<GridLayoutGroup>().minHeight;
        float _width = m_ContentPanel.GetComponent<RectTransform>().sizeDelta.x;
        m_ContentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(_width, _contentHeight);
        m_DetailScrollRect.verticalNormalizedPosition = 1f;
    }

    public void HighlightMeasurementUnit(UI_MeasurementUnit _unit)
    {
        if (_unit == null)
            return;

        // Every unit is unclicked first so that only one stays highlighted. A null unit returns
        // before this, leaving all highlights unchanged.
        for (int i = 0, n = m_MeasurementUnitList.Length; i < n; i++)
        {
            m_MeasurementUnitList[i].Unclick();
        }
        _unit.Clicked();
    }
    
    public void HighlightMeasurementUnit(int _index)
    {
        for (int i = 0, n = m_MeasurementUnitList.Length; i < n; i++)
        {
            m_MeasurementUnitList[i].Unclick();
        }
        // _index must lie within the list, because it is not checked.
        m_MeasurementUnitList[_index].Clicked();
    }

    public void RecieveBodyData(string _data)
    {
        m_WaitingMessage.SetActive(false);
        m_BtnExpand.GetComponent<Button>().interactable = true;
        m_BtnExpandArea.interactable = true;
    }

    public void GetBodyDataInClient(string _data)
    {
        m_WaitingMessage.SetActive(false);
        m_BtnExpand.GetComponent<Button>().interactable = true;
        m_BtnExpandArea.interactable = true;
    }

    public void Open()
    {
        gameObject.SetActive(true);
        m_ClothsetUI.SetActive(false);
        m_ScanSceneBG.gameObject.SetActive(true);
        m_BtnClose.SetActive(true);
        m_veiwOnlyFlag = false;
    }

    public void ReScan()
    {
        m_CameraSceneBG.SetActive(true);

        // Plays the scan flow's entry clip on layer 0, clears the loaded models and measure lines,
        // and hides this panel and its buttons. It then restarts the scan at its first step.
        UI_ScanFlowControl.Instance.GetComponent<Animator>().Play("CommonPanel_Up_Down_GetIn", 0);

        ObjLoader.Instance.ClearAll();
        ModelMeasureLines.Instance.CloseAll();

        gameObject.SetActive(false);
        m_BtnClose.SetActive(false);
        m_BtnReScan.gameObject.SetActive(false);
        UI_ScanFlowControl.Instance.ReScanStep01();
    }

    public void Close()
    {
        m_CameraSceneBG.SetActive(true);
        m_ClothsetUI.SetActive(true);

        ObjLoader.Instance.ClearAll();
        ModelMeasureLines.Instance.CloseAll();
        if (m_ClothsetUI.GetComponent<UI_MainUIAC>() != null)
        {
            m_ClothsetUI.GetComponent<UI_MainUIAC>().ReturnMainUI();
        }
        gameObject.SetActive(false);
        m_BtnReScan.gameObject.SetActive(false);
        m_BtnClose.SetActive(false);
        // Unlike ReScan, Close shows the clothset UI again and ends with Cancel_Scanning instead
        // of restarting the scan.
        UI_ScanFlowControl.Instance.Cancel_Scanning();
    }

    public void EnableReScanBtn(bool _enable)
    {
        m_BtnReScan.gameObject.SetActive(_enable);
    }

    public void EnableCloseScanDetailScene(bool _enable)
    {
        m_BtnClose.SetActive(_enable);
    }
}
