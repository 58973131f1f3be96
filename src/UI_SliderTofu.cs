/*
 * Lets UI sliders set the camera's perspective zoom speed or its local z position, and shows the
 * value set in a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SliderTofu : MonoBehaviour {

    public Slider m_SliderBar;
    public float m_ZoomSpeed;
    public CamControl m_mCam;
    public Text m_SpeedText;


    public float m_maxValue = 1;
    public float m_minValue = 0.01f;

	// Use this for initialization
	void Start () {
        // Replaces any slider assigned in the inspector with the Slider on this same object.
        m_SliderBar = GetComponent<Slider>();
        m_SpeedText.text = "Zoom Speed = " + m_mCam.perspectiveZoomSpeed;

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetZoomSpeed(float _speed)
    {
        // The argument is not used; the slider's current value is read instead.
        m_mCam.perspectiveZoomSpeed = m_SliderBar.value;
        m_SpeedText.text = "Zoom Speed = " + m_SliderBar.value;
    }

    public void SetZoom(float _zoom)
    {
        Vector3 _currPos = m_mCam.transform.localPosition;
        // Only the local z changes, and x and y are kept.
        m_mCam.transform.localPosition = new Vector3(_currPos.x, _currPos.y, m_SliderBar.value);
        m_SpeedText.text = "Cam pos = " + m_mCam.transform.localPosition;
    }

}
