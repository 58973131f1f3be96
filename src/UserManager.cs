/*
 * Singleton that picks the active User from m_userList and sets it up. SetupUserID and
 * SetupDefaultUser both search the list by name, close the old user's clothes, switch m_user, and
 * then run closet, model and clothes-UI setup. SetupUserID also renames the matched entry, writes
 * UID and name to m_Test and sets the naked skin material. Start selects the default user.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;
using SimpleJSON;

public class UserManager : SingletonMonoBehaviour<UserManager>
{
    public User m_user;

    public Text m_Test;

    public Text m_UserName_MainUIProfileCard;
    public Text m_UserHeightProfileCard;
    public Text m_UserHeightUnitProfileCard;
    public Text m_UserWeightProfileCard;
    public Text m_UserWeightUnitProfileCard;
    public Text m_UserLastScanDateProfileCard;

    public GameObject m_Jill_Model;
    public GameObject m_Rick_Model;
    public GameObject m_Jac_Model;
    public GameObject m_zyq_Model;

    public GameObject m_JillCloset01;
    public GameObject m_RickCloset01;
    public GameObject m_JacCloset01;
    public GameObject m_zyqCloset01;

    /// <summary>
    /// Candidate users, matched by m_UserName.
    /// </summary>
    public List<User> m_userList = new List<User> ();

    private List<string> m_ClothesList = new List<string>();

	void Start ()
    {
        SetupDefaultUser();
    }

    void Update ()
    {

    }

    public void SetupUser()
    {
        // 擺固定模型
        SetupUserModel();

        // 擺 虛擬衣櫃 產生的虛擬衣櫃衣服
        SetupUserCloset();
    }

    public void test(string _name)
    {
        print ("input = " + _name);
        SetupUserID ("哈哈哈", _name);
    }

    // 依照ID應到物件
    public void SetupUserID(string _uid = "", string _name = "")
    {
        int index = -1;
        for (int i = 0; i < m_userList.Count; i++)
        {
            // Matches when the input contains the entry's name, ignoring case, so input "user01_x"
            // matches "USER01". The first match wins, and an empty entry name matches any input.
            if (_name.IndexOf(m_userList[i].m_UserName, StringComparison.OrdinalIgnoreCase) != -1)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            if (m_user != null)
            {
                // Close all
                m_user.CloseAllClothes();
            }

            m_user = m_userList [index];
            // Replaces the entry's name with the full input, so later lookups must contain that
            // longer name.
            m_user.m_UserName = _name;

            m_Test.text = "User UID = " + m_user.Uid + "\nUser name = " + m_user.m_UserName;

            SetupUserCloset ();
            SetupUserModel ();
            m_user.SetupClothesUI ();
            // Uses the opaque material because the previous user's clothes were closed.
            m_user.SetSkinMtl (true);
        }
        else
        {
            print("抓失敗了啦");

            // On a failed match the input is still shown.
            m_Test.text = "User UID = " + _uid + "\nUser name = " + _name;
        }
    }

    private void SetupUserCloset()
    {
        // Compares the Uid against fixed test ids and only logs the match.
        if (m_user.Uid == "test_Rick")
        {
            Debug.Log("test_Rick");
        }

        else if (m_user.Uid == "test_Jac")
        {
            Debug.Log("test_Jac");
        }
        else if (m_user.Uid == "test_Jill")
        {
		Debug.Log ("test_Jill");
        }
        else if (m_user.Uid == "test_user04")
        {
           Debug.Log("test_user04");
        }
    }

    private void SetupUserModel()
    {
    }


    private void RestAll()
    {      
            // Hides every model and its closet; all eight references need to be assigned.
            m_Jill_Model.SetActive (false);
            m_JillCloset01.SetActive (false);

            m_Rick_Model.SetActive (false);
            m_RickCloset01.SetActive (false);

            m_Jac_Model.SetActive (false);
            m_JacCloset01.SetActive (false);

            m_zyq_Model.SetActive (false);
            m_zyqCloset01.SetActive (false);
    }

    // Test
    public void SetSkinMtlNaked()
    {
        m_user.SetSkinMtl(true);
    }

    // Test
    public void SetSkinMtlWithClothes()
    {
        m_user.SetSkinMtl(false);;
    }

    // 設定預設用戶
    public void SetupDefaultUser()
    {
        // Uses a fixed default name. Unlike SetupUserID, it does not rename the entry or change
        // the skin material.
        string _Name = "Jill";
        int index = -1;
        for (int i = 0; i < m_userList.Count; i++)
        {
            if (_Name.IndexOf(m_userList[i].m_UserName, StringComparison.OrdinalIgnoreCase) != -1)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            if (m_user != null)
            {
                // Close all
                m_user.CloseAllClothes();
            }

            m_user = m_userList[index];

            SetupUserCloset();
            SetupUserModel();
            m_user.SetupClothesUI();
        }
    }
}
