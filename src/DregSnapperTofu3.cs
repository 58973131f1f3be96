/*
 * Snaps a strip of child cards so that the card nearest m_Center settles there, and shrinks each
 * card by its distance from that marker. Init collects every UI_CardUnit under this object and
 * measures the spacing from the first two cards. Each frame, Update then measures each card's
 * world distance to the center, scales the card and finds the nearest one. Unless StartDrag has
 * been called without a matching EndDrag, it also eases m_ScrollPanel toward that card's slot.
 * SetTo jumps to a slot without easing, and Reset stops Update until Init runs again.
 */
using UnityEngine;
using DG.Tweening;
using MaterialUI;

public class DregSnapperTofu3 : MonoBehaviour
{
    public RectTransform m_ScrollPanel;

    public RectTransform m_Center;

    public DIRECTION m_Dir;

    public UI_CardUnit[] m_btns;
    public float[] m_distances;
    public int m_minBtnIndex;

    private bool m_Draging = false;

    public float m_buttDistance;
    public int m_buttDistanceToCenter;

    public float m_BtnScaleDown = 0.85f;

    [Range(0, 100)]
    public float m_speed;

    public bool m_ScaleEnable = true;

    public bool m_AutoInit = true;

    public bool m_bInit = false;

    // Use this for initialization
    void Start()
    {
        if (m_AutoInit)
        {
            Init();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_bInit)
        {
            return;
        }

        for (int i = 0; i < m_btns.Length; i++)
        {
            if (m_Dir == DIRECTION.HORIZONTAL)
            {
                m_distances[i] = Mathf.Abs(m_Center.transform.position.x - m_btns[i].transform.position.x);
            }
            else if (m_Dir == DIRECTION.VERTICAL)
            {
                m_distances[i] = Mathf.Abs(m_Center.transform.position.y - m_btns[i].transform.position.y);
            }

            if (m_ScaleEnable) {
                ScaleImage(m_distances[i], m_btns[i].gameObject);
            }
        }

        // If two distances tie exactly, the later index wins, because the loop keeps overwriting
        // m_minBtnIndex.
        float _minDistance = Mathf.Min(m_distances);

        for (int i = 0; i < m_btns.Length; i++)
        {
            if (_minDistance == m_distances[i])
            {
                m_minBtnIndex = i;
            }
        }

        if (!m_Draging)
        {
            // Card i rests at the center when the panel sits at -i times the gap. For example, gap
            // 300 and nearest card 2 give a target of -600. The product is truncated toward zero,
            // so 2 * -150.6 becomes -301.
            LerpToBtn((int)(m_minBtnIndex * -m_buttDistance));
        }
    }

    public void Init()
    {
        enabled = true;

        m_btns = GetComponentsInChildren<UI_CardUnit>();
        m_distances = new float[m_btns.Length];
        if (m_Dir == DIRECTION.HORIZONTAL)
        {
            // Index 1 is read, so at least two UI_CardUnit children are needed. Only the first two
            // cards are measured, and every other gap is taken to match theirs.
            m_buttDistance = Mathf.Abs(m_btns[0].GetComponent<RectTransform>().anchoredPosition.x - m_btns[1].GetComponent<RectTransform>().anchoredPosition.x);
        }
        else if (m_Dir == DIRECTION.VERTICAL)
        {
            m_buttDistance = Mathf.Abs(m_btns[0].GetComponent<RectTransform>().anchoredPosition.y - m_btns[1].GetComponent<RectTransform>().anchoredPosition.y);
        }

        m_buttDistanceToCenter = (int)m_buttDistance;

        m_bInit = true;

    }

    public void Reset()
    {
        m_bInit = false;
    }

    void LerpToBtn(int _position)
    {
        Vector2 _newPosition;
        if (m_Dir == DIRECTION.HORIZONTAL)
        {
            // Each frame covers the fraction deltaTime * m_speed of the remaining gap. For
            // example, 0.016 * 10 moves the panel 16% closer, so it approaches the target with no
            // fixed end time.
            float newX = Mathf.Lerp(m_ScrollPanel.anchoredPosition.x, _position, Time.deltaTime * m_speed);
            _newPosition = new Vector2(newX, m_ScrollPanel.anchoredPosition.y);
        }
        else
        {
            float newY = Mathf.Lerp(m_ScrollPanel.anchoredPosition.y, _position, Time.deltaTime * m_speed);
            _newPosition = new Vector2(m_ScrollPanel.anchoredPosition.x, newY);
        }

        m_ScrollPanel.anchoredPosition = _newPosition;

    }

    public void SetTo(int _index)
    {
        Vector2 _newPosition;
        int _position = (int)(_index * -m_buttDistance);
        if (m_Dir == DIRECTION.HORIZONTAL)
        {
            _newPosition = new Vector2(_position, m_ScrollPanel.anchoredPosition.y);
        }
        else
        {
            _newPosition = new Vector2(m_ScrollPanel.anchoredPosition.x, _position);
        }

        m_ScrollPanel.anchoredPosition = _newPosition;
    }

    private void ScaleImage(float _distances, GameObject _btn)
    {
        if (_distances >= m_buttDistanceToCenter)
        {
            _btn.transform.localScale = new Vector3(m_BtnScaleDown, m_BtnScaleDown, m_BtnScaleDown);
        }
        else
        {
            // The scale falls linearly from 1 at the center to m_BtnScaleDown at the integer
            // threshold. For example, threshold 300, scale-down 0.85 and distance 150 give (1 -
            // 0.5) * 0.15 + 0.85 = 0.925. A threshold of 0 always takes the first branch, so this
            // division never runs with zero.
            float _percentage = (1 - (_distances / m_buttDistanceToCenter)) * (1 - m_BtnScaleDown) + m_BtnScaleDown;
            _btn.transform.DOScale(_percentage, 0.1f);
        }
    }

    public void StartDrag()
    {
        m_Draging = true;
    }

    public void EndDrag()
    {
        m_Draging = false;
    }
}
