/// <summary>
/// Region build of the app. The first value is the non-China build; CHINA signs in by phone and WeChat.
/// </summary>
public enum VERSION
{
	WORLD,
	CHINA
}
