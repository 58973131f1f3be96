using UnityEngine;

public class UI_LookAtCamera : MonoBehaviour 
{
	public Camera SourceCamera;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (SourceCamera != null)
		{
			// Copies the camera's rotation rather than aiming at its position, so labels stay
			// parallel to the screen.
			transform.rotation = SourceCamera.transform.rotation;
		}

	}
}
