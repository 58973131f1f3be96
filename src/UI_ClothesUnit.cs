using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One garment card; clicking it puts the garment on and shows a label.
/// </summary>
public class UI_ClothesUnit : UI_CardUnit {

	// Use this for initialization
	void Start () {
        SingletonMonoBehaviour<ClothesManager>.Instance.AddClothToList(this);
        m_clothesIndexText.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Clicked()
    {
        // Other cards of the same type are unselected first, so only one per type shows its label.
        SingletonMonoBehaviour<ClothesManager>.Instance.UnSelectUI(m_Type);

        SingletonMonoBehaviour<ClothesManager>.Instance.ChangeClothes(m_cloth, m_Type);

        //label shows index of clothes - wearing
		SetClothesIndex(1);
    }

	public void Unclicked()
	{
		//label shows index of clothes - unwearing
		SetClothesIndex(0);
	}

	// _index = 0, index in texft array will be hide
	// _index != 0, index in text array will be shown
	public void SetClothesIndex(int _index)
	{
		m_clothesIndex = _index;
		// Zero hides the label; any other value shows it.
		if (_index == 0) 
		{
			m_clothesIndexText.text = string.Empty;
			m_clothesIndexText.gameObject.SetActive (false);
		} 
		else 
			if (_index != 0) 
		{
			m_clothesIndexText.text = m_clothesIndex.ToString();
			m_clothesIndexText.gameObject.SetActive (true);
		}
	}

	public List<GameObject> m_ClothesColorUnit = new List<GameObject> ();
    public Color m_ClothesColor;
	public Sprite m_ClothesImage;
	public Image m_select;
    public GameObject m_cloth;
    public CLOTHES_TYPE m_Type;
    public bool m_fullSize;
	public int m_clothIndex;
	public int m_clothesIndex;

	public Text m_clothesIndexText;

	// MTM icon
	public Image m_MTM_Icon;
    /// <summary>
    /// Kept between 0 and 1 in the inspector.
    /// </summary>
    [Range(0, 1)]
    public float m_Metallic;

	// brand logo
	public Image m_BrandIcon;
	
	// brand name
	public Text m_BrandName;

	// clothes name
	public Text m_ClothesName;

	// clothes detail description
	public Text m_DetailDescription;

	// size class
	public Text m_Size;
}
