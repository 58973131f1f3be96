/// <summary>
/// Second argument of DebugLog.Print: DEBUG for development messages, RELEASE for the ones meant to
/// show in release builds too.
/// </summary>
public enum TEST_LEVEL
{
	DEBUG,
	RELEASE
}
