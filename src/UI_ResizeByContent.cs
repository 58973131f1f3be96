/*
 * Records the reference panel's size in m_Size at start. For each axis with split anchors it is
 * screen size times the anchor span (0.1 to 0.9 on a 1080-wide screen gives 864), otherwise its
 * sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ResizeByContent : MonoBehaviour
{
    public Vector2 m_Size;
    public RectTransform m_referencePanel;
    public GridLayoutGroup m_GridLayout;

    // Use this for initialization
    void Start()
    {
        if (m_referencePanel.anchorMin.x != m_referencePanel.anchorMax.x)
        {
            m_Size.x = Screen.width * (m_referencePanel.anchorMax.x - m_referencePanel.anchorMin.x);
        }
        else
        {
            m_Size.x = m_referencePanel.sizeDelta.x;
        }

        if (m_referencePanel.anchorMin.y != m_referencePanel.anchorMax.y)
        {
            m_Size.y = Screen.height * (m_referencePanel.anchorMax.y - m_referencePanel.anchorMin.y);
        }
        else
        {
            m_Size.y = m_referencePanel.sizeDelta.y;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
