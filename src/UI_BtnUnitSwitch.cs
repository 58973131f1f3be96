/*
 * Shows which measurement unit is selected by toggling two pairs of labels. When m_SI is true, the
 * active cm label and the inactive inch label show; otherwise the reverse. Start applies the value
 * set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BtnUnitSwitch : MonoBehaviour {

    public Text m_cm_Unable;
    public Text m_inch_Unable;

    public Text m_cm_Active;
    public Text m_inch_Active;

    public bool m_SI;

    // Use this for initialization
    void Start () {
        SwitchUnit(m_SI);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SwitchUnit(bool _si)
    {
        // Stores the choice so that the parameterless overload can toggle from it.
        m_SI = _si;
        if (m_SI)
        {
            m_cm_Unable.gameObject.SetActive(false);
            m_cm_Active.gameObject.SetActive(true);
            m_inch_Unable.gameObject.SetActive(true);
            m_inch_Active.gameObject.SetActive(false);
        }
        else
        {
            m_cm_Unable.gameObject.SetActive(true);
            m_cm_Active.gameObject.SetActive(false);
            m_inch_Unable.gameObject.SetActive(false);
            m_inch_Active.gameObject.SetActive(true);
        }
    }
    public void SwitchUnit()
    {
        // Flips m_SI and applies the same label layout as SwitchUnit(bool), so calling it twice
        // restores the original display.
        m_SI = !m_SI;
        if (m_SI)
        {
            m_cm_Unable.gameObject.SetActive(false);
            m_cm_Active.gameObject.SetActive(true);
            m_inch_Unable.gameObject.SetActive(true);
            m_inch_Active.gameObject.SetActive(false);
        }
        else
        {
            m_cm_Unable.gameObject.SetActive(true);
            m_cm_Active.gameObject.SetActive(false);
            m_inch_Unable.gameObject.SetActive(false);
            m_inch_Active.gameObject.SetActive(true);
        }

    }
}
