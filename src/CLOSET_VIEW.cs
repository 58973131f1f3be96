/// <summary>
/// Closet view of a UI_ViewBtn; the value is the index of the UI_ClothesPanel content panel it shows.
/// </summary>
public enum CLOSET_VIEW
{
	UP_CLOTHES,
	DOWN_CLOTHES
}
