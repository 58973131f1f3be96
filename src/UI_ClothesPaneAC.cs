/*
 * Tweens two clothes content panels in and out with DOTween fades and horizontal slides, then
 * hands back to UI_Manager. Start records each panel's resting position. Entering slides a panel
 * from an offset x back to rest, leaving slides it from rest to that offset, and both keep the
 * resting y.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UI_ClothesPaneAC : MonoBehaviour {

	public UI_Manager m_Manager;

	public GameObject m_ContentPanel_01;
	public GameObject m_ContentPanel_02;
	public GameObject m_TabBar;

	public Vector3 _posVector1;
	public Vector3 _posVector2;

	public Vector3 _oriVector1;
	public Vector3 _oriVector2;

	public Ease m_easeMothod;

	public GameObject m_OpenClothsetBtn;
	public GameObject m_BackHomeBtn;

	public float m_duration = 1f;

	// Use this for initialization
	void Start () {
		_oriVector1 = m_ContentPanel_01.transform.localPosition;
		_oriVector2 = m_ContentPanel_02.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void InAnimeStep1()
	{
		// Only this step resets, and it resets both panels. It must therefore run before
		// InAnimeStep2 if panel 2 is to start hidden and at rest.
		RestAnimeState ();

		m_ContentPanel_01.GetComponent<CanvasGroup>().DOFade(1, m_duration);
		// From() makes the tween start at the offset and end at the panel's current position,
		// which RestAnimeState has just set.
		m_ContentPanel_01.transform.DOLocalMove (new Vector3(_posVector1.x, _oriVector1.y), m_duration, false).From ().SetEase(m_easeMothod);
	}
	public void InAnimeStep2()
	{
		m_ContentPanel_02.GetComponent<CanvasGroup>().DOFade(1, m_duration);
		m_ContentPanel_02.transform.DOLocalMove (new Vector3(_posVector2.x, _oriVector2.y), m_duration, false).From ().SetEase(m_easeMothod).OnComplete(delegate (){
			m_Manager.m_FakeAnimeBtn.SetActive(false);
		});
	}
		
	public void OutAnimeStep1()
	{
		m_ContentPanel_01.GetComponent<CanvasGroup>().DOFade(0, m_duration);
		m_ContentPanel_01.transform.DOLocalMove (new Vector3(_posVector1.x, _oriVector1.y), m_duration, false).SetEase(m_easeMothod);
	}
	public void OutAnimeStep2()
	{
		m_ContentPanel_02.GetComponent<CanvasGroup>().DOFade(0, m_duration);
		m_ContentPanel_02.transform.DOLocalMove (new Vector3(_posVector2.x, _oriVector2.y), m_duration, false).SetEase(m_easeMothod);
	}

	public void OutAnimeStep3()
	{
		m_Manager.m_FakeAnimeBtn.SetActive (false);
		m_Manager.CloseClothsetUI_Step2 ();
	}

	public void RestAnimeState()
	{
		// Uses the positions captured in Start, so calling this before Start moves both panels to
		// the origin.
		m_ContentPanel_01.GetComponent<CanvasGroup> ().alpha = 0;
		m_ContentPanel_02.GetComponent<CanvasGroup> ().alpha = 0;
		m_ContentPanel_01.GetComponent<ScrollRect> ().horizontalNormalizedPosition = 0;
		m_ContentPanel_02.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;

		m_ContentPanel_01.transform.localPosition = _oriVector1;
		m_ContentPanel_02.transform.localPosition = _oriVector2;
	}
}
