using UnityEngine;
using DG.Tweening;

/// <summary>
/// Brings the main UI (with its CanvasGroup) back when the result view closes: it fades in.
/// </summary>
public class UI_MainUIAC : MonoBehaviour
{
	public float m_duration = 0.33f;

	public void ReturnMainUI()
	{
		CanvasGroup _group = GetComponent<CanvasGroup>();
		_group.alpha = 0f;
		_group.DOFade(1f, m_duration);
	}
}
