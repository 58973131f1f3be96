/*
 * Cycles the project's quality levels on each call and shows the current level's name in a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShadowSwitch : MonoBehaviour
{
    public GameObject targetOn;
    public GameObject targetOff;
    private int mQualityLevel;
    private int mQualityLevelCount;
    public Text m_QualityName;
    void Start()
    {
        mQualityLevel = QualitySettings.GetQualityLevel();
        mQualityLevelCount = QualitySettings.names.Length;

        m_QualityName.text = QualitySettings.names[mQualityLevel];
    }

    public void ShadowSwith()
    {
        mQualityLevel++;
        // Wrapping keeps the index within the names array. With six levels, stepping past 5
        // reaches 6, equal to the count, and returns to 0.
        if (mQualityLevel == mQualityLevelCount)
        {
            mQualityLevel = 0;
        }

        m_QualityName.text = QualitySettings.names[mQualityLevel];
        QualitySettings.SetQualityLevel(mQualityLevel, true);
    }
}
