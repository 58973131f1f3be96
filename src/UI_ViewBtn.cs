/*
 * Swaps a view button's icons: Clicked shows its enabled icon and asks UI_Manager to switch to its
 * view type, while Disable shows the disabled icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ViewBtn : MonoBehaviour {
	public Image m_enableIcon;
	public Image m_disableIcon;
	public CLOSET_VIEW m_viewType;
	public UI_Manager m_uiManager;

	void Start () {
		
	}
	
	void Update () {
		
	}

	public void Clicked(){
		m_enableIcon.enabled = true;
		m_disableIcon.enabled = false;
		m_uiManager.SwitchView(m_viewType);
	}
	public void Disable(){
		m_enableIcon.enabled = false;
		m_disableIcon.enabled = true;
	}
}
