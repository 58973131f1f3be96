/*
 * Coordinates the child UI_CUI panels so that one is current at a time, tracking the current and
 * previous list indexes.
 */
using UnityEngine;

public class UI_CUIFlowControl : SingletonMonoBehaviour<UI_CUIFlowControl>
{

	public UI_CUI m_currUI;
	public UI_CUI [] m_UIList;

	public int m_currIndex;
	public int m_prevIndex;

	// Use this for initialization
	void Start () {
		m_UIList = GetComponentsInChildren<UI_CUI> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}



	public void GoTo(int _ui_Index)
	{
        SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>LoginUI Goto " + _ui_Index + "</color>");
        UI_CUI _ui_unit = m_UIList [_ui_Index];
		// Brings the target to CURRENT_USER from either side, then pushes the old current panel to
		// OUT. If the target is already current, both branches are skipped and the later GoNext
		// sends it to OUT.
		if (_ui_unit.m_currState == CUI_STATE.UN_USE) 
		{
			_ui_unit.GoNext();
		} 
		else if(_ui_unit.m_currState == CUI_STATE.OUT)
		{
			_ui_unit.GoBack();
		}

		UI_CUI _currUnit = m_UIList [m_currIndex];
		_currUnit.GoNext ();
		m_prevIndex = m_currIndex;
		m_currIndex = _ui_Index;
	}

	public void GoBackTo(int _index = -1)
	{
		// Actually goback current index prevIndex
		UI_CUI _currUnit = m_UIList [m_currIndex];
		_currUnit.GoBack ();

		if (_index == -1) 
		{
			UI_CUI _prevUnit =  m_UIList [m_prevIndex];
			_prevUnit.GoBack();
			m_currIndex = m_prevIndex;
		} 
		else
		{
			UI_CUI _ui_Unit = m_UIList [_index];
			_ui_Unit.GoBack ();
			m_currIndex = _index;
		}
		// Both indexes now match, so only one step of history is kept.
		m_prevIndex = m_currIndex;

	}

	public void ResetAll()
	{
		foreach (UI_CUI _ui_unit in m_UIList) {
			_ui_unit.PlayAnime(_ui_unit.m_defaultState);
			_ui_unit.m_currState = _ui_unit.m_defaultState;
		}

		m_currIndex = 0;
		m_prevIndex = 0;
	}
}
