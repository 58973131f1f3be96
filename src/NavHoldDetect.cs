/*
 * Forwards begin-drag, drag and end-drag events from this object to the assigned nav drawer
 * config, marking it held during the drag and releasing it on end. m_NavPanel must be assigned
 * before any drag arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NavHoldDetect : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

    public MaterialUI.NavDrawerConfig m_NavPanel = null;

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_NavPanel.m_holdByOtherDetector = true;
        m_NavPanel.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        m_NavPanel.m_holdByOtherDetector = true;
        m_NavPanel.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_NavPanel.m_holdByOtherDetector = false;
        m_NavPanel.OnEndDrag(eventData);
    }
}
