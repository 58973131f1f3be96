/// <summary>
/// Garment slot on the avatar.
/// </summary>
public enum CLOTHES_TYPE
{
	UP_CLOTHES,
	DOWN_CLOTHES,
	ONE_PIECE_DRESS,
	HAIR
}
