/*
 * Implements the pointer-down and drag handler interfaces with empty bodies. On Start it looks up
 * every ScrollRect and the scene's EventSystem, but keeps only the EventSystem in a field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RotBlock : MonoBehaviour,
					IDragHandler, IEndDragHandler, IPointerDownHandler
{
	public ScrollRect[] m_ScrollRectList;

	public bool m_SomeThingDrag;

	public EventSystem m_EventSystem;

	public GameObject m_currentUIObject;

	public Text m_debugText;

	public ScrollRect m_testScrollRect;

	// Use this for initialization
	void Start () {

		ScrollRect[] _AllScroll = FindObjectsOfType(typeof(ScrollRect)) as ScrollRect[];
		m_EventSystem = FindObjectOfType(typeof(EventSystem)) as EventSystem;


	}
	
	// Update is called once per frame
	void Update () {

		
	}


	public void OnPointerDown (PointerEventData eventData)
	{
		

	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	

	public void OnEndDrag(PointerEventData eventData)
	{
	}

	
}
