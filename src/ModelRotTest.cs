using UnityEngine;

/// <summary>
/// Spins the object about world up by a fixed step each frame.
/// </summary>
public class ModelRotTest : MonoBehaviour {
	public float _rotSpeed = 1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The step is per frame, not per second, so speed depends on frame rate.
		gameObject.transform.Rotate(Vector3.up, _rotSpeed);
	}
}
