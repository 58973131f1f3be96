/*
 * Sets the app's display language at startup and applies it across the UI. On first run, with no
 * User.data file, it maps the device language to a code. Otherwise it maps the "Language" name
 * saved in that JSON file. SwitchLanguage then changes LanguageManager, which every later
 * GetTextValue call reads. After that it rewrites the subtitle text and timings, the profile
 * ornaments, the login placeholders and hints, the EULA panels, the version and unit labels, and
 * two other singletons. Only "zh-TW", "zh-CN" and "en" get language-specific layout.
 */
using UnityEngine;
using SmartLocalization;

using UnityEngine.UI;
using System.IO;
using MaterialUI;
using SimpleJSON;

public class LocalizationFunction : MonoBehaviour 
{
	/// <summary>
	/// Subtitle players for the scan voice lines; their m_subtitles and m_StartTimes arrays are
	/// overwritten on each language switch.
	/// </summary>
	public UI_SubtitleEffect m_Subtitle01;
	public UI_SubtitleEffect m_Subtitle02;
	public UI_SubtitleEffect m_Subtitle03_1;
	public UI_SubtitleEffect m_Subtitle03_1_en;
	public UI_SubtitleEffect m_Subtitle03_2;
	public UI_SubtitleEffect m_Subtitle03_2_en;
	public UI_SubtitleEffect m_Subtitle04_1;
	public UI_SubtitleEffect m_Subtitle04_2;
	public UI_SubtitleEffect m_Subtitle05;
	public UI_SubtitleEffect m_Subtitle06;
	public UI_SubtitleEffect m_Subtitle07;
	public UI_SubtitleEffect m_Subtitle08;
	public UI_SubtitleEffect m_Subtitle09;
	
	/// <summary>
	/// Login fields whose placeholder text is filled in by SetupEmailLogin.
	/// </summary>
	public InputFieldConfigTofuVer m_emailInputField;
	public InputFieldConfigTofuVer m_PasswordInputField;
	public InputFieldConfigTofuVer m_PasswordAgainInputField;

	/// <summary>
	/// Error hints whose m_HintString is set from the current language in SetupEmailLogin.
	/// </summary>
	public TextAnime m_emailErrorHint;
	public TextAnime m_passwordErrorHint;
	public TextAnime m_passwordAgainErrorHint;
	public TextAnime m_noPasswordAgainErrorHint;
	public TextAnime m_email_or_passwordErrorHint;

	/// <summary>
	/// Decorations whose x position depends on the language, set by SetupProfileCard.
	/// </summary>
	public Image m_Profile_Card_Ornament_Left;
	public Image m_Profile_Card_Ornament_Right;

	// main menu version number
	public Text m_appVersionNum;
	/// <summary>
	/// Appended after the localized label when building m_appVersionNum's text.
	/// </summary>
	public string m_appVersionString;

	// Eula Title
	public GameObject m_TitleC;
	/// <summary>
	/// Title objects: m_TitleC is shown for both Chinese codes and m_TitleE for "en".
	/// </summary>
	public GameObject m_TitleE;
	
	// User Data Unit
	public Text m_ScanMeasurementUnit;

	// Eula Term
	public GameObject m_eulaEN;
	/// <summary>
	/// EULA containers; SwitchLanguage hides all three and then shows the one for the chosen
	/// language.
	/// </summary>
	public GameObject m_eulaTW;
	public GameObject m_eulaCN;

	/// <summary>
	/// Per-language EULA toggles; the chosen one is handed to UI_LoginFlowControl and switched on.
	/// </summary>
	public Toggle m_checkBoxEN;
	public Toggle m_checkBoxTW;
	public Toggle m_checkBoxCN;

	public GameObject m_eulaEN_Term;
	public GameObject m_eulaEN_Privacy;
	
	public GameObject m_eulaTW_Term;
	public GameObject m_eulaTW_Privacy;

	public GameObject m_eulaCN_Term;
	public GameObject m_eulaCN_Privacy;


	
	
	/// <summary>
	/// The code last passed to SwitchLanguage, including codes that match none of its branches.
	/// </summary>
	public string m_currLanguage;

	/// <summary>
	/// Get the SystemLanguage.
	/// </summary>
	/// <returns>The system language.</returns>
	public static SystemLanguage GetSystemLanguage()
	{
		// Thin static wrapper so Start reads the device language through one call.
		return Application.systemLanguage;
	}

