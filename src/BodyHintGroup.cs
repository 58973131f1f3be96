using UnityEngine;

/// <summary>
/// The body points of the model view. The web page picks one by index (clickBody#:n).
/// </summary>
public class BodyHintGroup : SingletonMonoBehaviour<BodyHintGroup>
{
	/// <summary>
	/// Focuses the body point whose m_index is _part, as if it had been clicked, but without sending
	/// anything back to the page. Hidden points count too, since the group is hidden after each load.
	/// </summary>
	public void ClickByEvnet(int _part)
	{
		foreach (CameraWork _point in GetComponentsInChildren<CameraWork>(true))
		{
			if (_point.m_index == _part)
			{
				_point.ClickByWeb();
				return;
			}
		}
		SingletonMonoBehaviour<DebugLog>.Instance.Print("No body point " + _part);
	}
}
