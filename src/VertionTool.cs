/*
 * Picks the backend domain. Start chooses production unless a _devServer marker file exists in
 * persistentDataPath. Hidden button handlers build m_cheatCode and toggle between dev and
 * production. Each toggle updates NetProtocol's domain, shows or hides MainControl's dev hint, and
 * creates or deletes the marker so the choice survives restarts.
 */
using System.IO;
using UnityEngine;

public class VertionTool : MonoBehaviour
{
    public int m_keyCount;
    public string m_cheatCode;
    public float loadingTime;
    public System.DateTime startTime;


    

    public string m_DomainDev = "https://dev.backend.example";

    public string m_DomainProduction = "https://api.backend.example";

    public string m_Domain = "https://api.backend.example";
    // Start is called before the first frame update
    void Start()
    {
        m_Domain = m_DomainProduction;

        string devFile = Application.persistentDataPath + "/_devServer";

        if (File.Exists(devFile))
        {
            m_Domain = m_DomainDev;
        }

        startTime = System.DateTime.Now;
    }
    

    // Update is called once per frame
    void Update()
    {
    }

    public void cheatKey()
    {
        // A separate counter path: after ten presses cheatFunction switches only the local
        // m_Domain to dev, and nothing here resets the count.
        m_keyCount += 1;
        cheatFunction();
    }

    public void cheatFunction()
    {
        if (m_keyCount >= 10)
        {

            m_Domain = m_DomainDev;
        }
    }







    public void cheatKey1()
    {
        // Only this key raises m_keyCount and runs the check. The digit keys just append, so the
        // sequence runs from one "a" to the next.
        m_cheatCode += "a";
        m_keyCount += 1;
        cheatCheck();
    }

    public void cheatKey2()
    {
        m_cheatCode += "1";
    }

    public void cheatKey3()
    {
        m_cheatCode += "2";
    }
    public void cheatKey4()
    {
        m_cheatCode += "3";
    }



    public void cheatReset()
    {
        m_cheatCode = string.Empty;
        m_keyCount = 0;
    }

    public void cheatCheck()
    {
        string devFile = Application.persistentDataPath + "/_devServer";

        // For example, "a" makes count 1 with no match and no reset. Digits then append, and the
        // closing "a" makes count 2. An exact match toggles; anything else clears both fields
        // because the count exceeds 1.
        if (m_cheatCode == "a123321a")
        {
            // The direction of the toggle follows the current domain, and the marker file is kept
            // in step with the dev state.
            if (m_Domain == m_DomainDev)
            {
                m_Domain = m_DomainProduction;
                NetProtocol.Instance.m_Domain = m_Domain;
                MainControl.Instance.m_devHint.SetActive(false);

                if (File.Exists(devFile))
                {
                    File.Delete(devFile);
                }
            }
            else
            {
                m_Domain = m_DomainDev;
                NetProtocol.Instance.m_Domain = m_Domain;
                MainControl.Instance.m_devHint.SetActive(true);

                if (!File.Exists(devFile))
                {
                    FileStream fs = File.Create(devFile);
                    fs.Close();
                }
            }

            

            m_cheatCode = string.Empty;
            m_keyCount = 0;
        }
        else
        {
            if (m_keyCount > 1)
            {
                m_cheatCode = string.Empty;
                m_keyCount = 0;
            }
        }
    }
}
