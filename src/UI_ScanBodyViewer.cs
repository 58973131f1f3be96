/*
 * Drives the body measurement results panel: it shows six circumference readings on their UI units
 * and measure lines, switches between cm and inch, and leaves for a rescan or the main UI.
 * SetMeasurementData stores the raw readings, which the display treats as cm, then calls SwichUnit
 * with the user's unit. SwichUnit relabels the header, redisplays every value through
 * ResetAllValue and writes the unit into User.data if that file exists. ReScan and Close both
 * clear the loaded model and measure lines and hide this panel and its buttons before handing
 * control back to the scan flow.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UI_ScanBodyViewer : SingletonMonoBehaviour<UI_ScanBodyViewer>
{
    public GameObject m_CameraSceneBG;

    public GameObject MainUI;
    public GameObject BtnBackToMainUI;
    public GameObject BtnRescan;
    public GameObject ProfileCard;
    /// <summary>
    /// UnCliclOther walks this array, while the numbered fields below are used for values; units 04
    /// and 08 get no value here, only Reset.
    /// </summary>
    public UI_MeasurementUnit[] m_BtnMeasurementUnit = new UI_MeasurementUnit[8];





    /* unit switch */
    public UI_MeasurementUnit m_MeasurementUnit01;
    /// <summary>
    /// Readings are kept as received, so a unit switch converts from them rather than from an
    /// already converted shown value.
    /// </summary>
    private float m_Neck_Circumference_Value; //頸圍

    public UI_MeasurementUnit m_MeasurementUnit02;
    private float m_Chest_Circumference_Value; //胸圍

    public UI_MeasurementUnit m_MeasurementUnit03;
    private float m_Horizontal_Waist_Circumference_Value; //腰圍

    public UI_MeasurementUnit m_MeasurementUnit04;

    public UI_MeasurementUnit m_MeasurementUnit05;
    private float m_Seat_Circumference_Value; //臀圍

    public UI_MeasurementUnit m_MeasurementUnit06;
    private float m_Left_Upper_Arm_Circumference_Value; //左臂圍

    public UI_MeasurementUnit m_MeasurementUnit07;
    private float m_Left_Thigh_Circumference_Value; //大腿圍

    public UI_MeasurementUnit m_MeasurementUnit08;
    /* End  unit switch */


    public Text m_ScanMeasurementUnit;
    public Button m_BtnUnit;
    public string m_LocalMeasurementFilePath = "/catch_MeasurementData.msd";
    // Use this for initialization
    void Start()
    {
        // The header is the localized label plus ": cm" or ": inch" for the user's current unit;
        // SwichUnit rebuilds it the same way.
        m_ScanMeasurementUnit.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Lorsator.074_MyMeasurement_08") + (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit == (int)USER_UNIT.CM ? ": cm" : ": inch");
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// UnCliclOther
    /// </summary>
    public void UnCliclOther()
    {
        foreach (UI_MeasurementUnit _unit in m_BtnMeasurementUnit)
        {
            _unit.UnclickMe();
        }
    }

    


    public void ReScan()
    {
        m_CameraSceneBG.SetActive(true);
        // Plays the scan panel's entry animation, and ReScanStep01 then restarts the scan steps
        // after this panel and its buttons are hidden.
        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.GetComponent<Animator>().Play("CommonPanel_Up_Down_GetIn");
        SingletonMonoBehaviour<ObjLoader>.Instance.ClearAll();
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.CloseAll();
        this.gameObject.SetActive(false);
        BtnBackToMainUI.SetActive(false);
        BtnRescan.gameObject.SetActive(false);

        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.ReScanStep01();
    }
    public void Close()
    {
        // Screen.sleepTimeout is in seconds, so the screen may dim again after 30 idle seconds
        // once the viewer closes.
        Screen.sleepTimeout = 30;

        SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus = SCENE_STATUS.OTHERS;
        SingletonMonoBehaviour<MainControl>.Instance.CamAnchor.transform.localPosition = new Vector3(5000, 5000, 5000);
        m_CameraSceneBG.SetActive(true);
        MainUI.SetActive(true);
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_my_home");

        ProfileCard.GetComponent<UI_ProfileCardUnit>().ResetBtnState();
        SingletonMonoBehaviour<ObjLoader>.Instance.ClearAll();
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.CloseAll();

        // The main UI may lack a UI_MainUIAC component, so ReturnMainUI is called only when one is
        // present.
        if (null != MainUI.GetComponent<UI_MainUIAC>())
        {
            MainUI.GetComponent<UI_MainUIAC>().ReturnMainUI();
        }
        this.gameObject.SetActive(false);
        BtnRescan.gameObject.SetActive(false);
        BtnBackToMainUI.SetActive(false);

        SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Leave_Scanning(false);
    }

    public void SetMeasurementData(JSONNode _Lines, JSONNode _Values)
    {
        // Each reading is read by its JSON key, stored, shown in the user's unit, and given its
        // measure line path.
        m_Neck_Circumference_Value = _Values["Collar Circumference"].AsFloat;
        m_MeasurementUnit01.SetValue(GetValue(m_Neck_Circumference_Value));
        // Path slots run 0 to 5 in reading order and do not follow the unit numbering, so hip uses
        // unit 05 but path 3.
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.SetupPath(0, _Lines["Collar Circumference"].AsArray, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("頸圍: " + m_Neck_Circumference_Value);

        m_Chest_Circumference_Value = _Values["Chest Circumference"].AsFloat;
        m_MeasurementUnit02.SetValue(GetValue(m_Chest_Circumference_Value));
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.SetupPath(1, _Lines["Chest Circumference"].AsArray, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("胸圍: " + m_Chest_Circumference_Value);

        m_Horizontal_Waist_Circumference_Value = _Values["Narrow Waist Circumference"].AsFloat;
        m_MeasurementUnit03.SetValue(GetValue(m_Horizontal_Waist_Circumference_Value));
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.SetupPath(2, _Lines["Narrow Waist Circumference"].AsArray, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("腰圍: " + m_Horizontal_Waist_Circumference_Value);

        m_Seat_Circumference_Value = _Values["Hip Circumference"].AsFloat;
        m_MeasurementUnit05.SetValue(GetValue(m_Seat_Circumference_Value));
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.SetupPath(3, _Lines["Hip Circumference"].AsArray, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("臀圍: " + m_Seat_Circumference_Value);

        m_Left_Upper_Arm_Circumference_Value = _Values["Left Upper Arm Circumference"].AsFloat;
        m_MeasurementUnit06.SetValue(GetValue(m_Left_Upper_Arm_Circumference_Value));
        // The upper arm is the only path that passes 1 as the last argument; every other path
        // passes 0.
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.SetupPath(4, _Lines["Left Upper Arm Circumference"].AsArray, 1);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("左臂圍: " + m_Left_Upper_Arm_Circumference_Value);

        m_Left_Thigh_Circumference_Value = _Values["Left Thigh Circumference"].AsFloat;
        m_MeasurementUnit07.SetValue(GetValue(m_Left_Thigh_Circumference_Value));
        SingletonMonoBehaviour<ModelMeasureLines>.Instance.SetupPath(5, _Lines["Left Thigh Circumference"].AsArray, 0);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("大腿圍: " + m_Left_Thigh_Circumference_Value);

        // Passing the current unit rather than -1 keeps the unit unchanged and only refreshes the
        // header, the values and the saved file.
        SwichUnit(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit);
    }

    /// <summary>
    /// if _unit = -1, toggle the user's unit between cm and inch
    /// </summary>
    /// <param name="_unit"></param>
    public void SwichUnit(int _unit)
    {
        /*  雙向開關 */
        if (_unit == -1)
        {
            // With -1 the unit flips: cm becomes inch, and any other value becomes cm.
            if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit == (int)USER_UNIT.CM)
            {
                SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit = (int)USER_UNIT.INCH;
            }
            else
                SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit = (int)USER_UNIT.CM;
        }
        m_ScanMeasurementUnit.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Lorsator.074_MyMeasurement_08") + (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit == (int)USER_UNIT.CM ? ": cm" : ": inch");

        ResetAllValue();

        // The unit is saved only into an existing User.data; without that file the change stays in
        // memory.
        if (System.IO.File.Exists(Application.persistentDataPath + "/User.data"))
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查有user data");
            JSONNode N = SimpleJSON.JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
            // The whole file is loaded and only its Unit field is overwritten, so the other saved
            // user fields are kept.
            N["Unit"].AsInt = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit;
            N.SaveToFile(Application.persistentDataPath + "/User.data");
            N.SaveToFile(Application.persistentDataPath + "/User.data");
        }
        else
        {

            return;
        }

    }

    /// <summary>
    /// Converts a stored cm reading for display. It is kept as is for cm and divided by 2.54
    /// otherwise, so 91.44 cm shows as 36 inch.
    /// </summary>
    private float GetValue(float _value)
    {
        float _shownValue = 0;

        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit == (int)USER_UNIT.CM)//user cm
        {
            //showing cm
            _shownValue = _value;
        }
        else
        {
            //showing inch
            _shownValue = _value / 2.54f;
        }

        return _shownValue;
    }

    /// <summary>
    /// Redisplays from the stored fields with the same rule as GetValue; for example, a 38.1 cm
    /// neck shows 15 in inch mode.
    /// </summary>
    private void ResetAllValue()
    {
        if (SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit == (int)USER_UNIT.CM)
        {
            m_MeasurementUnit01.SetValue(m_Neck_Circumference_Value);
            m_MeasurementUnit02.SetValue(m_Chest_Circumference_Value);
            m_MeasurementUnit03.SetValue(m_Horizontal_Waist_Circumference_Value);
            m_MeasurementUnit05.SetValue(m_Seat_Circumference_Value);
            m_MeasurementUnit06.SetValue(m_Left_Upper_Arm_Circumference_Value);
            m_MeasurementUnit07.SetValue(m_Left_Thigh_Circumference_Value);
        }
        else
        {
            /* cm*0.3937 = inch*/
            m_MeasurementUnit01.SetValue(m_Neck_Circumference_Value / 2.54f);
            m_MeasurementUnit02.SetValue(m_Chest_Circumference_Value / 2.54f);
            m_MeasurementUnit03.SetValue(m_Horizontal_Waist_Circumference_Value / 2.54f);
            m_MeasurementUnit05.SetValue(m_Seat_Circumference_Value / 2.54f);
            m_MeasurementUnit06.SetValue(m_Left_Upper_Arm_Circumference_Value / 2.54f);
            m_MeasurementUnit07.SetValue(m_Left_Thigh_Circumference_Value / 2.54f);
        }
    }

    /// <summary>
    /// Clears all eight units, including 04 and 08, which never receive a value here, and then
    /// every measure line.
    /// </summary>
    public void ResetMeasurment()
    {
        m_MeasurementUnit01.Reset();
        m_MeasurementUnit02.Reset();
        m_MeasurementUnit03.Reset();
        m_MeasurementUnit04.Reset();
        m_MeasurementUnit05.Reset();
        m_MeasurementUnit06.Reset();
        m_MeasurementUnit07.Reset();
        m_MeasurementUnit08.Reset();

        SingletonMonoBehaviour<ModelMeasureLines>.Instance.ResetAll();
    }
}
