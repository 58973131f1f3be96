using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;
using SimpleJSON;

/// <summary>
/// The sign-up and sign-in screen (on MainControl.RegisterUI). Its pages move with
/// UI_CUIFlowControl; NetProtocol calls back here as the requests of the login chain answer:
/// sign-in → access token (1) → profile (6) → profile entry when the profile has no height → main UI.
/// </summary>
public class UI_LoginFlowControl : SingletonMonoBehaviour<UI_LoginFlowControl>
{
	public GameObject m_LoadingPanel;
	// true = sign in, false = register (decides where the phone check 92 goes).
	public bool m_LoginFlag;
	public bool m_InRegisterFlow;
	public Toggle m_eulaCheckBox;

	// Region variants: phone and WeChat in China, email and Facebook elsewhere.
	public GameObject m_ChinaLogin;
	public GameObject m_WorldLogin;
	// Buttons that need the network.
	public Button[] m_NetButtons;

	// Pages in UI_CUIFlowControl's list.
	public int m_PhoneCodePage = 1;
	public int m_SetPasswordPage = 2;
	public int m_ProfilePage = 3;

	// Resend cooldown of the SMS code.
	public Button m_BtnResendCode;
	public Text m_ResendCDText;
	public int m_PhoneCodeCD = 60;
	public TextAnime m_PhoneCodeErrorHint;

	// Phone sign-up and sign-in (China page), SMS code page, set-password page.
	public InputField m_InputPhone;
	public InputField m_InputPhonePassword;
	public InputField m_InputCode;
	public InputField m_InputNewPassword;

	// Profile entry page.
	public InputField m_InputName;
	public Toggle m_ToggleMan;
	public InputField m_InputHeight;
	public InputField m_InputWeight;

	Coroutine m_CDCoroutine;

	string UserDataPath
	{
		get { return Application.persistentDataPath + "/User.data"; }
	}

	/// <summary>
	/// Called by MainControl.OpenRegisterFlow right after the screen is shown: starts the flow on
	/// its first page with the region's sign-in choices.
	/// </summary>
	public void SetVersion(VERSION _version)
	{
		m_ChinaLogin.SetActive(_version == VERSION.CHINA);
		m_WorldLogin.SetActive(_version != VERSION.CHINA);
		m_InRegisterFlow = true;
		m_LoadingPanel.SetActive(false);
		SingletonMonoBehaviour<UI_CUIFlowControl>.Instance.ResetAll();
	}

	/// <summary>
	/// Resumes the saved session of User.data without typing: the main UI shows while the access
	/// token (1) is asked for. A file without a session goes back to registration.
	/// </summary>
	public void Login()
	{
		JSONNode _data = JSONNode.LoadFromFile(UserDataPath);
		if (_data == null || _data["auth_token"] == null || _data["provider"] == null)
		{
			SingletonMonoBehaviour<MainControl>.Instance.OpenRegisterFlow(true);
			return;
		}
		NetProtocol _net = SingletonMonoBehaviour<NetProtocol>.Instance;
		User _user = SingletonMonoBehaviour<UserManager>.Instance.m_user;
		_net.m_LoginUserName = _user.m_LoginUserName = _data["username"];
		_net.m_auth_token = _user.m_auth_token = _data["auth_token"];
		_net.m_provider = _user.m_provider = _data["provider"];
		_user.m_unit = _data["Unit"].AsInt;
		SingletonMonoBehaviour<DebugLog>.Instance.Print("Login from User.data: " + _net.m_LoginUserName);

		CloseRegisterFlow();
		_net.SendMessage_1();
	}

	public void CheckPointSuccess_1()
	{
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_6();
	}

	/// <summary>
	/// true: the profile has no height yet, so the profile entry page opens.
	/// </summary>
	public void CheckPointSuccess_2(bool _needProfile)
	{
		if (!_needProfile)
		{
			CloseRegisterFlow();
			return;
		}
		gameObject.SetActive(true);
		m_InRegisterFlow = true;
		m_LoadingPanel.SetActive(false);
		GoToPage(m_ProfilePage);
	}

