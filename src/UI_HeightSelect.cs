/// <summary>
/// The height dial: UI_WeightSelect's dial of 101 ticks, here for 100 to 200 cm.
/// </summary>
public class UI_HeightSelect : UI_WeightSelect
{
	public UI_HeightSelect()
	{
		m_startData = 100;
	}
}
