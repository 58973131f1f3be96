using UnityEngine;

/// <summary>
/// Holds one colour choice for a garment.
/// </summary>
public class UI_ClothesColorUnit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public Color m_Color;
}
