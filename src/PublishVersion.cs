/// <summary>
/// Kind of build: the phone app, or the viewer embedded in a web page (Unity_client).
/// </summary>
public enum PublishVersion
{
	Android_app,
	Unity_client
}