	/// <summary> 檢查本機語系 / 已存入語系後取用 </summary>
	void Start () 
	{
		// No saved user file means first launch, so the device language decides.
		if ( !File.Exists ( Application.persistentDataPath + "/User.data" ) )
		{
			var deviceLag = GetSystemLanguage();
		    SingletonMonoBehaviour<DebugLog>.Instance.Print("Language:" + deviceLag, 0);
			// Plain Chinese and Traditional Chinese both map to "zh-TW".
			if (deviceLag == SystemLanguage.Chinese || deviceLag == SystemLanguage.ChineseTraditional)
			{
		        SwitchLanguage("zh-TW");
			}
			else if (deviceLag == SystemLanguage.ChineseSimplified)
			{
				SwitchLanguage("zh-CN");
				// Only this first-launch Simplified Chinese path sets the app version to
				// VERSION.CHINA; a saved "ChineseSimplified" does not.
				SingletonMonoBehaviour<MainControl>.Instance.m_appVersion = VERSION.CHINA;
			}
			else
			{
				SwitchLanguage("en");
			}
		}
		else
		{
			//讀取舊有json
			JSONNode userJson = JSONNode.LoadFromFile ( Application.persistentDataPath + "/User.data" );
			// With no saved language, or an empty one, no SwitchLanguage call happens here, and
			// the scene keeps whatever text it was built with.
			if ( userJson["Language"] != null && userJson["Language"] != string.Empty )
			{
				string savedLang = userJson["Language"].AsString;
				
				// The file stores SystemLanguage enum names. For example, "ChineseSimplified" maps
				// to "zh-CN", and any other name, such as "English", falls back to "en".
				if (savedLang == SystemLanguage.Chinese.ToString() || savedLang == SystemLanguage.ChineseTraditional.ToString()) 
				{
					SwitchLanguage("zh-TW");
				}
				else if ( savedLang == SystemLanguage.ChineseSimplified.ToString() )
				{
					SwitchLanguage("zh-CN");
				}
				else 
				{
					SwitchLanguage("en");
				}
			}
		}
	}
	
	void Update () 
	{
	}
	
	public void SwitchLanguage( string _lang )
	{
		// Must run first, because every GetTextValue below reads the newly selected language.
		LanguageManager.Instance.ChangeLanguage(_lang);
		m_currLanguage = _lang;

		// used to setup text contents in game
		SetupScanSubtitles(_lang);
		SetupProfileCard(_lang);
		SetupEmailLogin();

		// Hide every EULA container and panel so only the chosen language's set is visible after
		// the branches below.
		m_eulaEN.gameObject.SetActive(false);
		m_eulaTW.gameObject.SetActive(false);
		m_eulaCN.gameObject.SetActive(false);

		m_eulaEN_Term.gameObject.SetActive(false);
		m_eulaEN_Privacy.gameObject.SetActive(false);
		
		m_eulaTW_Term.gameObject.SetActive(false);
		m_eulaTW_Privacy.gameObject.SetActive(false);

		m_eulaCN_Term.gameObject.SetActive(false);
		m_eulaCN_Privacy.gameObject.SetActive(false);

		m_appVersionNum.text = LanguageManager.Instance.GetTextValue("Cloudzet.051_Setting_05") + " " + m_appVersionString;

		if ( _lang ==  "zh-TW" ) 
		{
			m_TitleC.gameObject.SetActive(true);
			m_TitleE.gameObject.SetActive(false);

			m_eulaTW_Term.gameObject.SetActive(true);
			m_eulaTW_Privacy.gameObject.SetActive(true);
			SingletonMonoBehaviour<UI_UserDataSetting>.Instance.LaguageSetTW();

			m_eulaTW.gameObject.SetActive(true);

			// Points the login flow at the toggle that is now visible and pre-checks it.
			SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_eulaCheckBox = m_checkBoxTW;
			m_checkBoxTW.isOn = true;
		}
		else if ( _lang ==  "zh-CN" )
		{
			m_TitleC.gameObject.SetActive(true);
			m_TitleE.gameObject.SetActive(false);

			m_eulaCN_Term.gameObject.SetActive(true);
			m_eulaCN_Privacy.gameObject.SetActive(true);
			SingletonMonoBehaviour<UI_UserDataSetting>.Instance.LaguageSetCn();

			m_eulaCN.gameObject.SetActive(true);

			SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_eulaCheckBox = m_checkBoxCN;
			m_checkBoxCN.isOn = true;

		}
		else if ( _lang ==  "en" )
		{
			m_TitleC.gameObject.SetActive(false);
			m_TitleE.gameObject.SetActive(true);

			m_eulaEN_Term.gameObject.SetActive(true);
			m_eulaEN_Privacy.gameObject.SetActive(true);
			SingletonMonoBehaviour<UI_UserDataSetting>.Instance.LaguageSetEn();

			m_eulaEN.gameObject.SetActive(true);
			
			SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_eulaCheckBox = m_checkBoxEN;
			m_checkBoxEN.isOn = true;
		}

		// Unit 0 shows centimetres; any other value shows inches, after the localized label.
		if ( SingletonMonoBehaviour<UserManager>.Instance.m_user.m_unit == 0 )
			m_ScanMeasurementUnit.text = LanguageManager.Instance.GetTextValue("Lorsator.074_MyMeasurement_08") + ": cm";
		else
			m_ScanMeasurementUnit.text = LanguageManager.Instance.GetTextValue("Lorsator.074_MyMeasurement_08") + ": inch";


		// Runs last, after the LaguageSet* call in the matching branch.
		SingletonMonoBehaviour<UI_UserDataSetting>.Instance.RefreshLaguageUI();
	}

