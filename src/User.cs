/*
 * Holds one user's profile fields and drives the avatar's clothing and body material.
 * ChangeClothes switches the skin to the cutout material, hides the other garments of the same
 * slot, shows the chosen one, and, when a top or bottom is worn without its other half, lets the
 * garment's ModelUnit supply that half. It then restarts the idle animation on the current top,
 * the current bottom and the body so they play in step. SaveUserData and ReadUserData write and
 * read a SimpleJSON file named User.data in persistentDataPath. Reset puts gender, height, weight
 * and unit back to defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using SimpleJSON;
using System.IO;
using System;
using HedgehogTeam.EasyTouch;

public class User : MonoBehaviour
{
    // 用戶ID
    public string Uid;
    // 用戶登入名稱
    public string m_LoginUserName;
    // 用戶登入來源
    public string m_provider;
    // 用戶姓名
    public string m_UserName;
    // 用戶email
    public string m_email;
    // 用戶password
    public string m_password;
    // 用戶auth token
    public string m_auth_token;
    // 用戶性別
    public int m_Gender;
    // 用戶生日
    public DateTime m_Birthday;
    // 用戶單位
    public int m_unit;
    // 用戶行動電話
    public string MobilePhone;
    // 用戶電話
    public string Phone;
    // 用用戶地址
    public string Address;
    // 照片網路位址
    public string PicIp;

    // 使用者身體
    public Material m_OpaqueMtl;
    public Material m_CutoutMtl;

    public GameObject m_Model;
    public GameObject m_BodyPart;

    public GameObject m_upClothes01;
    public GameObject m_upClothes02;
    public GameObject m_upClothes03;

    public GameObject m_downClothes01;
    public GameObject m_downClothes02;
    public GameObject m_downClothes03;
    public GameObject m_downClothes04;

    /// <summary>
    /// A dress is stored in both m_CurrClothes and m_CurrPants. ChangeClothes plays an animator on
    /// each, so both have to be set by the time it reaches the end.
    /// </summary>
    public GameObject m_CurrClothes;
    public GameObject m_CurrPants;

    /// <summary>
    /// -1 marks an unset height or weight; Reset restores it.
    /// </summary>
    public float m_height = -1;
    public float m_weight = -1;

    public GameObject m_personalUI;
    public GameObject m_clothesUI01;
    public GameObject m_clothesUI02;

    public UI_Manager m_uiManager;

    public Text m_UserData;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetupCloset()
    {
        GameObject rootObj = GameObject.Find("ClothesBox");
    }

    public void SetupClothesUI()
    {
        
    }

    public void CloseAllClothes()
    {
        
    }

    /// <summary>
    /// naked true gives the opaque material; the default false gives the cutout one, which
    /// ChangeClothes uses.
    /// </summary>
    public void SetSkinMtl(bool naked = false)
    {
        // 沒穿衣服
        if (naked)
        {
            m_BodyPart.GetComponent<SkinnedMeshRenderer>().material = m_OpaqueMtl;
        }
        else
        {
            m_BodyPart.GetComponent<SkinnedMeshRenderer>().material = m_CutoutMtl;
        }
    }

    // 換衣服
    public void ChangeClothes(GameObject _clothes, CLOTHES_TYPE _clothesType)
    {
        SetSkinMtl();

        // 硬幹先關
        HardCodeCloseClothes(_clothesType);

        // 開啟想穿的 
        _clothes.SetActive(true);

        // 有 ModelUnit 看一下
        if (_clothes.GetComponent<ModelUnit>() != null)
        {
            // 單穿的話把另外的 OpenPants
            if (_clothesType == CLOTHES_TYPE.UP_CLOTHES && CheckPants() == false)
            {
                // A top worn with no bottom active makes the ModelUnit open its own pants and
                // records them, so m_CurrPants has an object for the idle reset.
                _clothes.GetComponent<ModelUnit>().OpenPants(true);
                m_CurrPants = _clothes.GetComponent<ModelUnit>().m_pants;
            }
            // 單穿下身的時候把另外的 OpenUpClothes
            else if (_clothesType == CLOTHES_TYPE.DOWN_CLOTHES && CheckClothes() == false)
            {
                _clothes.GetComponent<ModelUnit>().OpenUpClothes(true);
                m_CurrClothes = _clothes.GetComponent<ModelUnit>().m_clothes;
            }
        }

        // 逐出上身和裙子
        if (_clothesType == CLOTHES_TYPE.UP_CLOTHES)
        {
            m_CurrClothes = _clothes;
        }
        // 洋裝
        else if (_clothesType == CLOTHES_TYPE.ONE_PIECE_DRESS)
        {
            // A dress fills both slots, so both idle resets land on the same object.
            m_CurrClothes = _clothes;
            m_CurrPants = _clothes;
        }
        // 逐出褲子
        else if (_clothesType == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            m_CurrPants = _clothes;
        }
        // Play with normalized time 0 on layer 0 restarts idle from its first frame on garments
        // and body together.
        m_CurrClothes.GetComponent<Animator>().Play("idle", 0, 0);
        m_CurrPants.GetComponent<Animator>().Play("idle", 0, 0);
        m_Model.GetComponent<Animator>().Play("idle", 0, 0);
    }

    /// <summary>
    /// The dress branch uses its first two tops and bottoms without null checks, so they must be
    /// assigned. m_downClothes04 is hidden only by the dress.
    /// </summary>
    void HardCodeCloseClothes(CLOTHES_TYPE _clothesType)
    {
        // 洋裝
        if (_clothesType == CLOTHES_TYPE.ONE_PIECE_DRESS)
        {
            m_upClothes01.SetActive(false);
            m_upClothes02.SetActive(false);
            m_downClothes01.SetActive(false);
            m_downClothes02.SetActive(false);
            if (m_upClothes03 != null) m_upClothes03.SetActive(false);
            if (m_downClothes03 != null) m_downClothes03.SetActive(false);
            if (m_downClothes04 != null) m_downClothes04.SetActive(false);
        }
        // 上身
        else if (_clothesType == CLOTHES_TYPE.UP_CLOTHES)
        {
            if (m_upClothes01 != null) m_upClothes01.SetActive(false);
            if (m_upClothes02 != null) m_upClothes02.SetActive(false);
            if (m_upClothes03 != null) m_upClothes03.SetActive(false);
        }
        // 下身
        else if (_clothesType == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            if (m_downClothes01 != null) m_downClothes01.SetActive(false);
            if (m_downClothes02 != null) m_downClothes02.SetActive(false);
            if (m_downClothes03 != null) m_downClothes03.SetActive(false);
        }

    }

    bool CheckPants()
    {
        // Only the first three bottoms are checked, with no null checks, so all three must be
        // assigned. CheckClothes has the same rule for the three tops.
        if (m_downClothes01.activeSelf || m_downClothes02.activeSelf || m_downClothes03.activeSelf)
        {
            return true;
        }
        return false;
    }

    bool CheckClothes()
    {
        if (m_upClothes01.activeSelf || m_upClothes02.activeSelf || m_upClothes03.activeSelf)
        {
            return true;
        }
        return false;
    }

    public void SaveUserData()
    {
        JSONClass json = new JSONClass ();
        json ["email"] = "demo@mail.example";
        // Stores m_auth_token together with literal gender 1, height 170 and weight 65, then
        // overwrites User.data.
        json ["auth_token"] = m_auth_token;
        json ["gender"].AsInt = 1;
        json ["height"].AsFloat = 170.00f;
        json ["weight"].AsFloat = 65.00f;

        json.SaveToFile (Application.persistentDataPath + "/User.data");
    }

    public void ReadUserData()
    {
        // When the file is absent a notice is shown in m_UserData instead.
        if (File.Exists(Application.persistentDataPath + "/User.data"))
        {
            JSONNode json = JSONNode.LoadFromFile (Application.persistentDataPath + "/User.data");
            if(json == null)
            {
                Debug.Log ("NO~~~");
            }
            Debug.Log (json["email"]);
            Debug.Log (json["gender"]);
            Debug.Log (json["height"]);
            Debug.Log (json["weight"]);
            // Shows the four stored fields as lines of text.
            m_UserData.text = "email: " + json["email"] + "\ngender: " + json["gender"] + "\nheight: " + json["height"] + "\nweight: " + json["weight"];
        }
        else
        {
            m_UserData.text = "沒這檔案啦";
        }
    }

    public void Reset()
    {
        m_Gender = 0;
        m_height = -1;
        m_weight = -1;
        // The unit is kept as the int value of USER_UNIT.
        m_unit = (int)USER_UNIT.CM;
    }
}
