/*
 * Pushes the inspector's metallic value and color onto this object's renderer material every
 * frame.
 */
using UnityEngine;

public class ClothMaterial : MonoBehaviour
{
	public Renderer rend;

	[Range( 0f , 1f)]
	public float m_Metallic;
	public Color m_color;

	void Start()
	{
		// Replaces any renderer assigned in the inspector with this object's own.
		rend = GetComponent<Renderer>();
	}

	void Update()
	{
		rend.material.SetFloat("_Metallic" , m_Metallic);
        rend.material.color = m_color;
	}
}
