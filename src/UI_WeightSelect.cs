/*
 * Turns a horizontal ScrollRect drag into a rotating dial of 101 ticks and reads the picked value
 * from the tick nearest to the dial's zero angle. Init must run first: it builds the ticks under
 * m_WeightRoot, tick i turned by -i*m_gap degrees, and sets m_bInit. Each frame Update measures
 * every tick's angular distance from the root's rotation, fades and scales the labels, lets Aim
 * write the closest tick's name into m_CenterNum, and then OnValueChange turns the root by how far
 * the scroll content moved. When a drag ends, WaitLerp waits 1.5 s, stops the ScrollRect and snaps
 * the root onto the nearest tick. A new drag cancels that pending snap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UI_WeightSelect : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public GameObject m_WeightRoot;
    public UI_CardUnit m_weightUnit_1;
    public UI_CardUnit m_weightUnit_5;
    public Text m_CenterNum;

    public UI_CardUnit[] m_btns;
    /// <summary>
    /// Angular distance of each tick from the root rotation. Update refills it every frame and Aim
    /// reads it.
    /// </summary>
    public float[] m_distances;
    public int m_minBtnIndex;

    [Range(1,5)]
    public float m_gap;

    public float m_RotSpeed = 1;

    public ScrollRect m_ScrollRect;

    public GameObject m_ScrollRectArea;
    public float m_deltaX;
    public float m_currX;

    public DG.Tweening.Ease m_easeMothod;

    public bool m_bValueChanging;
    Coroutine m_Coroutine;

    public bool m_bInit = false;
    // Value of tick 0 (UI_HeightSelect starts elsewhere).
    public int m_startData = 30;

	void Start ()
    {
	}

    void Update ()
    {
        // m_btns and m_distances are only built by Init, so nothing runs before it.
        if (m_bInit == false) return;

        float currZ = m_WeightRoot.transform.localEulerAngles.z;

        float dist;
        for (int i = 0; i < m_btns.Length; i++)
        {
            // Unity reports tick i>0 as 360 - i*m_gap, so this equals |i*m_gap - currZ|. With
            // m_gap 2 and a root at 20°, tick 10 gets distance 0.
            if (i > 0)
                dist = Mathf.Abs(360 - m_btns[i].transform.localEulerAngles.z - currZ);
            else
                dist = Mathf.Abs(m_btns[i].transform.localEulerAngles.z - currZ);

            // Past 70° the ticks fade linearly, e.g. 80° gives alpha 1 - 80/90 ≈ 0.11. Closer
            // ticks stay fully opaque.
            if (dist > 70)
                m_btns[i].GetComponent<CanvasGroup>().alpha = 1f - (dist / 90f);
            else
                m_btns[i].GetComponent<CanvasGroup>().alpha = 1;

            // Only every tenth tick has a visible label. Its scale is 1.3 - dist/90, so 0° gives
            // 1.3 and 27° gives 1.0.
            if (i % 10 == 0)
            {
                float scaleValue = 1f - (dist / 90f) + 0.3f;
                m_btns[i].GetComponentInChildren<Text>().transform.DOScale(scaleValue, 0.1f);
            }
            
            m_distances[i] = dist;
        }

        // Aim runs on the rotation from the start of the frame, so this frame's drag shows in the
        // center number one frame later.
        Aim();

        OnValueChange();
    }

    public void Init()
    {
        // Sets the baseline so the first OnValueChange gets a delta of 0 rather than a jump.
        m_currX = m_ScrollRectArea.transform.localPosition.x;

        int startData = m_startData;

        // 101 ticks cover m_startData through m_startData+100, e.g. 30..130.
        m_btns = new UI_CardUnit[101];
        m_distances = new float[101];

        for (int i = 0; i < 101; i++)
        {
            // Every fifth tick uses the larger unit; of those, only multiples of ten show a
            // number.
            if (i % 5 == 0)
            {
                var item = Instantiate(m_weightUnit_5);

                // The name carries the value. Aim copies it to m_CenterNum and GetValue parses it,
                // so it has to stay numeric.
                item.name = (startData + i).ToString();
                // Assigning transform.parent keeps the world transform, so local position, scale
                // and size are copied from the template afterwards.
                item.transform.parent = m_WeightRoot.transform;
                item.transform.localPosition = m_weightUnit_5.transform.localPosition;
                item.gameObject.SetActive(true);
                item.transform.localScale = new Vector3(1, 1, 1);
                item.GetComponent<RectTransform>().sizeDelta = m_weightUnit_5.GetComponent<RectTransform>().sizeDelta;

                if (i % 10 == 0)
                {
                    item.GetComponentInChildren<Text>().text = (startData + i).ToString();
                }
                else
                {
                    item.GetComponentInChildren<Text>().gameObject.SetActive(false);
                }

                item.transform.localEulerAngles = new Vector3(0, 0, -i * m_gap);
                m_btns[i] = item;
            }
            else
            {
                var item = Instantiate(m_weightUnit_1);

                item.name = (startData + i).ToString();
                item.transform.parent = m_WeightRoot.transform;
                item.transform.localPosition = m_weightUnit_1.transform.localPosition;
                item.gameObject.SetActive(true);
                item.transform.localScale = new Vector3(1, 1, 1);
                item.GetComponent<RectTransform>().sizeDelta = m_weightUnit_1.GetComponent<RectTransform>().sizeDelta;
                item.transform.localEulerAngles = new Vector3(0, 0, -i * m_gap);
                m_btns[i] = item;
            }
        }


        m_bInit = true;
    }

    public void OnValueChange()
    {
        m_bValueChanging = true;

        // Previous x minus current x: content moving from x 100 to 90 gives +10 and turns the root
        // +10*m_RotSpeed degrees.
        m_deltaX = m_currX - m_ScrollRectArea.transform.localPosition.x;
        if (m_deltaX == 0)
            m_bValueChanging = false;

        m_currX = m_ScrollRectArea.transform.localPosition.x;
        // Stops a backward turn that would drop below 0°, e.g. z 3 with a delta of -5.
        if (m_deltaX < 0)
        {
            // deltaX 負時小於 0 就不轉了
            if (m_WeightRoot.transform.localEulerAngles.z + (m_deltaX * m_RotSpeed) < 0)
            {
                m_bValueChanging = false;
                return;
            }
        }

        m_WeightRoot.transform.Rotate(0, 0, m_deltaX * m_RotSpeed);

        if (m_WeightRoot.transform.localEulerAngles.z <= -5)
        {
            m_WeightRoot.transform.localEulerAngles = new Vector3(0, 0, -5);
            m_bValueChanging = false;
        }
        else if (m_WeightRoot.transform.localEulerAngles.z > 355)
        {
            m_WeightRoot.transform.localEulerAngles = new Vector3(0, 0, 355);
            m_bValueChanging = false;
        }
        else if (m_WeightRoot.transform.localEulerAngles.z > 265 && m_deltaX > 0)
        {
            m_WeightRoot.transform.localEulerAngles = new Vector3(0, 0, 265);
            m_bValueChanging = false;
        }
    }

    public int GetValue()
    {
        // Needs Aim to have written a tick name first; int.Parse throws on non-numeric text.
        return int.Parse(m_CenterNum.text);
    }

    public void Aim()
    {
        // On a tie the loop keeps the last matching index.
        float closest = Mathf.Min(m_distances);

        for (int i = 0; i < m_btns.Length; i++)
        {
            if (closest == m_distances[i])
            {
                m_minBtnIndex = i;
            }
        }

        m_CenterNum.text = m_btns[m_minBtnIndex].name;
    }

    void LerpTo()
    {
        float zWeight = 0;
        
        if (m_minBtnIndex > 0)
        {
            // 360 minus the tick's reported angle equals i*m_gap, which is the root rotation that
            // puts the tick at zero. Tick 0 needs 0.
            zWeight = 360 - m_btns[m_minBtnIndex].transform.localEulerAngles.z;
        }

        Vector3 targetVect = new Vector3(0, 0, zWeight);

        // RotateMode.Fast takes the shortest way round.
        m_WeightRoot.transform.DORotate(targetVect, 0.2f, RotateMode.Fast).SetEase(m_easeMothod);
        m_bValueChanging = false;
    }

    public void SetTo(int weight)
    {
        float zWeight = 0;

        // Values below m_startData fall back to tick 0. weight - m_startData has to stay within
        // 0..100 to index m_btns.
        if (weight >= m_startData)
        {
            zWeight = 360 - m_btns[weight - m_startData].transform.localEulerAngles.z;
        }

        Vector3 targetVect = new Vector3(0, 0, zWeight);

        m_WeightRoot.transform.DORotate(targetVect, 0.2f, RotateMode.Fast).SetEase(m_easeMothod);
        m_bValueChanging = false;
    }

    #region Drag

    IEnumerator WaitLerp()
    {
        yield return new WaitForSeconds(1.5f);

        // Resyncs the baseline so the next OnValueChange does not count the inertia from the wait
        // as a turn.
        m_currX = m_ScrollRectArea.transform.localPosition.x;

        // Clears the leftover scroll velocity so the content does not keep turning the dial after
        // the snap.
        m_ScrollRect.StopMovement();

        LerpTo();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The handle is kept so OnDrag can cancel a pending snap.
        m_Coroutine = StartCoroutine(WaitLerp());
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_Coroutine != null)
            StopCoroutine(m_Coroutine);

        // This component takes the drag events itself, so it passes them on to the ScrollRect,
        // whose content movement drives the rotation.
        m_ScrollRect.OnDrag(eventData);
    }

    #endregion

}
