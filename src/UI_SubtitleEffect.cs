/*
 * Shows one subtitle as a series of text parts timed against its audio clip, fading each part in
 * and out. Play shows part 0 and starts a countdown. Each countdown either fades to the next part
 * or, after the last part, reports to UI_SubtitleController with this subtitle's index.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UI_SubtitleEffect : MonoBehaviour
{
    /// <summary>
    /// Set by UI_SubtitleController from the subtitle's position in its array, and sent back when
    /// the last part ends.
    /// </summary>
    public int m_SubtitleIndex;

    public Text m_Text;

    //字幕陣列
    public string[] m_subtitles;
    //開始時間
    public float[] m_StartTimes;
    //這一段要停留多久
    public float m_timeStep;
    //目前第幾個
    public int m_currIndex;

    //音訊長度
    public float m_audioLength;

    Coroutine m_Coroutine;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    //設定index
    public void SetIndex(int _index)
    {
        m_SubtitleIndex = _index;
    }

    public void Play(float _audioLength)
    {
        //設定音源長度
        m_audioLength = _audioLength;
        //設定 現在文字
        m_currIndex = 0;
        // m_subtitles needs at least one part, and m_StartTimes needs an entry for each part.
        m_Text.text = m_subtitles[m_currIndex];
        //文字修改
        m_Text.color = new Color(m_Text.color.r, m_Text.color.g, m_Text.color.b, 0);
        m_Text.DOFade(1.0f, 0.3f);

        if (m_subtitles.Length > 1)
        {
            //設定該句時間
            m_timeStep = m_StartTimes[1] - m_StartTimes[0];
            m_Coroutine = StartCoroutine(Countdown());
        }
        else
        {
            // A single part stays on for the whole clip.
            m_timeStep = m_audioLength;
            m_Coroutine = StartCoroutine(Countdown());
        }
    }

    //到過指定時間後，觸發字幕淡出
    IEnumerator Countdown()
    {
        yield return new WaitForSeconds(m_timeStep);
        if (m_currIndex != m_subtitles.Length - 1)
            NextFadeOutCurrentText();
        else
            SingletonMonoBehaviour<UI_SubtitleController>.Instance.CurrentSubtitleFinished(m_SubtitleIndex);
    }

    public void StopThis()
    {
        if (m_Coroutine != null)
            StopCoroutine(m_Coroutine);
        // A fade between parts would otherwise bring in the next part and start its countdown.
        m_Text.DOKill();
    }


    //播放內容轉換
    public void NextFadeOutCurrentText()
    {
        m_Text.text = m_subtitles[m_currIndex];
        // The next part is shown only after this 0.15 s fade-out completes.
        m_Text.DOFade(0, 0.15f).OnComplete(() =>
        {
            NextFadeInNextText();
        });
    }

    public void NextFadeInNextText()
    {
        m_currIndex++;
        m_Text.text = m_subtitles[m_currIndex];
        m_Text.DOFade(1.0f, 0.3f);
        if (m_subtitles.Length == m_currIndex + 1)
        {
            // The last part lasts until the clip ends, measured from its own start time.
            m_timeStep = m_audioLength - m_StartTimes[m_currIndex];
            m_Coroutine = StartCoroutine(Countdown());
        }
        else
        {
            m_timeStep = m_StartTimes[m_currIndex + 1] - m_StartTimes[m_currIndex];
            m_Coroutine = StartCoroutine(Countdown());
        }
    }

    public void FadeOut()
    {
        // Fade only; the countdown is stopped separately by StopThis.
        m_Text.DOFade(0, 0.15f);
    }
}
