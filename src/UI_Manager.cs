using UnityEngine;
using System.Collections;

/// <summary>
/// Closet UI control: the closing steps played through UI_ClothesPaneAC, the view buttons, and the
/// way into the body detail view.
/// </summary>
public class UI_Manager : SingletonMonoBehaviour<UI_Manager>
{
	// Blocks input while the closet panels animate.
	public GameObject m_FakeAnimeBtn;
	public UI_ClothesPaneAC m_ClothesPaneAC;
	public UI_ClothesPanel m_ClothesPanel;

	/// <summary>
	/// Slides the two closet panels out one after the other; OutAnimeStep3 then calls
	/// CloseClothsetUI_Step2.
	/// </summary>
	public void CloseClothsetUI_Step1()
	{
		m_FakeAnimeBtn.SetActive(true);
		StartCoroutine(CloseSteps());
	}

	IEnumerator CloseSteps()
	{
		// One frame first, so the panels have stored their rest positions (UI_ClothesPaneAC.Start).
		yield return null;
		m_ClothesPaneAC.OutAnimeStep1();
		yield return new WaitForSeconds(m_ClothesPaneAC.m_duration);
		m_ClothesPaneAC.OutAnimeStep2();
		yield return new WaitForSeconds(m_ClothesPaneAC.m_duration);
		m_ClothesPaneAC.OutAnimeStep3();
	}

	/// <summary>
	/// The closet is closed: it is hidden and its open button shows instead of the back-home one.
	/// </summary>
	public void CloseClothsetUI_Step2()
	{
		m_ClothesPaneAC.gameObject.SetActive(false);
		m_ClothesPaneAC.m_OpenClothsetBtn.SetActive(true);
		m_ClothesPaneAC.m_BackHomeBtn.SetActive(false);
	}

	/// <summary>
	/// Shows the view's panel and sets the other view buttons back.
	/// </summary>
	public void SwitchView(CLOSET_VIEW _view)
	{
		foreach (UI_ViewBtn _btn in FindObjectsOfType<UI_ViewBtn>())
		{
			if (_btn.m_viewType != _view)
			{
				_btn.Disable();
			}
		}
		m_ClothesPanel.SwitchPanel((int)_view);
	}

	public void OpenBodyDetaileScen()
	{
		SingletonMonoBehaviour<MainControl>.Instance.OpenBodyDetaileScen();
	}
}
