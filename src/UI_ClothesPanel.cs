/*
 * Sizes two horizontal clothes scroll areas from their item counts and switches which content
 * panel is shown, playing a close animation on the panel that leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ClothesPanel : UI_Base {

    public int m_currIndex = 0;

    public ScrollRect m_ScrollRect_01;
    public ScrollRect m_ScrollRect_02;

    public GameObject m_ContentPanel_01;
    public GameObject m_ContentPanel_02;

    public int m_UpClothesCount = 5;
    public int m_DownClothesCount = 5;

    // Use this for initialization
    void Start()
    {
        Debug.Log("Resize!");
        Resize();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Resize()
    {
        if (m_ScrollRect_01)
        {
            // Width is 40 plus 700 per item, made of 600 plus 100. For example, 5 tops give 40 +
            // 3500 = 3540. The checks skip any panel whose ScrollRect is not assigned.
            m_ContentPanel_01.GetComponent<RectTransform>().sizeDelta = new Vector2(40 + (m_UpClothesCount * (600 + 100)), m_ContentPanel_01.GetComponent<RectTransform>().sizeDelta.y);
            m_ScrollRect_01.horizontalNormalizedPosition = 0;
        }
        if (m_ScrollRect_02)
        {
            // The second panel adds 10 for each gap between items, so 5 items give 40 + 3500 + 40
            // = 3580.
            m_ContentPanel_02.GetComponent<RectTransform>().sizeDelta = new Vector2(40 + (m_DownClothesCount * (600 + 100)) + (10 * (m_DownClothesCount - 1)), m_ContentPanel_02.GetComponent<RectTransform>().sizeDelta.y);
            m_ScrollRect_02.horizontalNormalizedPosition = 0;
        }
    }


    public void SwitchPanel(int _index)
    {
        // Acts only when the requested index differs from the current one; any index other than 0
        // or 1 does nothing.
        if (_index == 0)
        {
            if (m_currIndex == 1)
            {
                m_ContentPanel_02.GetComponent<Animator>().enabled = true;
                m_ContentPanel_02.GetComponent<Animator>().Play("Sub_ClosePanel", 0, 0f);

                m_ContentPanel_01.GetComponent<Animator>().enabled = true;
                m_ContentPanel_01.SetActive(true);
                m_currIndex = 0;
                m_ScrollRect_01.content = m_ContentPanel_01.GetComponent<RectTransform>();
                m_ScrollRect_01.horizontalNormalizedPosition = 0;
            }            
        }
        else if (_index == 1)
        {
            if (m_currIndex == 0)
            {
                m_ContentPanel_01.GetComponent<Animator>().enabled = true;
                m_ContentPanel_01.GetComponent<Animator>().Play("Sub_ClosePanel", 0, 0f);

                m_ContentPanel_02.GetComponent<Animator>().enabled = true;
                m_ContentPanel_02.SetActive(true);
                m_currIndex = 1;
                // Both directions retarget m_ScrollRect_01 and reset it to its left edge, so the
                // incoming panel is the content that scroll rect moves.
                m_ScrollRect_01.content = m_ContentPanel_02.GetComponent<RectTransform>();
                m_ScrollRect_01.horizontalNormalizedPosition = 0;
            }            
        }
    }
}
