/*
 * Receives strings from the hosting web page and turns them into scene actions, and sends body
 * part numbers back to the page. Incoming messages take the form "command#:argument", and Parser
 * dispatches clickBody, resetCamera and loadObj.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebDataTransfer : SingletonMonoBehaviour<WebDataTransfer>
{
    public string m_ClientData;
    public Text m_testText;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void SetClientData(string _data)
    {
        m_testText.gameObject.SetActive(true);
        // Only displays the raw data on m_testText; m_ClientData is not written here.
        m_testText.text = "啊呀你送了什麼了??  " + _data ;
    }
    public void SendToUityWeb(string _data)
    {
        Parser(_data);
    }

    public void SendToWeb(int _bodyPart)
    {
        // Calls the page's JavaScript function focusBody with the part number.
        Application.ExternalCall("focusBody", _bodyPart);
    }

    void Parser(string _data)
    {
        string[] stringSeparators = new string[] { "#:" };
        // For example, "clickBody#:3" splits into ["clickBody", "3"]. A clickBody or loadObj
        // message without the separator throws on data[1], a non-numeric part throws in int.Parse,
        // and unknown commands are ignored.
        var data = _data.Split(stringSeparators, System.StringSplitOptions.None);
        if (data[0] == "clickBody")
        {
            Debug.Log("從web點了：" + data[1] + " 部位");

            BodyHintGroup.Instance.ClickByEvnet(int.Parse(data[1]));
        }
        else if (data[0] == "resetCamera")
        {
            Camera.main.GetComponent<CameraWork>().ResetCam();
        }
        else if (data[0] == "loadObj")
        {
            ObjLoader.Instance.DownloadObjWWW(data[1]);
        }
    }
}
