using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the model toward the slider angle every frame.
/// </summary>
public class ModelControl : MonoBehaviour
{
    public Slider m_slider;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The 180 offset makes slider value 0 show the model facing the camera.
        Quaternion target = Quaternion.Euler(0, m_slider.value + 180, 0);

        // With t = 2, Slerp clamps to 1, so the model snaps straight to the target.
        transform.rotation = Quaternion.Slerp(transform.rotation, target, 2.0f);
    }
}
