/*
 * Snaps a ScrollRect to evenly spaced item positions in normalized scroll space. OnEndDrag targets
 * the nearest item and SnapToClickItem targets a given index. Each one sets the start, end and
 * duration, resets the timer and raises m_SnapFlag. Update then advances the timer by real elapsed
 * time, shapes it through curve and writes the interpolated value to the horizontal or vertical
 * position until the timer reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class DragSnapperTofu : MonoBehaviour
{
    public ScrollRect scrollRect;
    public SnapDirection direction;
    public int itemCount;
    public GameObject m_Content;
    public float scrollRectPosition;
    public float m_currStartPos;
    public float m_currEndPos;
    public bool m_SnapFlag;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public float speed = 0.2f;
    private float m_lastInterval = 0;
    private float m_deltaTime;
    private float m_duration;
    private float timer;
    public int m_target;
    private void Awake()
    {
    }
    // Update is called once per frame
    void Update()
    {

            // scrollRectPosition always mirrors the horizontal position, even when direction is
            // vertical.
            scrollRectPosition = scrollRect.horizontalNormalizedPosition;
            // Measured with realtimeSinceStartup, so snapping ignores Time.timeScale.
            // m_lastInterval is refreshed at the end of every frame.
            m_deltaTime = Time.realtimeSinceStartup - m_lastInterval;
            if (m_SnapFlag)
            {
                // timer is normalized progress clamped to 1. When start equals end, m_duration is
                // 0, the division gives infinity and the snap completes in one frame.
                timer = Mathf.Min(1f, timer + m_deltaTime / m_duration);
                float t = curve.Evaluate(timer);
                float position = Mathf.Lerp(m_currStartPos, m_currEndPos, t);
                if (direction == SnapDirection.Horizontal)
                {
                    scrollRect.horizontalNormalizedPosition = position;
                }
                else
                {
                    scrollRect.verticalNormalizedPosition = position;
                }
                if (timer >= 1)
                {
                    m_SnapFlag = false;
                }
            }
            else
            {
                m_SnapFlag = false;
            }

            m_lastInterval = Time.realtimeSinceStartup;

    }
    public void OnEndDrag()
    {
        m_SnapFlag = true;
        m_currStartPos = (direction == SnapDirection.Horizontal) ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition;
        // Items are spread evenly over 0..1, so item i sits at i/(itemCount-1). For example,
        // itemCount 5 gives a spacing of 0.25, and a release at 0.6 rounds 2.4 to target 2 with
        // end 0.5. itemCount must be at least 2.
        float itemPixel = 1f / (itemCount - 1);
        m_target = Mathf.RoundToInt(m_currStartPos / itemPixel);
        m_currEndPos = itemPixel * m_target;
        // speed is normalized distance per second, so moving 0.1 at speed 0.2 takes 0.5 s.
        m_duration = Mathf.Abs((m_currEndPos - m_currStartPos) / speed);
        timer = 0;

    }

    public void SnapToClickItem(int _target)
    {

        m_SnapFlag = true;
        m_currStartPos = (direction == SnapDirection.Horizontal) ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition;
        float itemPixel = 1f / (itemCount - 1);
        // The index is used as given, without clamping to the item range.
        m_target = _target;
        m_currEndPos = itemPixel * _target;
        m_duration = Mathf.Abs((m_currEndPos - m_currStartPos) / speed);
        timer = 0;

    }
}
