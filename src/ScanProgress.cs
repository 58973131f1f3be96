/*
 * Runs the body-scan progress panel. StartCD reveals and starts the countdown, ArrowAndPicSync
 * moves an arrow and fills the body picture in proportion to the countdown's m_CurrentTime out of
 * 100, and at 100 or more it plays the finish animation and advances the scan flow. A server
 * completion message is coordinated with the countdown through its m_waitFinish flag, and Reset
 * returns the panel to standby.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScanProgress : MonoBehaviour
{
    public Animator m_AC;
    public UI_CountdownRoller m_cdPart;
    public Image m_BodyCompletePic;
    public Image m_Arrow;
    public Vector3 m_ArrowOriPos;
    public bool m_StartCD;
    public Text m_PercentageText;
    public float m_duration = 1f;
    public Text m_testPercentage;
    public bool m_ServerFinish;

    // Use this for initialization
    void Start()
    {
        // The arrow's starting position is the baseline that ArrowAndPicSync offsets from; the
        // countdown is hidden by alpha while staying active.
        m_ArrowOriPos = m_Arrow.transform.localPosition;
        m_cdPart.GetComponent<CanvasGroup>().alpha = 0f;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ActivateScanStep_01()
    {
       transform.localScale = new Vector3(0.75f, 0.75f);
        m_AC.Play("Scan_progressActivate01");
    }

    public void StartCD()
    {
        Debug.Log("<color=#33FF99ff>StartCD...</color>");
        m_cdPart.gameObject.SetActive(true);
        m_cdPart.GetComponent<CanvasGroup>().alpha = 1f;
        // The picture size set here is the height ArrowAndPicSync scales by, and m_duration is
        // copied after the countdown starts.
        m_BodyCompletePic.rectTransform.sizeDelta = new Vector2(481, 1201);
        m_BodyCompletePic.transform.localPosition = new Vector3(-200, 0);
        m_cdPart.StartCountdown();
        m_duration = m_cdPart.m_duration;
        m_StartCD = true;
        m_Arrow.gameObject.SetActive(true);
        m_PercentageText.gameObject.SetActive(true);
    }

    public void ArrowAndPicSync()
    {
        // Arrow offset is picture height times progress over 100. With the 1201 height from
        // StartCD and m_CurrentTime 50, the arrow tweens to 600.5 above its original position.
        float _y = m_BodyCompletePic.rectTransform.sizeDelta.y * m_cdPart.m_CurrentTime / 100;
        Vector3 _endPos = new Vector3(m_ArrowOriPos.x, m_ArrowOriPos.y + _y);
        m_Arrow.transform.DOLocalMove(_endPos, m_duration, false).SetEase(Ease.OutQuint);
        //根據秒數把背景Fill圖
        float _percentage = m_cdPart.m_CurrentTime / 100;
        float _fromFill = m_BodyCompletePic.fillAmount;
        DOTween.To(() => _fromFill, (float x) => m_BodyCompletePic.fillAmount = x, _percentage, m_cdPart.m_duration).SetEase(Ease.OutQuint);
        if (m_cdPart.m_CurrentTime >= 100)
        {
            m_cdPart.gameObject.SetActive(false);
            m_AC.Play("Scan_progressFinish");
            UI_ScanFlowControl.Instance.NextStep();
            m_Arrow.gameObject.SetActive(false);
        }
    }

    public void FinishByServerMsg()
    {
        m_ServerFinish = true;
        // If the countdown's m_waitFinish flag is not yet set, this only sets it. Otherwise it
        // asks the countdown to finish at once through FinishByMsg.
        if (!m_cdPart.m_waitFinish)
        {
            DebugLog.Instance.Print("計數器還沒結束", DebugLog.PRINT_LEVEL.PRINT);
            m_cdPart.m_waitFinish = true;
        }
        else
        {
            DebugLog.Instance.Print("計數器已經結束", DebugLog.PRINT_LEVEL.PRINT);
            m_cdPart.FinishByMsg();
        }
    }

    public void Reset()
    {
        // Restores standby: empty fill, cleared flags, hidden text, reset countdown, and the
        // countdown hidden by alpha as in Start.
        m_AC.Play("Scan_progressStandby");
        m_BodyCompletePic.fillAmount = 0;
        m_StartCD = false;
        m_ServerFinish = false;
            m_PercentageText.gameObject.SetActive(false);
        m_cdPart.Reset();
        m_cdPart.GetComponent<CanvasGroup>().alpha = 0f;
    }
}
