/*
 * Runs a centering carousel over the UI_CardUnit children. Each frame it measures every card's
 * horizontal world distance to m_Center, scales each card by that distance and finds the closest
 * card. When not dragging, it eases m_ScrollPanel toward the anchored x that puts that card at the
 * center. StartDrag and EndDrag must be wired to the drag events to pause and resume the easing.
 */
using UnityEngine;
using DG.Tweening;

public class DregSnapperTofu2 : MonoBehaviour
{
	public RectTransform m_ScrollPanel;
	public RectTransform m_Center;
	public UI_CardUnit[] m_btns;
	public float[] m_distances;
	public int m_minBtnIndex;

	private bool m_Draging;

	public float m_buttDistance;
	public int m_buttDistanceToCenter;

	[Range(0, 100)]
	public float m_speed;
    public bool m_bInit;


    // Start is called before the first frame update
    void Start()
	{
        m_btns = GetComponentsInChildren<UI_CardUnit>();
        m_distances = new float[m_btns.Length];

        // Spacing is taken from the first two cards, so at least two cards must exist and they are
        // assumed evenly spaced. The distance from card 1 to the center is truncated to int and is
        // where scaling bottoms out.
        m_buttDistance = Mathf.Abs(m_btns[0].GetComponent<RectTransform>().anchoredPosition.x - m_btns[1].GetComponent<RectTransform>().anchoredPosition.x);
        m_buttDistanceToCenter = (int)Mathf.Abs(m_Center.transform.position.x - m_btns[1].transform.position.x);
	}

	// Update is called once per frame
	void Update()
	{
		for (int i = 0; i < m_btns.Length; i++)
		{
			m_distances[i] = Mathf.Abs(m_Center.transform.position.x - m_btns[i].transform.position.x);
			ScaleImage(m_distances[i], m_btns[i].gameObject);
		}

		float minDistance = Mathf.Min(m_distances);

		for (int i = 0; i < m_btns.Length; i++)
		{
			// On equal distances the last matching index wins.
			if (minDistance == m_distances[i])
			{
				m_minBtnIndex = i;
			}
		}

		if (!m_Draging)
		{
			// The target x is -index*spacing; for example, index 3 with spacing 200 gives -600.
			// Lerp by deltaTime*m_speed covers a fraction of the remaining gap each frame, so the
			// panel approaches the target asymptotically.
			LerpToBtn((int)(m_minBtnIndex * -m_buttDistance));
		}
	}

    private void LerpToBtn(int _position)
    {
        float newX = Mathf.Lerp(m_ScrollPanel.anchoredPosition.x, _position, Time.deltaTime * m_speed);
        Vector2 newPostion = new Vector2(newX, m_ScrollPanel.anchoredPosition.y);

        m_ScrollPanel.anchoredPosition = newPostion;
        
    }

    private void ScaleImage(float _distances, GameObject _btn)
    {
        if (_distances >= m_buttDistanceToCenter)
        {
            _btn.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

            return;
        }
        // Scale falls linearly from 1 at the center to 0.85 at m_buttDistanceToCenter, so half
        // that distance gives 0.925. Near cards tween over 0.1 s, while far cards jump straight to
        // 0.85.
        float scale = (1f - _distances / m_buttDistanceToCenter) * 0.15f + 0.85f;

        _btn.transform.DOScale(scale, 0.1f);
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
