using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq; // need inporting Ling
using UnityEngine.UI;
using SimpleJSON;



/// <summary>
/// Card on the profile page that opens the latest scan, preferring the newest local model file and
/// asking the server only when it differs.
/// </summary>
public class UI_ProfileCardUnit : UI_CardUnit
{
    public Animator m_btnAnimator;
    // Use this for initialization
    void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    public void ClickCard()
    {
        
    }

    public void OpenBodyDetailScene()
    {
        // The loading panel is shown before the check so it covers any request sent; it is hidden
        // again only when there is no record at all.
        SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(true);
        SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.GetComponentInChildren<TextAnime>().SetLoadingSubtitle(string.Empty);
        if ( !CheckLastModel())
        {
            SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);
        }
    }


    /// <summary>
    /// Returns true when a request was sent or the result scene was opened, false only when the
    /// record list is loaded but empty.
    /// </summary>
    public bool CheckLastModel()
    {
        // if get last scaned record , continue to get model
        if (SingletonMonoBehaviour<NetProtocol>.Instance.m_records == null)
        {
            // Records are not loaded yet, so request them as a card click (the reply decides again,
            // a failure opens the newest local model); true keeps the loading panel up meanwhile.
            SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_301(true);
            return true;
        }
        
        if (SingletonMonoBehaviour<NetProtocol>.Instance.m_records.Count != 0)
        {
            string _path = Application.persistentDataPath + "/TGSModel";
            // Sorted oldest first by write time, so the last entry is the newest model. A missing
            // folder counts as no local file.
            List<FileInfo> _files = Directory.Exists(_path) ? (from f in new DirectoryInfo(_path).GetFiles() orderby f.LastWriteTime select f).ToList() : new List<FileInfo>();



            if (_files.Count > 0)
            {
                //check where is last model
                string _fileName = _files[_files.Count-1].Name;
                // The name before ".tgs" is taken as the record TID; a file without ".tgs" makes
                // IndexOf return -1 and Substring throw.
                string _fileTID = _fileName.Substring(0, _fileName.IndexOf(".tgs"));
                SingletonMonoBehaviour<DebugLog>.Instance.Print("最新的local model：" + _files[_files.Count - 1].Name);

                // Only a match with the current record TID counts as up to date; any other newest
                // file triggers a download of record 0.
                if (_fileTID != SingletonMonoBehaviour<NetProtocol>.Instance.m_currRecordTID)
                {
                    SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>server has new model: </color>" + SingletonMonoBehaviour<NetProtocol>.Instance.m_currRecordID);
                    SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_302((string)SingletonMonoBehaviour<NetProtocol>.Instance.m_records[0]["id"]);
                }
                else
                {
                    SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>local has last model...</color>");
                    SingletonMonoBehaviour<Tgscoverter>.Instance.Converter(_path+"/"+_fileName);
                    SingletonMonoBehaviour<MainControl>.Instance.m_reloadRecordScanModel = false;
                    SingletonMonoBehaviour<MainControl>.Instance.OpenScanResultScane(false,false);
                }
            }
            else
            {
                // No local file at all, so the model for record 0 is always requested.
                SingletonMonoBehaviour<DebugLog>.Instance.Print("server has new model: " + SingletonMonoBehaviour<NetProtocol>.Instance.m_currRecordID);
                SingletonMonoBehaviour<NetProtocol>.Instance.SendMessage_302((string)SingletonMonoBehaviour<NetProtocol>.Instance.m_records[0]["id"]);
            }
            

            return true;
        }

        return false;
    }

    public void UpdateLastModel()
    {
        
    }

    /// <summary>
    /// Fallback after a failed update: opens the newest local model whatever its TID, and does
    /// nothing when the folder has no files.
    /// </summary>
    public void UpdateFail()
    {
        string _path = Application.persistentDataPath + "/TGSModel";
        List<FileInfo> _files = Directory.Exists(_path) ? (from f in new DirectoryInfo(_path).GetFiles() orderby f.LastWriteTime select f).ToList() : new List<FileInfo>();

        //check where is last model
        if (_files.Count > 0)
        {
            string _fileName = _files[_files.Count - 1].Name;
            string _fileTID = _fileName.Substring(0, _fileName.IndexOf(".tgs"));
            SingletonMonoBehaviour<DebugLog>.Instance.Print("最新的local model：" + _files[_files.Count - 1].Name);
            SingletonMonoBehaviour<DebugLog>.Instance.Print("local has last model...");
            SingletonMonoBehaviour<Tgscoverter>.Instance.Converter(_path + "/" + _fileName);
            SingletonMonoBehaviour<MainControl>.Instance.OpenScanResultScane(false,false);
        }
    }


    /// <summary>
    /// 按"Download last scan result" button, open body detail scene and download model.zip
    /// </summary>
    public void DownloadLastScanData()//每次下載沒有做version更新
    {
        SingletonMonoBehaviour<UI_Manager>.Instance.OpenBodyDetaileScen();
        SingletonMonoBehaviour<ObjLoader>.Instance.DownloadObjWWW_Zip();
    }


    /// <summary>
    /// Restores scale, enabled state and visibility so the card button shows again after the result
    /// scene closes.
    /// </summary>
    public void ResetBtnState()
    {
        m_btnAnimator.transform.localScale = new Vector3(1, 1, 1);
        m_btnAnimator.enabled = true;
        m_btnAnimator.gameObject.SetActive(true);
    }

    IEnumerator ResetBtnAnimator()
    {
        // Waits 0.3 s before switching the animator back to normal update mode.
        yield return new WaitForSeconds(0.3f);
        SingletonMonoBehaviour<DebugLog>.Instance.Print("嗯...3");
        m_btnAnimator.updateMode = AnimatorUpdateMode.Normal;
    }
}
