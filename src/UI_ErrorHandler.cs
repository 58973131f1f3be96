using UnityEngine;

/// <summary>
/// Animated error message held by NetProtocol.m_ErrorMsgAnime. Nothing calls it: errors are shown
/// by ErrorPanel.
/// </summary>
public class UI_ErrorHandler : MonoBehaviour
{
}
