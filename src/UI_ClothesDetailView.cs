using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the cloth unit objects shown in the detail view.
/// </summary>
public class UI_ClothesDetailView : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public List<GameObject> m_clothUnitList = new List<GameObject>();
}
