/*
 * Loads a scene in the background while a bar grows across the screen width. When loading ends,
 * the bar swells to full screen height, and then MainSceneActiveTool.Activate is called.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_SceneLoadAsync : MonoBehaviour
{
    AsyncOperation async;

    public Image m_underline;
    public Image m_loadingImage;
    public Text m_percentage;

    [Header("Value")]
    [Range(0, 1)]
    public float m_duration = 1;

    int m_ScreenWidth;
    int m_ScreenHieght;
    public Ease m_ease;
    public CanvasGroup m_canvas;
    public GameObject m_LogoBG;

    public bool m_PC_Test = false;

    // Use this for initialization
    void Start()
    {
        m_ScreenWidth = Screen.width;
        m_ScreenHieght = Screen.height;

        // The test flag swaps the real screen size for a fixed 1080 by 1920 portrait size.
        if(m_PC_Test)
        {
            m_ScreenWidth = 1080;
            m_ScreenHieght = 1920;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        Reset();
        // Init always loads the scene at build index 1.
        ClickAsync(1);

    }


    public void ClickAsync(int level)
    {
        Reset();
        m_loadingImage.gameObject.SetActive(true);
        StartCoroutine(LoadLevelWithBar(level));
    }

    IEnumerator LoadLevelWithBar(int level)
    {
        async = SceneManager.LoadSceneAsync(level);
        while (!async.isDone)
        {
            // Progress runs from 0 to 1, so with a width of 1080 and progress 0.45 the bar is 486
            // wide and the text reads 45.00%.
            m_underline.rectTransform.sizeDelta = new Vector2(m_ScreenWidth * async.progress, m_underline.rectTransform.sizeDelta.y) ;
            m_percentage.text = (async.progress * 100d).ToString("F") + "%";
            yield return null;
        }

        // Loading can report done before progress reaches 1, so the bar is snapped to full width
        // here.
        m_underline.rectTransform.sizeDelta = new Vector2(m_ScreenWidth , m_underline.rectTransform.sizeDelta.y);
        float _height = 2;
        transform.DOLocalMoveY(0, m_duration);

        // The bar grows from 2 to the screen height.
        DOTween.To(() => _height, y => { _height = y; m_underline.rectTransform.sizeDelta = new Vector2(m_underline.rectTransform.sizeDelta.x, _height); }, m_ScreenHieght, m_duration).SetEase(m_ease).OnComplete(() =>
          {
              DestroyInitScene();
          });
    }

    public void Reset()
    {
        m_loadingImage.rectTransform.sizeDelta = new Vector2(0, m_loadingImage.rectTransform.sizeDelta.y);
    }

    public void DestroyInitScene()
    {
        SingletonMonoBehaviour<MainSceneActiveTool>.Instance.Activate();
    }
}
