/*
 * Plays the startup intro. Start captures the screen size, then a coroutine stretches an underline
 * image to full width and tweens its height from 2 up to the screen height. Login checking on the
 * MainControl of the same GameObject begins as soon as the tweens are launched, without waiting
 * for them. When the height tween ends, Activate fades out and hides the start background, hides
 * the logo and reports the cold-start time to analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;

public class MainSceneActiveTool: SingletonMonoBehaviour<MainSceneActiveTool>  
{
	public GameObject m_MainCanvas;
	public Image m_ActivateBG;
	public Image m_underline;
	public GameObject m_LogoGameObj;		//這個物件要藏起來
	private int m_ScreenWidth;
	private int m_ScreenHieght;
	public bool m_PC_Test;
	public Ease m_ease;
	public Text m_Screen_height;
	public GoogleAnalyticsV3 googleAnalytics;
	//動畫時間
	[Range(0,5)]
	public float m_duration = 1f;

	// Use this for initialization
	void Start () 
	{
		m_ScreenWidth = Screen.width;
		m_ScreenHieght = Screen.height;
		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>Screen.height = " + Screen.height + "</color>",TEST_LEVEL.DEBUG);

		m_Screen_height.text = Screen.height.ToString ();

		// In PC test mode the real screen size is replaced by a fixed 1080x1920 portrait size.
		if(m_PC_Test == true)
		{
			m_ScreenWidth = 1080;
			m_ScreenHieght = 1920;
		}
		StartCoroutine(InitAnimation());
	}

	void Update()
	{

	}

	public void Activate()
	{
		//啟動動畫
		m_ActivateBG.DOFade(0, 2f).OnComplete(()=>
			{
				//關閉動畫
				SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>關掉Init Loading Bar</color>",TEST_LEVEL.DEBUG);
				m_ActivateBG.gameObject.SetActive(false);
			});
		
		m_LogoGameObj.SetActive (false);

		GameObject _cheatObj = GameObject.Find ("CheatObj");
		if (_cheatObj != null) 
		{
			if (_cheatObj.GetComponent<VertionTool> () != null) 
			{
				TimeSpan _loadingTime = DateTime.Now - _cheatObj.GetComponent<VertionTool> ().startTime;
				SingletonMonoBehaviour<DebugLog>.Instance.Print ("<color=#ff0000ff>Loading 花費時間: </color>" + ((long)_loadingTime.TotalSeconds),TEST_LEVEL.DEBUG);
				// The cast comes before the multiply, so a 2.7 s load is sent as 2000 ms.
				googleAnalytics.LogTiming ("Response", (long)_loadingTime.TotalSeconds*1000,"cold_start", "cold_start");
			}
		}

	}

	IEnumerator InitAnimation()
	{
		//先transfrom  sizedelta
		yield return new WaitForSeconds(0.3f);
		m_underline.rectTransform.sizeDelta = new Vector2 (m_ScreenWidth, m_underline.rectTransform.sizeDelta.y);
		m_underline.gameObject.transform.DOLocalMoveY (0, m_duration);
		//來回的方法 用DOTween.To
		float _height=2f;

		// The getter and setter drive the local _height from 2 to m_ScreenHieght, changing only
		// the underline's height on each step.
		DOTween.To(()=>_height, y =>
			{ 
				_height = y;
				m_underline.rectTransform.sizeDelta = new Vector2 (m_underline.rectTransform.sizeDelta.x, _height);
			}, m_ScreenHieght, m_duration).SetEase(m_ease)
			.OnComplete(()=>{
				Activate();
			});

		// Needs a MainControl on this same GameObject.
		GetComponent<MainControl> ().LoginCheck ();
	}
}
