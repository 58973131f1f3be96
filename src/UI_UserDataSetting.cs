/*
 * Drives the settings screen. It fills the profile editor from the shared user record held by
 * UserManager and lets the user pick gender, height and weight through popup selectors. On save it
 * copies the edited fields back into that record and sends them with NetProtocol. When
 * UpdateProfileSuccess is called, the same fields are written into the User.data JSON file under
 * persistentDataPath, which LaguageSet also rewrites with the chosen language. Panel moves go
 * through paired UI_CUI GoNext and GoBack calls, and logout answers arrive through
 * NativeAlertListener events that OnEnable subscribes and OnDisable removes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using DG.Tweening;
using SimpleJSON;
using SmartLocalization;
using NativeAlert;

public class UI_UserDataSetting : SingletonMonoBehaviour<UI_UserDataSetting> {
	public GameObject m_MainUI;
	public GameObject m_PanelSetting;
	public GameObject m_PanelUserProfile;
	public GameObject m_PanelUserFeedback;
    public GameObject m_PanelLanguage;

	//-設置差旗
	public Button m_BtnEditProfile;
	public Toggle m_ToggleNotification;
	/// <summary>
	/// Mirrors m_ToggleNotification.isOn and changes only through ToggleSwitch.
	/// </summary>
	public bool m_bNotification;
	public Button m_BtnFeedback;
	public Button m_BtnLogout;

	//-用戶差旗
	public Button m_BtnUserPic;
	public Image m_UserPic;
	public Image m_UserPic_Card;
	/// <summary>
	/// Default avatar put on both images when the user record has an empty PicIp.
	/// </summary>
	public Sprite m_oriSprite;
	/// <summary>
	/// Sprite built from the last downloaded avatar, kept so that its texture and the sprite itself
	/// can be destroyed when a newer download replaces it.
	/// </summary>
	Sprite m_picSprite;
	public Button m_BtnSave;
	public InputField m_InputField_Name;
	public Button m_Btn_Birthday;
	public AndroidTools m_DataSelect;
	public Text m_TextBirthday;
	public Text m_TextBirthdayHint;

	public Button m_Btn_Gender;
	public GameObject m_GenderSelect;
	public Button m_Btn_Woman;
	public Button m_Btn_Man;
	/// <summary>
	/// Pending gender choice, where 1 shows the male label and 2 the female label. It is copied
	/// into the user record only by UserProfileSave, so a choice made and then left unsaved changes
	/// nothing stored.
	/// </summary>
	public int m_tempGender;
	public Text m_TextGender;
	public Text m_TextGenderHint;

	public GameObject m_HeightSelect;
	public Button m_Btn_HeightConfirm;
	public Text m_TextHeight;
	public Text m_TextHeightHint;
	public Text m_TextHeightUnit;

	public GameObject m_WeightSelect;
	public Button m_Btn_WeightConfirm;
	public Text m_TextWeight;
	public Text m_TextWeightHint;
	public Text m_TextWeightUnit;
    public InputField m_InputField_Height;
    public InputField m_InputField_Weight;

	public InputField m_InputField_Email;
	public InputField m_InputField_MobilePhone;
	public InputField m_InputField_Phone;
	public InputField m_InputField_Address;

    //-語系
    public Text m_LanguageTW;
    public Text m_LanguageCN;
    public Text m_LanguageEN;
    public Text m_LanguageTW_Select;
    public Text m_LanguageCN_Select;
    public Text m_LanguageEN_Select;
    /// <summary>
    /// Language highlighted in the list but not yet applied. LaguageSet applies it, and
    /// LaguageCancel reverts it to m_LanguagePrev, which holds the last applied or redrawn choice.
    /// </summary>
    public LANGUAGE m_Language;
    public LANGUAGE m_LanguagePrev;
    public Text m_LanguageText;
    //-意見回饋
    public InputField m_FeedbackText;
	public GameObject m_LoadingPanel;
	/// <summary>
	/// True while OnAlertFinish and OnAlertCancel are subscribed to NativeAlertListener, so
	/// OnEnable can avoid adding them a second time.
	/// </summary>
	public bool m_nativeEventEable = false;

	/// <summary>
	/// Each selector is initialised once while active, then hidden until HeightClick or WeightClick
	/// shows it. Unity runs OnEnable before Start, so the closing OnDisable call removes the alert
	/// handlers subscribed at activation; they listen again only once Logout subscribes them.
	/// </summary>
	void Start () {
		m_HeightSelect.GetComponentInChildren<UI_HeightSelect>().Init();			
		m_HeightSelect.SetActive(false);
		m_WeightSelect.GetComponentInChildren<UI_WeightSelect>().Init();
		m_WeightSelect.SetActive(false);
		OnDisable();
	}

	void Update () {
	}
	
	/// <summary>
	/// Copies the shared user record into the profile widgets. Birthday, gender, height and weight
	/// replace their hint text only when set. A default DateTime, gender 0, or a height or weight
	/// of -1 counts as unset and leaves those widgets as they are.
	/// </summary>
	public void InitUI(){//初始化

        m_InputField_Name.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
		
		// A default DateTime compares equal to any birthday that was never assigned.
		System.DateTime noBirthday=new System.DateTime();
		SingletonMonoBehaviour<DebugLog>.Instance.Print("生日： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday);
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday != noBirthday){
			m_TextBirthday.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday.ToString("yyyy-MM-dd");
			m_TextBirthday.gameObject.SetActive(true);
			m_TextBirthdayHint.gameObject.SetActive(false);
		}
		
		SingletonMonoBehaviour<DebugLog>.Instance.Print("性別： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender);
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender != 0){	
			m_TextGenderHint.gameObject.SetActive(false);
			m_TextGender.gameObject.SetActive(true);
			
			m_tempGender = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender;
			
			if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender == 1){
				m_TextGender.text = LanguageManager.Instance.GetTextValue("Cloudzet.075_Male");
			}else{
				m_TextGender.text = LanguageManager.Instance.GetTextValue("Cloudzet.075_Female");
			}
		}

		SingletonMonoBehaviour<DebugLog>.Instance.Print("身高： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height);
		// -1 marks an unset height. For example, 172 shows "172" with its unit label and hides the
		// hint.
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height != -1){
			m_TextHeight.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height.ToString();
			m_TextHeight.gameObject.SetActive(true);
			m_TextHeightHint.gameObject.SetActive(false);
			m_TextHeightUnit.gameObject.SetActive(true);
		}

		SingletonMonoBehaviour<DebugLog>.Instance.Print("體重： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight);
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight != -1){
			m_TextWeight.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight.ToString();
			m_TextWeight.gameObject.SetActive(true);
			m_TextWeightHint.gameObject.SetActive(false);
			m_TextWeightUnit.gameObject.SetActive(true);
		}

		SingletonMonoBehaviour<DebugLog>.Instance.Print("email--"+SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email+"--");
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email != null){//所有欄位都以此為準
			m_InputField_Email.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email;
			SingletonMonoBehaviour<DebugLog>.Instance.Print("email有問題? 2 "+SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email);
		}

		SingletonMonoBehaviour<DebugLog>.Instance.Print("MobilePhone： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone);
		// A lone space or the literal text "null" counts as no value and is cleared in the record
		// itself, so the field starts empty instead of showing that text.
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone== " " || SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone== "null"){
			SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone = string.Empty;
		}
		m_InputField_MobilePhone.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone.ToString();

		SingletonMonoBehaviour<DebugLog>.Instance.Print("Phone： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone);
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone== " " || SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone== "null"){
			SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone = string.Empty;
		}		
		m_InputField_Phone.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone.ToString();

		SingletonMonoBehaviour<DebugLog>.Instance.Print("Address： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.Address);
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.Address== " " || SingletonMonoBehaviour<UserManager>.Instance.m_user.Address== "null"){
			SingletonMonoBehaviour<UserManager>.Instance.m_user.Address = string.Empty;
		}
		m_InputField_Address.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.Address.ToString();

		// Only one field is locked, checking email first: if the email matches the login name, the
		// mobile phone stays editable even when it matches too.
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email == SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName){
			m_InputField_Email.interactable = false;
		}else if(SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone == SingletonMonoBehaviour<UserManager>.Instance.m_user.m_LoginUserName){
			m_InputField_MobilePhone.interactable = false;
		}

		// A non-empty PicIp is treated as a URL and downloaded. Otherwise both avatar images fall
		// back to m_oriSprite.
		if(SingletonMonoBehaviour<UserManager>.Instance.m_user.PicIp != string.Empty){
			SingletonMonoBehaviour<DebugLog>.Instance.Print("大頭照： "+SingletonMonoBehaviour<UserManager>.Instance.m_user.PicIp);
			setPicture(SingletonMonoBehaviour<UserManager>.Instance.m_user.PicIp);
		}else{
			m_UserPic.sprite = m_oriSprite;
			m_UserPic_Card.sprite = m_oriSprite;
		}
	}

	/// <summary>
	/// The download runs as a coroutine, so the avatar changes some frames later, once the request
	/// completes.
	/// </summary>
	public void setPicture(string _path){
		StartCoroutine(downloadImg(_path));
	}

	/// <summary>
	/// Sets both avatar images directly. Unlike downloadImg it leaves m_picSprite alone, so the
	/// last downloaded sprite is kept until the next download replaces it.
	/// </summary>
	public void setPicture(Sprite _image){
		m_UserPic.sprite = _image;
		m_UserPic_Card.sprite = _image;	
	}

	/// <summary>
	/// Waits for the request, saves the raw bytes as headPic.jpg under persistentDataPath, then
	/// crops the loaded texture to its centred square so the avatar is not stretched. On a request
	/// error it logs the error, destroys the texture and stops, leaving the current avatar in
	/// place.
	/// </summary>
	IEnumerator  downloadImg(string url){
		Texture2D texture = new Texture2D(1,1);
		WWW www = new WWW(url);
		yield return www;
		www.LoadImageIntoTexture(texture);

        if(www.error!=null){
			SingletonMonoBehaviour<DebugLog>.Instance.Print(www.error);
			Destroy(texture);
			yield break;
		}

        // 先將網路上的圖片存到本地端
        File.WriteAllBytes(Application.persistentDataPath+ "/headPic.jpg",www.bytes);

		// For a 300x200 image, edge is 200, oriX is (300-200)/2 = 50 and oriY is 0, which selects
		// the centre 200x200 square. A portrait image is cropped vertically in the same way.
		int edge;
		int oriX;
		int oriY;
		if(texture.width > texture.height){
			edge = texture.height;
			oriX = (texture.width - texture.height)/2;
			oriY = 0;
		}else{
			edge = texture.width;
			oriX = 0;
			oriY = (texture.height - texture.width)/2;
		}

		// The 0.5, 0.5 pivot centres the sprite on the cropped square.
		Sprite image = Sprite.Create(texture, new Rect(oriX, oriY, edge, edge), new Vector2(0.5f, 0.5f));
        m_UserPic.sprite = image;
		m_UserPic_Card.sprite = image;
		// Only the newest picture is shown, so the one downloaded before goes with its texture.
		if(m_picSprite != null){ Destroy(m_picSprite.texture); Destroy(m_picSprite); }
		m_picSprite = image;

		SingletonMonoBehaviour<DebugLog>.Instance.Print("set user pic");

	}

	public void ToggleSwitch(){
		if(m_ToggleNotification.isOn){
			NotificationTurnOn();
		}else{
			NotificationTurnOff();
		}
	}
	private void NotificationTurnOn(){
		m_bNotification = true;

	}
	private void NotificationTurnOff(){
		m_bNotification = false;
	}

	/// <summary>
	/// Both the settings panel and the profile panel advance together. BackToSettingPanel and
	/// UpdateProfileSuccess undo this with GoBack on every sub-panel.
	/// </summary>
	public void OpenEditProfilePanel(){
		m_PanelSetting.GetComponent<UI_CUI>().GoNext();
		m_PanelUserProfile.GetComponent<UI_CUI>().GoNext();

        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_editProfile");
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_OpenEditProfilePanel");
    }

	public void OpenFeedbackPanel(){
		m_PanelSetting.GetComponent<UI_CUI>().GoNext();
		m_PanelUserFeedback.GetComponent<UI_CUI>().GoNext();

        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_feedback");
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_OpenFeedbackPanel");
    }

    public void OpenLanguageSetting()
    {
        m_PanelSetting.GetComponent<UI_CUI>().GoNext();
        m_PanelLanguage.GetComponent<UI_CUI>().GoNext();

        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_language");
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_OpenLanguageSetting");
    }

    /// <summary>
    /// Calls GoBack on every sub-panel, whichever one was opened, then reruns InitUI to refill the
    /// widgets from the stored user record.
    /// </summary>
    public void BackToSettingPanel(){
		m_PanelSetting.GetComponent<UI_CUI>().GoBack();
		m_PanelUserFeedback.GetComponent<UI_CUI>().GoBack();
		m_PanelUserProfile.GetComponent<UI_CUI>().GoBack();
        m_PanelLanguage.GetComponent<UI_CUI>().GoBack();

        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_Setting");
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_BackToSettingPanel");

        InitUI();		
	}
	
	/// <summary>
	/// Plays this panel's exit animation while fading the main UI's CanvasGroup back to fully
	/// opaque over 0.33 seconds. OpenSettingPanel does the reverse.
	/// </summary>
	public void BackToMainUI(){
		GetComponent<Animator>().Play("CommonPanel_Up_Down_GetOut", 0);
		SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_my_home");
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_BackToMainUI");

        m_MainUI.GetComponent<CanvasGroup>().DOFade(1f,0.33f);
	}

	/// <summary>
	/// Fades the main UI to transparent over the same 0.33 seconds that the panel's entry animation
	/// plays.
	/// </summary>
	public void OpenSettingPanel(){
        SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_Setting");
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_setting");

        GetComponent<Animator>().Play("CommonPanel_Up_Down_GetIn", 0);
		m_MainUI.GetComponent<CanvasGroup>().DOFade(0f,0.33f);
	}

	/// <summary>
	/// Shows the gender popup and wires its two buttons. Whichever choice handler runs then removes
	/// all listeners from both buttons before hiding the popup.
	/// </summary>
	public void GednderClick(){
		m_GenderSelect.SetActive(true);
        m_Btn_Woman.onClick.AddListener(GenderWoman);
        m_Btn_Man.onClick.AddListener(GenderMan);
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_Gednder");
    }

	public void GenderWoman(){
		m_TextGender.text = LanguageManager.Instance.GetTextValue("Cloudzet.075_Female");
		// 2 is stored for female and 1 for male, matching how InitUI reads m_Gender.
		m_tempGender = 2;

		m_TextGender.gameObject.SetActive(true);
		m_TextGenderHint.gameObject.SetActive(false);

		//初始化sellectUI
		m_Btn_Woman.onClick.RemoveAllListeners();
		m_Btn_Man.onClick.RemoveAllListeners();

		m_GenderSelect.SetActive(false);
	}

	public void GenderMan(){
		m_TextGender.text = LanguageManager.Instance.GetTextValue("Cloudzet.075_Male");
		m_tempGender = 1;

		m_TextGender.gameObject.SetActive(true);
		m_TextGenderHint.gameObject.SetActive(false);
		
		//初始化sellectUI
		m_Btn_Woman.onClick.RemoveAllListeners();
		m_Btn_Man.onClick.RemoveAllListeners();

		m_GenderSelect.SetActive(false);
	}

	/// <summary>
	/// Shows the height selector preset to the stored height cast to int, so 172.5 opens at 172.
	/// HeightConfirm removes the confirm listener again.
	/// </summary>
	public void HeightClick(){
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_Height");

        m_HeightSelect.SetActive(true);

		m_Btn_HeightConfirm.onClick.AddListener(HeightConfirm);

        m_HeightSelect.GetComponentInChildren<UI_HeightSelect>().SetTo((int)SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height);	
	}

	public void HeightConfirm(){
		// Only the label changes here. UserProfileSave later parses this text back into the user
		// record.
		m_TextHeight.text = m_HeightSelect.GetComponentInChildren<UI_HeightSelect>().GetValue().ToString();

		m_TextHeight.gameObject.SetActive(true);
		m_TextHeightHint.gameObject.SetActive(false);
		m_TextHeightUnit.gameObject.SetActive(true);

		//初始化sellectUI
		m_Btn_HeightConfirm.onClick.RemoveAllListeners();
		m_HeightSelect.SetActive(false);
	}

	/// <summary>
	/// Same pattern as HeightClick: the stored weight, cast to int, presets the selector, and
	/// WeightConfirm drops the listener.
	/// </summary>
	public void WeightClick(){
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_Weight");

        m_WeightSelect.SetActive(true);

		m_Btn_WeightConfirm.onClick.AddListener(WeightConfirm);

        m_WeightSelect.GetComponentInChildren<UI_WeightSelect>().SetTo((int)SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight);
	}

	public void WeightConfirm(){
		// Only the label changes here. UserProfileSave later parses this text back into the user
		// record.
		m_TextWeight.text = m_WeightSelect.GetComponentInChildren<UI_WeightSelect>().GetValue().ToString();

		m_TextWeight.gameObject.SetActive(true);
		m_TextWeightHint.gameObject.SetActive(false);
		m_TextWeightUnit.gameObject.SetActive(true);

		//初始化sellectUI
		m_Btn_WeightConfirm.onClick.RemoveAllListeners();
		m_WeightSelect.SetActive(false);
	}

	/// <summary>
	/// Copies every edited widget into the shared user record, sends it with NetProtocol and shows
	/// the loading panel, which UpdateProfileSuccess hides again. Height and weight are parsed from
	/// their labels only when non-empty; for example, "65" becomes 65f and is also shown on the
	/// profile card.
	/// </summary>
	public void UserProfileSave(){
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_ProfileSave");

        // The chained assignment writes the name into both the user record and the main UI profile
        // card.
        SingletonMonoBehaviour<UserManager>.Instance.m_UserName_MainUIProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName = m_InputField_Name.text;
		SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender = m_tempGender;
		// The birthday is taken from the static date picker selection, not from m_TextBirthday.
		SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday = AndroidTools.selectedDate;
		if(m_TextHeight.text!=string.Empty){
			SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height = System.Single.Parse(m_TextHeight.text);
			SingletonMonoBehaviour<UserManager>.Instance.m_UserHeightProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height.ToString();
		}		
		if(m_TextWeight.text!=string.Empty){
			SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight = System.Single.Parse(m_TextWeight.text);
			SingletonMonoBehaviour<UserManager>.Instance.m_UserWeightProfileCard.text = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight.ToString();
		}
		
		SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone = m_InputField_Phone.text;
		SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone = m_InputField_MobilePhone.text;
		SingletonMonoBehaviour<UserManager>.Instance.m_user.Address = m_InputField_Address.text;
		SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email = m_InputField_Email.text;
		
		SingletonMonoBehaviour<NetProtocol>.Instance.m_EditorFlag = true;
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_5(false, true);

		m_LoadingPanel.SetActive(true);
		m_LoadingPanel.GetComponentInChildren<TextAnime>().SetLoadingSubtitle("Updating Profile...",false);

	}
	/// <summary>
	/// Writes the saved fields into User.data so the local copy matches what was sent. It then
	/// hides the loading panel, pops every sub-panel and leaves the settings screen.
	/// </summary>
	public void UpdateProfileSuccess(){
		//儲存local端資料
		JSONNode root = JSONNode.LoadFromFile(Application.persistentDataPath+"/User.data");
		root["email"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_email;
		root["nick_name"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_UserName;
		// Gender, height and weight go in as JSON numbers; the birthday is stored as text in the
		// same yyyy-MM-dd form that InitUI shows.
		root["gender"].AsInt = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Gender;
		root["birthday"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday.ToString("yyyy-MM-dd");
		root["height"].AsFloat = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_height;
		root["weight"].AsFloat = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_weight;
		root["telephone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Phone;
		root["mobile_phone"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.MobilePhone;
		root["address"] = SingletonMonoBehaviour<UserManager>.Instance.m_user.Address;
		root.SaveToFile(Application.persistentDataPath+"/User.data");

        m_LoadingPanel.SetActive(false);

        m_PanelSetting.GetComponent<UI_CUI>().GoBack();
		m_PanelUserFeedback.GetComponent<UI_CUI>().GoBack();
		m_PanelUserProfile.GetComponent<UI_CUI>().GoBack();
		m_PanelLanguage.GetComponent<UI_CUI>().GoBack();

        BackToMainUI();
    }
	/// <summary>
	/// Only sends the request. RefreshUserData is the call that pushes the record into the widgets.
	/// </summary>
	public void GetUserData(){
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_6();
	}

	public void RefreshUserData(){		
		InitUI();
	}

	/// <summary>
	/// Outside the editor, a native alert shows the localised confirmation text before the message
	/// is sent. The input is cleared right after sending, without waiting for any reply.
	/// </summary>
	public void UserFeedbackSend(){

        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_FeedbackSend");

        if (!Application.isEditor)
        {
            AndroidNativeAlert.ShowAlert(string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.064_Feedback_03"), "OK");
        }
        SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_501(m_FeedbackText.text);
		m_FeedbackText.text=string.Empty;
	}

	/// <summary>
	/// Marks English as the pending choice in the list only; nothing is applied or saved until
	/// LaguageSet.
	/// </summary>
	public void LaguageSetEn()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_LaguageSetEn");

        LaguageClear();
        m_Language = LANGUAGE.EN;
        m_LanguageEN_Select.gameObject.SetActive(true);
        m_LanguageEN.gameObject.SetActive(false);
    }

	/// <summary>
	/// Marks Traditional Chinese as pending, stored as LANGUAGE.TC.
	/// </summary>
	public void LaguageSetTW()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_LaguageSetTW");

        LaguageClear();
        m_Language = LANGUAGE.TC;
        m_LanguageTW_Select.gameObject.SetActive(true);
        m_LanguageTW.gameObject.SetActive(false);
    }

	/// <summary>
	/// Marks Simplified Chinese as pending, stored as LANGUAGE.SC.
	/// </summary>
	public void LaguageSetCn()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_LaguageSetCn");

        LaguageClear();
        m_Language = LANGUAGE.SC;
        m_LanguageCN_Select.gameObject.SetActive(true);
        m_LanguageCN.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets all three entries to unselected, so the setter that calls this leaves exactly one
	/// selected label visible.
	/// </summary>
	public void LaguageClear(){
        m_LanguageEN_Select.gameObject.SetActive(false);
        m_LanguageEN.gameObject.SetActive(true);
        m_LanguageTW_Select.gameObject.SetActive(false);
        m_LanguageTW.gameObject.SetActive(true);
        m_LanguageCN_Select.gameObject.SetActive(false);
        m_LanguageCN.gameObject.SetActive(true);
    }

    /// <summary>
    /// Applies the pending language: it switches localisation, stores the SystemLanguage name under
    /// "Language" in User.data and updates the label. Without an existing User.data, nothing is
    /// switched or saved and m_LanguagePrev keeps the old value.
    /// </summary>
    public void LaguageSet()
    {
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_LaguageSet");

        string tempLaguage = string.Empty;
        JSONNode root;
        if (File.Exists(Application.persistentDataPath + "/User.data"))
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("檢查有user data");

            root = JSONNode.LoadFromFile(Application.persistentDataPath + "/User.data");
        }
        else
        {
            return;
        }

        switch (m_Language)
        {
            case LANGUAGE.EN:
                // For EN this switches to the "en" code and stores "English" in the file.
                SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>().SwitchLanguage("en");
                root["Language"] = SystemLanguage.English.ToString();
                m_LanguageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.079_Laguage_EN");
                break;

            case LANGUAGE.TC:
                SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>().SwitchLanguage("zh-TW");
                root["Language"] = SystemLanguage.ChineseTraditional.ToString();
                m_LanguageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.079_Laguage_TW");
                break;

            case LANGUAGE.SC:
                SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>().SwitchLanguage("zh-CN");
                m_LanguageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.079_Laguage_CN");
                root["Language"] = SystemLanguage.ChineseSimplified.ToString();
                break;
        }
        // The language recorded here is what LaguageCancel later reverts to.
        m_LanguagePrev = m_Language;
        root.SaveToFile(Application.persistentDataPath + "/User.data");
        RefreshLaguageUI();
    }

    /// <summary>
    /// Restores the last applied language and redraws the list to match.
    /// </summary>
    public void LaguageCancel()
    {
        m_Language = m_LanguagePrev;

        RefreshLaguageUI();
    }

    /// <summary>
    /// Redraws the selection by calling the matching setter, so each redraw also logs that setter's
    /// click event with Gtool.
    /// </summary>
    public void RefreshLaguageUI()
    {
        switch (m_Language)
        {
            case LANGUAGE.EN:
                LaguageSetEn();
                m_LanguageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.079_Laguage_EN");
                break;

            case LANGUAGE.TC:
                LaguageSetTW();
                m_LanguageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.079_Laguage_TW");
                break;

            case LANGUAGE.SC:
                LaguageSetCn();
                m_LanguageText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.079_Laguage_CN");
                break;
        }
        m_LanguagePrev = m_Language;
    }

    /// <summary>
    /// Subscribes the alert handlers through OnEnable before showing the Yes/No native alert, so
    /// the answer reaches OnAlertFinish. In the editor, LogoutConfirm runs at once and ends with
    /// OnDisable, and the following OnEnable subscribes the handlers again.
    /// </summary>
    public void Logout(){
        SingletonMonoBehaviour<Gtool>.Instance.LogEvent("Setting", "btn_click", "btn_Logout");

        if (Application.isEditor)
        {
            LogoutConfirm();
        }

        OnEnable();

        AndroidNativeAlert.ShowAlert(string.Empty, LanguageManager.Instance.GetTextValue("Cloudzet.050_Setting_04"), "Yes", "No");
    }

    /// <summary>
    /// Leaves the settings panel, clears the login flag, fades the main UI back in and opens the
    /// register flow with the current network status. It then resets the main panel and the user
    /// record and drops the alert handlers.
    /// </summary>
    private void LogoutConfirm(){
		//切UI
		GetComponent<Animator>().Play("CommonPanel_Up_Down_GetOut", 0);
		SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_LoginFlag = false;

		m_MainUI.GetComponent<CanvasGroup>().DOFade(1f,0.33f);
        SingletonMonoBehaviour<MainControl>.Instance.OpenRegisterFlow(SingletonMonoBehaviour<NetReachability>.Instance.m_netStatus);
        SingletonMonoBehaviour<UI_MainPanel>.Instance.Reset();
        SingletonMonoBehaviour<UserManager>.Instance.m_user.Reset();

        OnDisable();
    }

	/// <summary>
	/// Guarded by m_nativeEventEable, so repeated calls add each handler only once.
	/// </summary>
	void OnEnable(){
		if(m_nativeEventEable==false){
			SingletonMonoBehaviour<DebugLog>.Instance.Print("啟用登出開關偵測", 2);
			
			NativeAlertListener.onCancel += OnAlertCancel;
			NativeAlertListener.onFinish += OnAlertFinish;
			
			m_nativeEventEable = true;
		}		
	}

	/// <summary>
	/// Runs without a check, because removing a handler that is not subscribed leaves a C# event
	/// unchanged. This lets it follow any alert outcome.
	/// </summary>
	void OnDisable(){
		SingletonMonoBehaviour<DebugLog>.Instance.Print("關閉登出開關偵測", 2);
		NativeAlertListener.onFinish -= OnAlertFinish;
		NativeAlertListener.onCancel -= OnAlertCancel;
		m_nativeEventEable = false;
	}


	#region 原生UI
	/// <summary>
	/// Compares against the exact button labels passed in Logout. Any other label leaves the
	/// handlers subscribed.
	/// </summary>
	void OnAlertFinish(string clickedBtn){
		SingletonMonoBehaviour<DebugLog>.Instance.Print("Native 被按了..."+clickedBtn);
		if(clickedBtn == "Yes"){
			LogoutConfirm();

		}else if(clickedBtn == "No"){
			OnDisable();			
		}
	}
	
	/// <summary>
	/// Dismissing the alert drops the handlers and leaves the user logged in.
	/// </summary>
	void OnAlertCancel(){//取消登出		
		SingletonMonoBehaviour<DebugLog>.Instance.Print("取消登出", 2);
		OnDisable();

	}
	#endregion
}
