/// <summary>
/// App languages of the settings screen: English, Traditional and Simplified Chinese.
/// </summary>
public enum LANGUAGE
{
	EN,
	TC,
	SC
}
