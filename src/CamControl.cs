using UnityEngine;

/// <summary>
/// Orbit and zoom of the camera anchor ("CamAnchor"), the same orbit as ObjectRotation: the
/// "Horizontal" axis turns it, "Vertical" tilts it within maxXAngle, and "Mouse ScrollWheel" (the
/// pinch) zooms the camera under it. It only turns while there is input, so tweens of the anchor
/// (CameraWork.ResetCam, which also resets tiltAroundX) are left alone.
/// </summary>
public class CamControl : MonoBehaviour
{
	public float tiltAroundX = -8f;
	public float tiltAngle = 3f;
	public float maxXAngle = 30f;
	public float perspectiveZoomSpeed = 0.5f;

	void Update()
	{
		float _h = Input.GetAxis("Horizontal");
		float _v = Input.GetAxis("Vertical");
		if (_h != 0f || _v != 0f)
		{
			tiltAroundX = Mathf.Clamp(tiltAroundX + _v * tiltAngle, -maxXAngle, maxXAngle);
			float _tiltAroundY = transform.localEulerAngles.y + _h * tiltAngle;
			transform.localRotation = Quaternion.Euler(tiltAroundX, _tiltAroundY, 0f);
		}

		float _zoom = Input.GetAxis("Mouse ScrollWheel");
		if (_zoom != 0f)
		{
			Camera _cam = GetComponentInChildren<Camera>();
			_cam.fieldOfView = Mathf.Clamp(_cam.fieldOfView - _zoom * perspectiveZoomSpeed, 0.1f, 179.9f);
		}
	}
}
