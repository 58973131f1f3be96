/// <summary>
/// Unit of the measurements; stored as int in User.m_unit, where 0 means cm.
/// </summary>
public enum USER_UNIT
{
	CM = 0,
	INCH = 1
}
