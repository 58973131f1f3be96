/*
 * Shows the logo and closet UI at start, then has the UI manager close the first closet step.
 * LogoFadeOut fades the logo over 1.5 seconds and deactivates it.
 */
using UnityEngine;
using DG.Tweening;

public class ScenesTool : MonoBehaviour
{
    public GameObject m_LogoScene;
    public GameObject m_LogoContent;
    public GameObject m_Closets_UI;
    public GameObject m_BackHomeBtn;
    public UI_Manager m_UI_Manager;
    // Use this for initialization
    void Start()
    {
        m_LogoScene.SetActive(true);
        m_Closets_UI.SetActive(true);
        m_UI_Manager.CloseClothsetUI_Step1();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void LogoFadeOut()
    {
        m_LogoScene.GetComponent<CanvasGroup>().DOFade(0f, 1.5f).OnComplete(()=> { m_LogoScene.SetActive(false); });
    }


}
