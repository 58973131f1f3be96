/*
 * Keeps a title strip placed relative to a measured title while content scrolls. Start takes the
 * reference point, and DelayStart records the strip's gaps and local position after the first
 * frame's layout. Each Update, unless m_testBool is set, ScrollEffect either pins the strip or
 * lets it follow the measured title. Reset needs DelayStart to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_InstScrollControl : MonoBehaviour {

    public GameObject TitileScrollPart;
    public ScrollRect ContentScrollPart;

    public RectTransform m_SuggestionPoint;
    public RectTransform m_ReferencePoint;
    public Vector2 m_OriPoint;

    public float m_OriGap;
    public float m_OriTitilesGap;

    public Vector2 m_OriContentLocalPos;
    public GameObject m_MeasurementsTitile;
    public float m_distance;

    public Text m_debugText;

    public bool m_testBool;

    void Start () {
        m_OriPoint = m_ReferencePoint.position;
        StartCoroutine(DelayStart());
    }

    IEnumerator DelayStart()
    {
        yield return new WaitForEndOfFrame();

        // Sampled again after the frame so the layout has settled; the value from Start is only
        // used until then.
        m_OriPoint = m_ReferencePoint.position;

        m_OriGap = TitileScrollPart.transform.position.y - m_ReferencePoint.position.y;
        m_OriTitilesGap = m_SuggestionPoint.position.y - m_ReferencePoint.position.y;

        m_OriContentLocalPos = TitileScrollPart.transform.localPosition;
    }

    /// <summary>
    /// Pages單位用，重置（頁面更新時使用）
    /// </summary>
    public void Reset()
    {
        TitileScrollPart.transform.localPosition = m_OriContentLocalPos;
        m_OriPoint = m_ReferencePoint.position;
    }

    void Update ()
    {
        if (m_testBool)
        {
            // 測試模式
        }
        else
        {
            ScrollEffect();
        }
        
    }

    private void ScrollEffect()
    {
        // Positive when the measured title sits below the origin.
        m_distance = m_OriPoint.y - m_MeasurementsTitile.transform.position.y;

        // A distance of exactly 0.01 matches none of the three branches, so the strip stays put.
        if (m_distance > 0.01 && m_ReferencePoint.transform.position.y > m_OriPoint.y)
        {
            // 往下拖曳
            TitileScrollPart.transform.position = new Vector2(TitileScrollPart.transform.position.x, m_OriPoint.y + m_OriGap);
        }
        else if (m_distance < 0.01)
        {
            // 往上拖曳
            if (m_MeasurementsTitile.transform.position.y > m_OriPoint.y + m_OriTitilesGap)
            {
                // Original
                TitileScrollPart.transform.position = new Vector2(TitileScrollPart.transform.position.x, m_OriPoint.y + m_OriTitilesGap + m_OriGap);
            }
            else
            {
                // Otherwise it follows the title: a title at 130 puts the strip at 150. The
                // two-argument Vector3 sets z to 0.
                TitileScrollPart.transform.position = new Vector3(TitileScrollPart.transform.position.x, m_MeasurementsTitile.transform.position.y + m_OriGap);
            }
        }
        else if (m_ReferencePoint.transform.position.y < m_OriPoint.y)
        {
            // 歸0
            TitileScrollPart.transform.position = new Vector2(TitileScrollPart.transform.position.x, m_OriPoint.y + m_OriGap);
        }
    }
}