	/// <summary>
	/// Email sign-up: the first entry that is wrong shows its hint and nothing is sent, and an
	/// unticked EULA box sends nothing; else the email check (91) goes on to registration.
	/// </summary>
	public void EmailSignUp()
	{
		LocalizationFunction _loc = SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>();
		string _email = _loc.m_emailInputField.GetComponent<InputField>().text;
		string _password = _loc.m_PasswordInputField.GetComponent<InputField>().text;
		string _passwordAgain = _loc.m_PasswordAgainInputField.GetComponent<InputField>().text;
		if (!Regex.IsMatch(_email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
		{
			ShowHint(_loc.m_emailErrorHint);
			return;
		}
		if (!PasswordFormatOk(_password))
		{
			return;
		}
		if (_passwordAgain == string.Empty)
		{
			ShowHint(_loc.m_noPasswordAgainErrorHint);
			return;
		}
		if (_passwordAgain != _password)
		{
			ShowHint(_loc.m_passwordAgainErrorHint);
			return;
		}
		if (!m_eulaCheckBox.isOn)
		{
			return;
		}
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_91(_email, _password);
	}

	public void EmailSignIn()
	{
		LocalizationFunction _loc = SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>();
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_101(_loc.m_emailInputField.GetComponent<InputField>().text,
			_loc.m_PasswordInputField.GetComponent<InputField>().text);
	}

	/// <summary>
	/// Phone check (92) in register mode: a free number asks for the SMS code.
	/// </summary>
	public void PhoneSignUp()
	{
		m_LoginFlag = false;
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_92(m_InputPhone.text);
	}

	/// <summary>
	/// Phone check (92) in login mode, which signs in (101) with the password typed here.
	/// </summary>
	public void PhoneSignIn()
	{
		m_LoginFlag = true;
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.m_password = m_InputPhonePassword.text;
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_92(m_InputPhone.text);
	}

	public void ConfirmCode()
	{
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_94(m_InputCode.text);
	}

	/// <summary>
	/// Asks for the SMS code again (93); the button stays off while the cooldown counts.
	/// </summary>
	public void ResendCode()
	{
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_93();
	}

	/// <summary>
	/// Set-password page: the phone account is registered with this password (95), then signed in.
	/// </summary>
	public void PasswordSubmit()
	{
		if (!PasswordFormatOk(m_InputNewPassword.text))
		{
			return;
		}
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_95(m_InputNewPassword.text);
	}

	// The format that the password hint text states: 6 to 20 letters or numbers.
	bool PasswordFormatOk(string _password)
	{
		if (Regex.IsMatch(_password, "^[A-Za-z0-9]{6,20}$"))
		{
			return true;
		}
		ShowHint(SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>().m_passwordErrorHint);
		return false;
	}

	static void ShowHint(TextAnime _hint)
	{
		_hint.SetLoadingSubtitle(_hint.m_HintString);
	}

	/// <summary>
	/// Profile entry page's submit: the profile goes to the server with the login flag (5), whose
	/// answer calls UpdateProfileSuccess.
	/// </summary>
	public void ProfileSubmit()
	{
		User _user = SingletonMonoBehaviour<UserManager>.Instance.m_user;
		_user.m_UserName = m_InputName.text;
		_user.m_Gender = m_ToggleMan.isOn ? 1 : 2;
		_user.m_Birthday = AndroidTools.selectedDate;
		_user.m_height = ParseOrUnset(m_InputHeight.text);
		_user.m_weight = ParseOrUnset(m_InputWeight.text);
		m_LoadingPanel.SetActive(true);
		SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_5(true, false);
	}

	static float ParseOrUnset(string _text)
	{
		float _value;
		return float.TryParse(_text, out _value) ? _value : -1;
	}

	/// <summary>
	/// The profile was saved on the server: it is kept in User.data and on the main UI, then the
	/// flow ends.
	/// </summary>
	public void UpdateProfileSuccess()
	{
		UserManager _manager = SingletonMonoBehaviour<UserManager>.Instance;
		User _user = _manager.m_user;
		JSONNode _data = JSONNode.LoadFromFile(UserDataPath);
		_data["email"] = _user.m_email;
		_data["nick_name"] = _user.m_UserName;
		_data["gender"].AsInt = _user.m_Gender;
		_data["birthday"] = _user.m_Birthday.ToString("yyyy-MM-dd");
		_data["height"].AsFloat = _user.m_height;
		_data["weight"].AsFloat = _user.m_weight;
		_data["telephone"] = _user.Phone;
		_data["mobile_phone"] = _user.MobilePhone;
		_data["address"] = _user.Address;
		_data.SaveToFile(UserDataPath);

		_manager.m_UserName_MainUIProfileCard.text = _user.m_UserName;
		_manager.m_UserHeightProfileCard.text = _user.m_height.ToString();
		_manager.m_UserWeightProfileCard.text = _user.m_weight.ToString();
		SingletonMonoBehaviour<UI_UserDataSetting>.Instance.InitUI();

		CloseRegisterFlow();
	}

	void CloseRegisterFlow()
	{
		m_InRegisterFlow = false;
		m_LoadingPanel.SetActive(false);
		SingletonMonoBehaviour<MainControl>.Instance.MainUI.SetActive(true);
		gameObject.SetActive(false);
	}

	public void Email_or_PasswordError()
	{
		TextAnime _hint = SingletonMonoBehaviour<MainControl>.Instance.GetComponent<LocalizationFunction>().m_email_or_passwordErrorHint;
		_hint.SetLoadingSubtitle(_hint.m_HintString);
		m_LoadingPanel.SetActive(false);
	}

	public void PhoneCodeConfirmFail()
	{
		m_PhoneCodeErrorHint.SetLoadingSubtitle(m_PhoneCodeErrorHint.m_HintString);
		m_LoadingPanel.SetActive(false);
	}

	/// <summary>
	/// The SMS code was right; the password set there is sent with NetProtocol.SendMessage_95.
	/// </summary>
	public void PhoneCodeConfirmNext()
	{
		m_LoadingPanel.SetActive(false);
		GoToPage(m_SetPasswordPage);
	}

	/// <summary>
	/// The SMS code was sent: the code page shows, and the resend button stays off while the
	/// cooldown counts; -1 = m_PhoneCodeCD seconds.
	/// </summary>
	public void StartPhoneCodeCD_Time(int _seconds)
	{
		GoToPage(m_PhoneCodePage);
		if (_seconds < 0)
		{
			_seconds = m_PhoneCodeCD;
		}
		if (m_CDCoroutine != null)
		{
			StopCoroutine(m_CDCoroutine);
		}
		m_CDCoroutine = StartCoroutine(PhoneCodeCD(_seconds));
	}

	IEnumerator PhoneCodeCD(int _seconds)
	{
		m_BtnResendCode.interactable = false;
		for (int i = _seconds; i > 0; i--)
		{
			m_ResendCDText.text = i + "s";
			yield return new WaitForSeconds(1f);
		}
		m_ResendCDText.text = string.Empty;
		m_BtnResendCode.interactable = true;
		m_CDCoroutine = null;
	}

	public void ActivateBtnByNetReachability(bool _reachable)
	{
		foreach (Button _btn in m_NetButtons)
		{
			_btn.interactable = _reachable;
		}
	}

	void GoToPage(int _page)
	{
		UI_CUIFlowControl _pages = SingletonMonoBehaviour<UI_CUIFlowControl>.Instance;
		if (_pages.m_currIndex != _page)
		{
			_pages.GoTo(_page);
		}
	}
}
