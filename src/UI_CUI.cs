/*
 * Moves one panel through three states using Animator triggers. GoNext steps UN_USE to
 * CURRENT_USER with GetIn and CURRENT_USER to OUT with GetOut. GoBack reverses each step with
 * GetBack, and calls from any other state do nothing. Start and PlayAnime instead jump straight to
 * a named clip on layer 0.
 */
using UnityEngine;

public class UI_CUI : MonoBehaviour {


	public Animator m_unitAC;

	public CUI_STATE m_defaultState;
	public CUI_STATE m_currState;

	// Use this for initialization
	void Start () {
		m_unitAC = GetComponentInChildren<Animator> ();
		m_currState = m_defaultState;
		PlayAnime (m_defaultState);
		SingletonMonoBehaviour<DebugLog>.Instance.Print ("<color=#4496AE>" + this.name + ", PlayAnime " + m_defaultState + "</color>");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GoNext()
	{
		if (m_currState == CUI_STATE.UN_USE)
		{
			m_currState = CUI_STATE.CURRENT_USER;
			m_unitAC.SetTrigger("GetIn");
		}
		else if (m_currState == CUI_STATE.CURRENT_USER)
		{
			m_currState = CUI_STATE.OUT;
			m_unitAC.SetTrigger("GetOut");
		}
	}

	public void GoBack()
	{
		if (m_currState == CUI_STATE.CURRENT_USER)
		{
			m_currState = CUI_STATE.UN_USE;
			m_unitAC.SetTrigger("GetBack");
		}
		else if (m_currState == CUI_STATE.OUT)
		{
			m_currState = CUI_STATE.CURRENT_USER;
			m_unitAC.SetTrigger("GetBack");
		}
	}

	public void Close()
	{
	}

	public void PlayAnime(CUI_STATE _state)
	{
		// Plays the clip without changing m_currState, so callers such as ResetAll set the state
		// themselves.
		SingletonMonoBehaviour<DebugLog>.Instance.Print ("<color=#4496AE>" + this.name + ", PlayAnime " + _state.ToString () + "</color>");
		if (_state == CUI_STATE.CURRENT_USER) 
		{
			m_unitAC.Play ("CommonPanel_CurrentUse", 0);
		} 
		else if (_state == CUI_STATE.UN_USE) 
		{
			m_unitAC.Play ("CommonPanel_StandBy", 0);
		}
		else if (_state == CUI_STATE.OUT) 
		{
			m_unitAC.Play ("CommonPanel_Out", 0);
		}
	}
}
