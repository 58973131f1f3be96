using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder of a login InputField on the same object: m_Selectplaceholder while the field is
/// selected (the password field shows its format hint then), m_Deselectplaceholder otherwise.
/// LocalizationFunction fills both texts for the current language.
/// </summary>
public class InputFieldConfigTofuVer : MonoBehaviour
{
	public string m_Deselectplaceholder;
	public string m_Selectplaceholder;

	bool m_selected;

	// Wired to the field's Select and Deselect events.
	public void OnSelect()
	{
		m_selected = true;
	}

	public void OnDeselect()
	{
		m_selected = false;
	}

	void LateUpdate()
	{
		InputField _field = GetComponent<InputField>();
		Text _placeholder = _field != null ? _field.placeholder as Text : null;
		if (_placeholder != null)
		{
			_placeholder.text = m_selected ? m_Selectplaceholder : m_Deselectplaceholder;
		}
	}
}
