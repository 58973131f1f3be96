/*
 * Types a string into a Text one character at a time. SetLoadingSubtitle, or AutoAnime with an
 * already set m_HintString, spreads the reveal over m_duration. AnimeRun reschedules itself as a
 * new coroutine per character and stores the latest handle in m_Coroutine so StopAnime can stop
 * it. With the loading type set, it then hands over to LoadingAnimeRun, which cycles trailing dots
 * until stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextAnime : MonoBehaviour
{
    public string m_HintString;
    public Text m_Subtitle;
    private int m_stringIndex;
    private int m_stringLen;
    public float m_timeStep;
    public bool m_loadingType;
    public bool m_AutoKill;
    public float m_duration = 0.5f;
    private Coroutine m_Coroutine;
    // Start is called before the first frame update
    void Start()
    {
        m_Subtitle.text = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetLoadingSubtitle(string _string, bool _loadingType = false)
    {
        if (m_Coroutine != null)
        {
            StopAnime();
        }


        gameObject.SetActive(true);

        DebugLog.Instance.Print("Show Loading Panel: " + _string, 0);


        // An empty string becomes a single space so the length is never zero and the time step
        // never divides by zero.
        if (_string == string.Empty)
        {
            _string = " ";
        }

        m_HintString = _string;
        m_stringIndex = 0;
        m_stringLen = m_HintString.Length;
        // For example, 0.5 s over 5 characters gives 0.1 s per character.
        m_timeStep = m_duration / m_stringLen;
        m_loadingType = _loadingType;
        m_Subtitle.text = string.Empty;
        m_Coroutine = StartCoroutine(AnimeRun());
    }


    public void AutoAnime()
    {
        m_Subtitle.text = string.Empty;
        m_stringIndex = 0;
        m_stringLen = m_HintString.Length;
        m_timeStep = m_duration / m_stringLen;
        m_Coroutine = StartCoroutine(AnimeRun());
    }

    IEnumerator AnimeRun()
    {
        yield return new WaitForSeconds(m_timeStep);
        m_stringIndex += 1;

        // The index is incremented before Substring, so the first text shown is one character long
        // and the last is the whole string.
        m_Subtitle.text = m_HintString.Substring(0, m_stringIndex);

        if (m_stringIndex < m_stringLen)
        {
            m_Coroutine = StartCoroutine(AnimeRun());
        }
        else
        {
            if (m_loadingType)
            {
                m_Coroutine = StartCoroutine(LoadingAnimeRun());
            }
        }
    }


    IEnumerator LoadingAnimeRun()
    {
        yield return new WaitForSeconds(0.2f);
        m_stringIndex += 1;

        // The index is incremented before these checks. Coming from AnimeRun it starts at the
        // string length, so the first pass shows two dots; later passes show one, two, then three
        // dots, then blanks, every 0.2 s.
        if (m_stringIndex == m_stringLen)
        {
            m_Subtitle.text = m_HintString + ".  ";
        }
        else if (m_stringIndex == m_stringLen + 1)
        {
            m_Subtitle.text = m_HintString + ".. ";
        }
        else if (m_stringIndex == m_stringLen + 2)
        {
            m_Subtitle.text = m_HintString + "...";
        }

        if (m_stringIndex < m_stringLen + 3)
        {
            m_Coroutine = StartCoroutine(LoadingAnimeRun());

            
        }
        else
        {
            m_Subtitle.text = m_HintString + "   ";
            // Resetting to length minus one makes the next increment land on the one-dot frame.
            // The loop has no exit of its own and runs until StopAnime or deactivation.
            m_stringIndex = m_HintString.Length - 1;
            m_Coroutine = StartCoroutine(LoadingAnimeRun());
        }
            
    }

    public void StopAnime()
    {
        // Each step starts its successor after its wait and stores that handle, so the stored
        // handle is the one currently waiting.
        StopCoroutine(m_Coroutine);
    }
}
