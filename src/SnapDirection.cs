/// <summary>
/// Scroll direction of DragSnapperTofu.
/// </summary>
public enum SnapDirection
{
	Horizontal,
	Vertical
}