	/// <summary>
	/// Fills subtitle text from the current language and sets the time offsets at which each line
	/// appears. The 01, 02 and 04–09 players are indexed in place, so their inspector arrays must
	/// already be long enough; for example, 01 and 04_2 need at least two slots.
	/// </summary>
	public void SetupScanSubtitles( string _lang )
	{
		m_Subtitle01.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.032_Voice_01-1");
		m_Subtitle01.m_subtitles[1] = LanguageManager.Instance.GetTextValue("Cloudzet.032_Voice_01-2");
		m_Subtitle02.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.033_Voice_02");

		// Chinese splits voice 03 as one line plus two, while English uses two plus one. Both
		// arrays are reallocated at matching lengths so the timing block below can write every
		// index.
		if ( _lang == "zh-TW" || _lang == "zh-CN" ) 
		{
			m_Subtitle03_1.m_subtitles = new string[1];
			m_Subtitle03_1.m_StartTimes = new float[1];
			m_Subtitle03_1.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.033_Voice_03-1-1");

			m_Subtitle03_2.m_subtitles = new string[2];
			m_Subtitle03_2.m_StartTimes = new float[2];
			m_Subtitle03_2.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.034_Voice_03-2-1");
			m_Subtitle03_2.m_subtitles[1] = LanguageManager.Instance.GetTextValue("Cloudzet.034_Voice_03-2-2");

		}
		else if ( _lang == "en" )
		{

			// m_StartTimes is resized along with m_subtitles to keep the two arrays the same
			// length.
			m_Subtitle03_1.m_StartTimes = new float[2];
			m_Subtitle03_1.m_subtitles = new string[2];
			m_Subtitle03_1.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.033_Voice_03-1-1");
			m_Subtitle03_1.m_subtitles[1] = LanguageManager.Instance.GetTextValue("Cloudzet.033_Voice_03-1-2");

			m_Subtitle03_2.m_subtitles = new string[1];
			m_Subtitle03_2.m_StartTimes = new float[1];
			m_Subtitle03_2.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.034_Voice_03-2-1");
		}

		m_Subtitle04_1.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.034_Voice_04-1");
		m_Subtitle04_2.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.034_Voice_04-2-1");
		m_Subtitle04_2.m_subtitles[1] = LanguageManager.Instance.GetTextValue("Cloudzet.034_Voice_04-2-2");
		m_Subtitle05.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.035_Voice_05");
		m_Subtitle06.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.036_Voice_06");
		m_Subtitle07.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.037_Voice_07");
		m_Subtitle08.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.038_Voice_08");
		m_Subtitle09.m_subtitles[0] = LanguageManager.Instance.GetTextValue("Cloudzet.039_Voice_09");

		// Tween的時間表計算
		if ( _lang == "zh-TW" || _lang == "zh-CN" )
		{
			m_Subtitle01.m_StartTimes[0] = 0f;
			m_Subtitle01.m_StartTimes[1] = 2.8f;
			m_Subtitle02.m_StartTimes[0] = 0f;
			m_Subtitle03_1.m_StartTimes[0] = 0f;
			m_Subtitle03_2.m_StartTimes[0] = 0f;
			m_Subtitle03_2.m_StartTimes[1] = 3f;
			m_Subtitle04_1.m_StartTimes[0] = 0f;
			m_Subtitle04_2.m_StartTimes[0] = 0f;
			m_Subtitle04_2.m_StartTimes[1] = 4.5f;
			m_Subtitle05.m_StartTimes[0] = 0f;
			m_Subtitle06.m_StartTimes[0] = 0f;
			m_Subtitle07.m_StartTimes[0] = 0f;
			m_Subtitle08.m_StartTimes[0] = 0f;
			m_Subtitle09.m_StartTimes[0] = 0f;
		}
		else if ( _lang == "en" )
		{
			m_Subtitle01.m_StartTimes[0] = 0f;
			m_Subtitle01.m_StartTimes[1] = 3f;
			m_Subtitle02.m_StartTimes[0] = 0f;
			m_Subtitle03_1.m_StartTimes[0] = 0f;
			m_Subtitle03_1.m_StartTimes[1] = 2.8f;
			m_Subtitle03_2.m_StartTimes[0] = 0f;
			m_Subtitle04_1.m_StartTimes[0] = 0f;
			m_Subtitle04_2.m_StartTimes[0] = 0f;
			m_Subtitle04_2.m_StartTimes[1] = 3.85f;
			m_Subtitle05.m_StartTimes[0] = 0f;
			m_Subtitle06.m_StartTimes[0] = 0f;
			m_Subtitle07.m_StartTimes[0] = 0f;
			m_Subtitle08.m_StartTimes[0] = 0f;
			m_Subtitle09.m_StartTimes[0] = 0f;
		}

	}

