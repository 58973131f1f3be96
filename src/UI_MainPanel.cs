/*
 * Switches the main screen between the single card m_card_0 and the ProfileCardsPanel. Each switch
 * fades the chosen view in over 0.6 seconds and zeroes the other view's alpha. The plain variants
 * also hide MainControl's loading panel unless ErrorPanel is showing an error, while the Auth
 * variants leave that panel alone. All four variants hide m_loadingImage.
 */
using UnityEngine;
using DG.Tweening;


public class UI_MainPanel : SingletonMonoBehaviour<UI_MainPanel> 
{
	public DregSnapperTofu2 ProfileCardsPanel;
	public UI_ProfileCardUnit m_card_0;
	public UI_ProfileCardUnit m_card_1;
	public UI_ProfileCardUnit m_card_2;

	public CanvasGroup m_CanvasGroup;
	public GameObject m_loadingImage;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void NoviceCards()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("初次使用本軟體，沒有找到任何歷史掃描資料");
		ProfileCardsPanel.gameObject.SetActive(false);
		m_card_0.gameObject.SetActive(true);
		m_card_0.GetComponent<CanvasGroup>().DOFade(1f, 0.6f);
		ProfileCardsPanel.GetComponent<CanvasGroup>().alpha = 0f;

		// Keeps MainControl's loading panel up while ErrorPanel reports an error, so the card
		// switch does not reveal the screen behind it.
		if(SingletonMonoBehaviour<ErrorPanel>.Instance.m_errShow == false)
		{
			SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
		}
		m_loadingImage.SetActive(false);
	}

	public void NormalCards()
	{
		ProfileCardsPanel.gameObject.SetActive(true);
		ProfileCardsPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.6f);
		m_card_0.GetComponent<CanvasGroup>().alpha = 0f;
		m_card_0.gameObject.SetActive(false);

		if(SingletonMonoBehaviour<ErrorPanel>.Instance.m_errShow == false)
		{
			SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
		}
		m_loadingImage.SetActive(false);


	}

	public void AuthNoviceCards()
	{

		SingletonMonoBehaviour<DebugLog>.Instance.Print("初次使用本軟體，沒有找到任何歷史掃描資料");
		ProfileCardsPanel.gameObject.SetActive(false);
		m_card_0.gameObject.SetActive(true);
		m_card_0.GetComponent<CanvasGroup>().DOFade(1f, 0.6f);
		ProfileCardsPanel.GetComponent<CanvasGroup>().alpha = 0f;

		m_loadingImage.SetActive(false);
	}
	
	public void AuthNormalCards()
	{
		ProfileCardsPanel.gameObject.SetActive(true);
		ProfileCardsPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.6f);
		m_card_0.GetComponent<CanvasGroup>().alpha = 0f;
		m_card_0.gameObject.SetActive(false);
		
		m_loadingImage.SetActive(false);
		
		
	}

	/// <summary>
	/// Forwards a success or failure result to m_card_1 only.
	/// </summary>
	public void ClickCards301CB()
	{
		m_card_1.CheckLastModel();
	}

	public void ClickCards301FailCB()
	{
		m_card_1.UpdateFail();
	}

	/// <summary>
	/// Hides both views and zeroes their alpha, so the next card call fades in from fully
	/// transparent.
	/// </summary>
	public void Reset()
	{

		ProfileCardsPanel.GetComponent<CanvasGroup>().alpha = 0f;
		m_card_0.GetComponent<CanvasGroup>().alpha = 0f;
		ProfileCardsPanel.gameObject.SetActive(false);
		m_card_0.gameObject.SetActive(false);
	}

}
