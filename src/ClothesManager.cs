/*
 * Drives outfit selection for the dressing screen. UI clothing units register into an upper or
 * lower list by type, and UnSelectUI clears selections under the rule that a one-piece dress
 * clashes with both halves. The ChangeClothes overloads either swap in a prefab loaded from
 * Resources, set a preview sprite, or pass the garment to the current user. The HardCode pair
 * toggles a fixed set of scene garments and leg meshes, with the close step running before the new
 * piece is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ClothesManager : SingletonMonoBehaviour<ClothesManager>
{
    public GameObject m_currClothes;
    public Image m_upClothesImg;
    public Image m_downClothesImg;
    public List<UI_ClothesUnit> m_uiUpClothesList = new List<UI_ClothesUnit>();
    public List<UI_ClothesUnit> m_uiDownClothesList = new List<UI_ClothesUnit>();

    public GameObject m_cloth01;
    public GameObject m_cloth02;
    public GameObject m_cloth03;
    public GameObject m_cloth04;
    public GameObject m_Rleg;
    public GameObject m_Lleg;
    public Material m_pantsMat01;
    public Material m_pantsMat02;
    /// <summary>
    /// The empty placeholder gives the first ChangeClothes(string) call an object to destroy.
    /// </summary>
    void Awake()
    {
        m_currClothes = new GameObject();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ChangeClothes(string _clothesPath)
    {
        if (m_currClothes != null)
        {
            Destroy(m_currClothes);
            m_currClothes = null;
        }
        // The loaded asset is replaced by its instantiated copy, so m_currClothes always refers to
        // the scene object and not the prefab; SetActive covers prefabs saved inactive.
        m_currClothes = Resources.Load(_clothesPath) as GameObject;
        m_currClothes = Object.Instantiate(m_currClothes);
        m_currClothes.SetActive(true);
    }

    public void ChangeClothes(CLOTHES_TYPE _type, Sprite _image)
    {
        // Only the upper and lower types update a preview image; any other type is ignored.
        if (_type == CLOTHES_TYPE.UP_CLOTHES)
        {
            m_upClothesImg.sprite = _image;
        }
        else if (_type == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            m_downClothesImg.sprite = _image;
        }
    }

    public void AddClothToList(UI_ClothesUnit _unit)
    {
        // One-piece dresses share the upper list, so that list mixes two types; units of other
        // types are not stored at all.
        if (_unit.m_Type == CLOTHES_TYPE.UP_CLOTHES ||
            _unit.m_Type == CLOTHES_TYPE.ONE_PIECE_DRESS)
        {
            m_uiUpClothesList.Add(_unit);
        }
        else if (_unit.m_Type == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            m_uiDownClothesList.Add(_unit);
        }
    }

    public void UnSelectUI(CLOTHES_TYPE _type)
    {
        // Upper clears the whole upper list, including dresses. Lower clears the lower list plus
        // any dresses, since a dress occupies both slots. A dress clears everything.
        if (_type == CLOTHES_TYPE.UP_CLOTHES)
        {
            m_uiUpClothesList.ForEach(x => x.Unclicked());
        }
        else if (_type == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            m_uiDownClothesList.ForEach(x => x.Unclicked());
            foreach (UI_ClothesUnit x in m_uiUpClothesList)
            {
                if (x.m_Type == CLOTHES_TYPE.ONE_PIECE_DRESS)
                {
                    x.Unclicked();
                }
            }
        }
        else if (_type == CLOTHES_TYPE.ONE_PIECE_DRESS)
        {
            m_uiUpClothesList.ForEach(x => x.Unclicked());
            m_uiDownClothesList.ForEach(x => x.Unclicked());
        }
    }

    public void ChangeClothes(GameObject _clothes, CLOTHES_TYPE _clothesType)
    {
        UserManager.Instance.m_user.ChangeClothes(_clothes, _clothesType);
    }

    public void HardCodeChangeClothes(int _index, GameObject _clothes, CLOTHES_TYPE _clothesType)
    {
        // Garments that conflict with this slot are hidden first, then the chosen one is shown and
        // started on the walk clip at the avatar's current phase.
        HardCodeCloseClothes(_clothesType);

        _clothes.SetActive(true);
        _clothes.GetComponent<ModelUnit>().SyncAnime("mixamo_walk_001");
        switch (_index)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                // Indices 2 and 3 hide both leg meshes and pick pants material 01 or 02. Other
                // indices only show the garment.
                m_Lleg.SetActive(false);
                    m_Rleg.SetActive(false);
                _clothes.GetComponentInChildren<Renderer>().material = m_pantsMat01;
                break;
            case 3:
           m_Lleg.SetActive(false);
                    m_Rleg.SetActive(false);
                _clothes.GetComponentInChildren<Renderer>().material = m_pantsMat02;
                break;
            default:
                break;
        }
    }

    private void HardCodeCloseClothes(CLOTHES_TYPE _clothesType)
    {
        // A dress hides all four garments and restores the legs. Upper hides 01 to 03. Lower hides
        // 01, 02 and 04 and restores the legs, undoing the leg hiding from indices 2 and 3.
        if (_clothesType == CLOTHES_TYPE.ONE_PIECE_DRESS)
        {
            m_cloth01.SetActive(false);
            m_cloth02.SetActive(false);
            m_cloth03.SetActive(false);
                    m_cloth04.SetActive(false);
                    m_Lleg.SetActive(true);
                    m_Rleg.SetActive(true);
        }

        if (_clothesType == CLOTHES_TYPE.UP_CLOTHES)
        {
            m_cloth01.SetActive(false);
            m_cloth02.SetActive(false);
            m_cloth03.SetActive(false);
        }

        if (_clothesType == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            m_cloth01.SetActive(false);
            m_cloth02.SetActive(false);
                m_cloth04.SetActive(false);
                    m_Lleg.SetActive(true);
                    m_Rleg.SetActive(true);
        }
    }
}