	/// <summary>
	/// Moves the two ornaments symmetrically and keeps their y. Vector3(x, y) sets z to 0. The
	/// ornaments sit at ±120 for Chinese and ±220 for English; other codes leave them where they
	/// are.
	/// </summary>
	private void SetupProfileCard( string _lang )
	{
		if ( _lang == "zh-TW" || _lang == "zh-CN" ) 
		{
			m_Profile_Card_Ornament_Left.transform.localPosition =  new Vector3( -120, m_Profile_Card_Ornament_Left.transform.localPosition.y );
			m_Profile_Card_Ornament_Right.transform.localPosition = new Vector3( 120, m_Profile_Card_Ornament_Right.transform.localPosition.y );
		}
		else if ( _lang == "en" )
		{
			m_Profile_Card_Ornament_Left.transform.localPosition =  new Vector3( -220, m_Profile_Card_Ornament_Left.transform.localPosition.y );
			m_Profile_Card_Ornament_Right.transform.localPosition = new Vector3( 220, m_Profile_Card_Ornament_Right.transform.localPosition.y );
		}
	}

	/// <summary>
	/// Takes no language argument because GetTextValue already follows the language set in
	/// SwitchLanguage.
	/// </summary>
	private void SetupEmailLogin()
	{
		m_emailInputField.m_Deselectplaceholder = LanguageManager.Instance.GetTextValue("Cloudzet.017_Email");
		m_emailInputField.m_Selectplaceholder = LanguageManager.Instance.GetTextValue("Cloudzet.017_Email");
		
		m_PasswordInputField.m_Deselectplaceholder = LanguageManager.Instance.GetTextValue("Cloudzet.018_Password");
		// The password field shows a hint text while selected and a plain label while deselected;
		// the other two fields use the same key for both.
		m_PasswordInputField.m_Selectplaceholder = LanguageManager.Instance.GetTextValue("Cloudzet.022_PasswordHint");
		
		m_PasswordAgainInputField.m_Deselectplaceholder = LanguageManager.Instance.GetTextValue("Cloudzet.019_PasswordAgain");
		m_PasswordAgainInputField.m_Selectplaceholder = LanguageManager.Instance.GetTextValue("Cloudzet.019_PasswordAgain");

		m_emailErrorHint.m_HintString = LanguageManager.Instance.GetTextValue("Cloudzet.004_EmailFormatError");
		m_passwordErrorHint.m_HintString = LanguageManager.Instance.GetTextValue("Cloudzet.004_PasswordFormatError");
		m_passwordAgainErrorHint.m_HintString = LanguageManager.Instance.GetTextValue("Cloudzet.004_PasswordNotMatch");
		// Reuses the password-again label as the hint for an empty confirmation field.
		m_noPasswordAgainErrorHint.m_HintString = LanguageManager.Instance.GetTextValue("Cloudzet.019_PasswordAgain");
		m_email_or_passwordErrorHint.m_HintString = LanguageManager.Instance.GetTextValue("Cloudzet.004_PasswordOrEmailNotMatch");

	}

	/// <summary>
	/// Hides only the term and privacy panels for all three languages; the EULA containers, titles
	/// and toggles stay as they are.
	/// </summary>
	public void CloseEula()
	{
		m_eulaEN_Term.gameObject.SetActive(false);
		m_eulaEN_Privacy.gameObject.SetActive(false);

		m_eulaTW_Term.gameObject.SetActive(false);
		m_eulaTW_Privacy.gameObject.SetActive(false);

		m_eulaCN_Term.gameObject.SetActive(false);
		m_eulaCN_Privacy.gameObject.SetActive(false);
	}
}
