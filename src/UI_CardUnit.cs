using UnityEngine;

/// <summary>
/// Marker type the carousel snapper finds among its children.
/// </summary>
public class UI_CardUnit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
