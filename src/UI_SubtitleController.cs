/*
 * Plays numbered subtitles in sync with voice clips. ShowSubtitle stops the current subtitle,
 * starts the chosen one and hands it the length returned by AudioController.PlayAudio for the same
 * index. When a subtitle reports it has finished, the stored callback receives m_next; with no
 * callback, the scan flow's VoiceEnd is called.
 */
using UnityEngine;

public class UI_SubtitleController : SingletonMonoBehaviour<UI_SubtitleController>
{
    public UI_SubtitleEffect[] m_subtitles;
    public Callback m_callback;

    float m_voiceTime;

    //是要接著播下一句的(BackwordNeed)
    int m_next = 0;
    //現在播哪一句
    public int m_index = -1;

    // Use this for initialization
    void Start()
    {
        // Starting at 0 rather than -1 means the first ShowSubtitle stops and fades subtitle 0
        // even if it never played.
        m_index = 0;


        for (int i = 0; i < m_subtitles.Length; i++)
        {
            m_subtitles[i].SetIndex(i);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    //第一次
    public void FirstSetup()
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print("字幕set", (int)DebugLog.InfoType.scanDebug);
        // Finds the subtitles again from the children, inactive ones included, so they are numbered
        // in hierarchy order.
        m_subtitles = GetComponentsInChildren<UI_SubtitleEffect>(true);
        for (int i = 0; i < m_subtitles.Length; i++)
        {
            m_subtitles[i].SetIndex(i);
        }

        m_index = 0;
    }

    //顯示字幕~
    public void ShowSubtitle(int _index, Callback _cb = null, int _next = -1)
    {
        //關閉其他字幕
        if (m_index != -1)
        {
            m_subtitles[m_index].StopThis();
            m_subtitles[m_index].FadeOut();
        }
        //設定cb
        m_callback = _cb;
        //如果要接著播
        m_next = _next;
        //設定字幕-index
        m_index = _index;
        //啟動他!
        m_subtitles[m_index].gameObject.SetActive(true);
        //然後播聲音!
        m_subtitles[m_index].Play(SingletonMonoBehaviour<AudioController>.Instance.PlayAudio(m_index));
    }

    public void Replay()
    {
        // No callback is passed, so a replay ends by calling VoiceEnd.
        ShowSubtitle(m_index , null , -1);
    }

    //字幕播放完成~
    public void CurrentSubtitleFinished(int _index)
    {
        // With no callback, any finishing subtitle ends the voice. With a callback, only the
        // current subtitle's finish is passed on, so a stale finish from an older subtitle is
        // ignored.
        if (m_callback == null)
        {
            SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.VoiceEnd();
        }
        else if (_index == m_index)
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("有特定的CB，call吧~~ " + m_next, (int)DebugLog.InfoType.scanDebug);
            m_callback(m_next);
        }

    }

    //取消字幕，因為重播會有問題，目前不重播
    public void CancelSubtitle()
    {
        m_callback = null;

    }

    public void SilentEnd(int _i)
    {

    }
}
