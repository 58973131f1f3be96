/// <summary>
/// Place of a UI_CUI panel in a flow: waiting, on screen, or moved out.
/// </summary>
public enum CUI_STATE
{
	UN_USE,
	CURRENT_USER,
	OUT
}
