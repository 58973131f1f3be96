/*
 * Sizes a grid-laid-out content panel once the grid reports a nonzero minimum width, then scrolls
 * the reference panel to its top-left. Start records the reference panel's size: screen size times
 * the anchor span when anchors are split, otherwise its sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Resize : MonoBehaviour {

    public Vector2 m_Size;
    public RectTransform m_referencePanel;
    public GridLayoutGroup m_GridLayout;
    public bool m_SetupSize = false;
    // Use this for initialization
    void Start () {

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
	void Update () {

        // Runs once, because the resize sets m_SetupSize, and minWidth stays 0 until the layout
        // group has computed its cells.
        if(m_SetupSize == false && m_GridLayout.minWidth != 0)
        {
            Resize_and_ResetPosition();

            Debug.Log("width = " + m_GridLayout.minWidth);
            Debug.Log("height = " + m_GridLayout.minHeight);
        }
	}

    private void Resize_and_ResetPosition()
    {
        m_SetupSize = true;
        m_GridLayout.cellSize = new Vector2(m_referencePanel.rect.width, 400);

        GetComponent<RectTransform>().sizeDelta = new Vector2(m_GridLayout.minWidth, m_GridLayout.minHeight);   
        // Shifts the content by half the extra width, e.g. min width 1200 in a 1000-wide panel
        // gives x = 100.
        GetComponent<RectTransform>().localPosition= new Vector3((m_GridLayout.minWidth - m_Size.x) / 2, 0, 0);


        // Horizontal 0 and vertical 1 place the scroll view at its left and top.
        m_referencePanel.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
        m_referencePanel.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
}
