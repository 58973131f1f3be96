/*
 * Drives the scan-succeeded animation. StartCd restarts the "Scan_Succeed" state and clears the
 * timer, and Check_CDTime plays "Scan_SucceedFinish" only once the timer passes m_cdTime and
 * ScanDataGet has been called. Finish_GotoResultScene clears the data flag, switches the
 * background to the second colour and opens the result scene.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_ScanSucceedAnime : MonoBehaviour
{

    bool m_startCD = false;
    [Range(0, 30)]
    public float m_cdTime = 5;
    public Animator m_AnimeObject;
    public float m_currCdTime = 0;

    public Image m_ScanSucceedAnimeBG;
    public Color m_BG_Color;
    public Color m_BG_Color2;

    public bool m_bScanDataGet = false;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartCd()
    {
        m_startCD = true;
        m_currCdTime = 0;
        m_AnimeObject.enabled = true;
        m_AnimeObject.Play("Scan_Succeed", 0, 0f);
    }

    public void Check_CDTime()
    {
        // Both conditions are needed: elapsed time alone does not end the animation until scan
        // data has arrived.
        if (m_currCdTime > m_cdTime && m_bScanDataGet)
        {
            m_startCD = false;
            m_AnimeObject.Play("Scan_SucceedFinish", 0, 0f);
        }
    }

    public void ScanDataGet()
    {
        m_bScanDataGet = true;
    }


    public void Finish_GotoResultScene()
    {
        m_bScanDataGet = false;
        m_ScanSucceedAnimeBG.color = m_BG_Color2;
        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.OpenScanResultScane();
    }
}
