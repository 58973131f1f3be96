/// <summary>
/// What the main scene is doing; WAIT_SCAN_RESULT lets the scan result through and blocks a cancel.
/// </summary>
public enum SCENE_STATUS
{
	OTHERS,
	SCANNING,
	WAIT_SCAN_RESULT,
	MODEL_VIEW
}
