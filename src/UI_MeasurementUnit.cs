using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the measurement list: the value in the user's unit and a selected look.
/// </summary>
public class UI_MeasurementUnit : MonoBehaviour
{
	// Row index, the same numbering as the body points and measure lines.
	public int m_index;
	public Text m_ValueText;
	public GameObject m_SelectedMark;

	public void SetValue(float _value)
	{
		m_ValueText.text = _value.ToString("0.0");
	}

	public void Reset()
	{
		m_ValueText.text = string.Empty;
	}

	public void Clicked()
	{
		m_SelectedMark.SetActive(true);
	}

	public void Unclick()
	{
		m_SelectedMark.SetActive(false);
	}

	public void UnclickMe()
	{
		Unclick();
	}
}
