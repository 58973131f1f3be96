using UnityEngine;

/// <summary>
/// Which kind of build this is; a Unity_client build sends body point clicks to the web page.
/// </summary>
public class BuildVersion : SingletonMonoBehaviour<BuildVersion>
{
	public PublishVersion m_buildVersion;
}
