/// <summary>
/// Scroll direction of DregSnapperTofu3.
/// </summary>
public enum DIRECTION
{
	HORIZONTAL,
	VERTICAL
}
