using UnityEngine;

/// <summary>
/// Plays the voice clips of the scan guide. The subtitles are timed with the length PlayAudio
/// returns, so it returns one even when muted or when the clip is missing.
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
	public AudioClip[] m_clips;
	public bool m_mute;
	// Length used for a clip that is missing or empty.
	public float m_defaultLength = 3f;

	AudioSource m_source;

	public float PlayAudio(int _index)
	{
		if (m_source == null)
		{
			m_source = gameObject.AddComponent<AudioSource>();
		}
		m_source.Stop();

		AudioClip _clip = (m_clips != null && _index >= 0 && _index < m_clips.Length) ? m_clips[_index] : null;
		if (_clip == null || _clip.length <= 0f)
		{
			return m_defaultLength;
		}
		m_source.clip = _clip;
		m_source.mute = m_mute;
		m_source.Play();
		SingletonMonoBehaviour<DebugLog>.Instance.Print("Voice " + _index + (m_mute ? " (muted)" : string.Empty), (int)DebugLog.InfoType.scanDebug);
		return _clip.length;
	}

	public void StopAudio()
	{
		if (m_source != null)
		{
			m_source.Stop();
		}
	}

	public void ClickMute()
	{
		m_mute = !m_mute;
		if (m_source != null)
		{
			m_source.mute = m_mute;
		}
	}
}
