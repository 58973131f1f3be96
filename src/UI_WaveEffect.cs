/*
 * Runs an endless DOTween pulse on one UI Image, chosen by m_WaveType: a scale tween on Y, X or
 * both axes, and for WAVE_XY an alpha fade run in step with the scale. Start begins the loop once.
 * Stop kills the tweens and puts the scale back to 1 but leaves alpha wherever the fade left it.
 * Reset kills the tweens, restores both scale and full alpha, and then starts the same loop again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// Picks the axes that pulse; only WAVE_XY also fades the image.
/// </summary>
public enum WAVE_EFFECT_TYPE
{
    WAVE_Y,
    WAVE_X,
    WAVE_XY
}

public class UI_WaveEffect : MonoBehaviour {

    public Image m_WaveBar;

    public WAVE_EFFECT_TYPE m_WaveType;

    [Range(0, 10)]
    public float m_DelayTime;

    /// <summary>
    /// Target scale of each leg; with Yoyo and a start scale of 1 the bar goes 1 → 1.3 → 1, each
    /// leg taking m_duration seconds.
    /// </summary>
    [Range(0, 10)]
    public float m_AnimeScale = 1.3f;

    [Range(0, 5)]
    public float m_duration = 0.8f;

    /// <summary>
    /// Applied with a loop count of -1, so the tween repeats until it is killed.
    /// </summary>
    public DG.Tweening.LoopType m_LoopType = DG.Tweening.LoopType.Yoyo;

    // Use this for initialization
    void Start ()
    {
        // In WAVE_XY the scale and fade share duration, delay and loop type, so the bar grows
        // while it fades out and both legs turn back together.
        switch (m_WaveType)
        {
            case WAVE_EFFECT_TYPE.WAVE_Y:
                m_WaveBar.rectTransform.DOScaleY(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;

            case WAVE_EFFECT_TYPE.WAVE_X:
                m_WaveBar.rectTransform.DOScaleX(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;

            case WAVE_EFFECT_TYPE.WAVE_XY:
                m_WaveBar.rectTransform.DOScale(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                m_WaveBar.DOFade(0, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;
        }
    }

    private IEnumerator StartEffect()
    {
        yield return new WaitForSeconds(m_DelayTime);

        switch (m_WaveType)
        {
            case WAVE_EFFECT_TYPE.WAVE_Y:
                m_WaveBar.rectTransform.DOScaleY(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;

            case WAVE_EFFECT_TYPE.WAVE_X:
                m_WaveBar.rectTransform.DOScaleX(m_AnimeScale, m_duration).SetLoops(-1, m_LoopType);
                break;

            case WAVE_EFFECT_TYPE.WAVE_XY:
                m_WaveBar.rectTransform.DOScale(m_AnimeScale, m_duration).SetLoops(-1, m_LoopType);
                m_WaveBar.DOFade(0, m_duration).SetLoops(-1, m_LoopType);
                break;
        }

    }


    // Update is called once per frame
    void Update ()
    {
	
	}

    public void Stop()
    {
        // The scale tweens target the RectTransform and the fade tween targets the Image, so each
        // needs its own DOKill.
        m_WaveBar.rectTransform.DOKill();
        m_WaveBar.DOKill();

        // Without this the bar would stay at whatever scale the killed tween had reached.
        m_WaveBar.rectTransform.localScale = new Vector3(1, 1, 1);
    }

    public void Reset()
    {
        // Old scale and fade tweens are killed first so the restarted loop does not stack on a
        // running one.
        m_WaveBar.rectTransform.DOKill();
        m_WaveBar.DOKill();

        m_WaveBar.rectTransform.localScale = new Vector3(1, 1, 1);

        // Keeps RGB and sets alpha back to 1; DOFade tweens from the current alpha, so a
        // half-faded start would shorten the next fade.
        m_WaveBar.color = new Color(m_WaveBar.color.r, m_WaveBar.color.g, m_WaveBar.color.b, 1f);

        switch (m_WaveType)
        {
            case WAVE_EFFECT_TYPE.WAVE_Y:
                m_WaveBar.rectTransform.DOScaleY(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;

            case WAVE_EFFECT_TYPE.WAVE_X:
                m_WaveBar.rectTransform.DOScaleX(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;

            case WAVE_EFFECT_TYPE.WAVE_XY:
                m_WaveBar.rectTransform.DOScale(m_AnimeScale, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                m_WaveBar.DOFade(0, m_duration).SetDelay(m_DelayTime).SetLoops(-1, m_LoopType);
                break;
        }
    }
}
