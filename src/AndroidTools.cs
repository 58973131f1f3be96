using UnityEngine;
using System;

/// <summary>
/// Birthday picker of the profile: the phone's native date picker answers with DateSelected.
/// </summary>
public class AndroidTools : MonoBehaviour
{
	static DateTime s_pickedDate;
	// The user's birthday when the date was picked; once it changes (saved, or another profile
	// loaded) the stored birthday counts again.
	static DateTime? s_birthdayWhenPicked;

	/// <summary>
	/// The picked date; until one is picked, the user's stored birthday, so saving a profile keeps it.
	/// </summary>
	public static DateTime selectedDate
	{
		get
		{
			DateTime _birthday = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday;
			return s_birthdayWhenPicked == _birthday ? s_pickedDate : _birthday;
		}
		set
		{
			s_birthdayWhenPicked = SingletonMonoBehaviour<UserManager>.Instance.m_user.m_Birthday;
			s_pickedDate = value;
		}
	}

	/// <summary>
	/// Native answer of the date picker, a date such as "1990-05-01"; shown as the profile's birthday.
	/// </summary>
	public void DateSelected(string _date)
	{
		selectedDate = DateTime.Parse(_date);
		UI_UserDataSetting _setting = SingletonMonoBehaviour<UI_UserDataSetting>.Instance;
		_setting.m_TextBirthday.text = selectedDate.ToString("yyyy-MM-dd");
		_setting.m_TextBirthday.gameObject.SetActive(true);
		_setting.m_TextBirthdayHint.gameObject.SetActive(false);
	}
}
