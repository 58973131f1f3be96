/*
 * Loads 3D models into the scene and frames the camera on them. Models come from fixed local
 * paths, the newest file in persistentDataPath/TGSModel, an asynchronous load by path, or a .tgs
 * download that tries a local-network URL first and then an internet URL. Downloaded bytes are
 * written under TGSModel and passed to Tgscoverter. Loaded parts are kept in m_loaderObj, or in
 * objData for Load. SetSomeTestEffect turns and parents them and hides the loading UI, and
 * FocusOnObjects fits the camera, canvas plane and CamAnchor to their combined bounds. wwwLoading
 * decides which of the two holders FocusOnObjects reads.
 */
using System.IO;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class ObjLoader : SingletonMonoBehaviour<ObjLoader>
{

	public Material standardMaterial;
	public Text _pathText;

	/// <summary>
	/// Current model parts; SetSomeTestEffect, FocusOnObjects and ClearAll all work on this array.
	/// </summary>
	public GameObject[] m_loaderObj;

	public Transform[] m_transformObj;

	public Canvas m_3dCanvas;
	[Range(0.0f, 5.0f)]
	public float m_radius;
	[Range(0.0f, 5.0f)]
	public float m_camUpShift;

	public float m_distance;
	public Vector3 m_maxSize;

	public BodyHintGroup m_BodyHintGroupUI;


	/// <summary>
	/// Handle of the last asynchronous load; Load keeps it so the next call can destroy the
	/// previous objects.
	/// </summary>
	private ObjReader.ObjData objData;
	
	private string loadingText = string.Empty;

	/// <summary>
	/// Once DownloadObjWWW sets this, later FocusOnObjects calls measure objData instead of
	/// m_loaderObj until something resets it.
	/// </summary>
	public bool wwwLoading = false;
	private bool loading = false;

	public string m_wwwPath;
	public string m_modelLocalURL;

	private bool m_downloadLocal;

	public string m_currScanModel;

	/// <summary>
	/// Applied as a uniform scale to the first part only, and only when wwwLoading is false.
	/// </summary>
	public float m_modelScale = 10f;

	public GameObject m_ScanViewLoadingAnime;

	public GameObject m_ScanViewLoadingPanel;

	// Use this for initialization
	void Start ()
	{
		if (_pathText != null)
			_pathText.text = Application.persistentDataPath + "/obj/testSuitForTofu.obj";

		m_currScanModel = Application.persistentDataPath + "/TGSModel/vscanner_out.obj";

		// Creating the folder here lets the later WriteAllBytes calls into TGSModel succeed.
		if(!Directory.Exists(Application.persistentDataPath + "/TGSModel"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/TGSModel");
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}

	IEnumerator GoDownloadObj()
	{
		yield return null;


		string _path = Application.persistentDataPath + "/obj/testSuitForTofu.obj";
		ObjReader.use.ConvertFile(_path, false, standardMaterial);
	}

	/// <summary>
	/// 開啟本機上最後一個檔案
	/// </summary>
	public bool OpenDefaultObj()
	{
		// Files are sorted by ascending LastWriteTime, so the last entry is the newest, whatever
		// its extension; a missing folder or an empty one returns false.
		string _path = Application.persistentDataPath + "/TGSModel";
		List<FileInfo> _info;
		// Directory
        try
		{
			// 直接讀取裡頭的 TGS file
			_info = 
				new DirectoryInfo(_path).GetFiles().OrderBy(f=>f.LastWriteTime).ToList();
		}catch(DirectoryNotFoundException _err)
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print(
				"Directory not found: " + _err.Message, 0);
			return false;
		}

		// 都沒檔案
		if(_info.Count == 0)
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print(
				"本機沒有檔案...", 0);
			return false;
		}


		// 取最後一個檔案
		string _fileName = _info[_info.Count - 1].Name;

		_path = Application.persistentDataPath + "/TGSModel/" + _fileName;
		if(!File.Exists(_path))
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print(
				"本機沒有檔案...", 0);
			return false;
		}		
		

		// 載入過往掃描的最後資料
		SingletonMonoBehaviour<DebugLog>.Instance.Print(
				"本機有檔案... path = " + _path, 0);
        // Hands the file to Tgscoverter through the path overload below rather than loading it
        // directly.
        DownloadObj(_path);

		return true;
	}

	public void DownloadObj()
	{		
		// 有 OBJ 的情況下直接讀取
		string _path = Application.persistentDataPath + "/obj/testSuitForTofu.obj";

		m_loaderObj = ObjReader.use.ConvertFile(_path, false, standardMaterial);

		SetSomeTestEffect();
    }

    public void DownloadObj(string _path)
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print(
            "DownloadObj...", 0);
        SingletonMonoBehaviour<Tgscoverter>.Instance.Converter(_path);
	}


    public void OpenConverObj(string _path)
    {
        SingletonMonoBehaviour<DebugLog>.Instance.Print(
            "OpenConverFile: "+ _path, 0);

		StartCoroutine(LoadLocalFile(_path));
    }
	private IEnumerator LoadLocalFile(string _path)
	{
		m_loaderObj = ObjReader.use.ConvertFile(_path, false, standardMaterial);

		// Polls every 0.2 s until ConvertFile's first part has been assigned, then waits another
		// 0.5 s before using it.
		while(m_loaderObj[0] == null)
		{
			yield return new WaitForSeconds(0.2f);
		}

		
		yield return new WaitForSeconds(0.5f);//只是要一下而已，給他沒有意思

		SingletonMonoBehaviour<DebugLog>.Instance.Print(
			"TGS model pos = " + m_loaderObj[0].transform.position, 0);

		SetSomeTestEffect();

		FocusOnObjects();
	}


	public void DownloadObjSD()
	{
		string _path = "/storage/emulated/0/obj/jac_AP20k.obj";
		_path = "/storage/sdcard1/obj/jac_AP20k.obj";

		m_loaderObj = ObjReader.use.ConvertFile(_path, false, standardMaterial);
		SetSomeTestEffect();

		FocusOnObjects();
	}


	
	public void DownloadObjWWW(string _path)
	{
		m_BodyHintGroupUI.gameObject.SetActive(false);

		// Set before Load starts so that SetSomeTestEffect and FocusOnObjects read objData for
		// this model.
		wwwLoading = true;
		StartCoroutine(Load(_path));
	}

	public void DownloadObjLocal_Zip()
	{
		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>下載區網的檔案</color>", 0);
		// The local attempt gets 2.5 s, and noTry is reset so that one internet attempt remains
		// after it.
		DownloadTimeOut = 2.5f;
		noTry = false;
		StartCoroutine(DownloadObjWWW_ZipStep2(m_modelLocalURL, true));
	}

    /// <summary>
    /// Allows a single internet attempt: false starts a 25 s download, and once it is true the next
    /// call reports a server error instead. Example: local timeout, then internet timeout, gives
    /// local, internet, error.
    /// </summary>
    private bool noTry = false;
	public void DownloadObjWWW_Zip()
	{

        if (!noTry)
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print(
                "<color=#4496AE>下載網路上的檔案:</color> " + m_wwwPath, 0);
            DownloadTimeOut = 25;
            noTry = true;
            StartCoroutine(DownloadObjWWW_ZipStep2(m_wwwPath));
        }
        else
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>外網下載TimeOut</color> ", 0);
            SingletonMonoBehaviour<UI_ScanBodyViewer>.Instance.Close();
            SingletonMonoBehaviour<ErrorPanel>.Instance.AddScannerError(SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.077_error_ServerConnectError"));
        }
    }

    /// <summary>
    /// Shared by whichever download coroutine is running and read every frame, so a new download
    /// changes the limit of one still in progress.
    /// </summary>
    private float DownloadTimeOut = 2.5f;
	

    private IEnumerator DownloadObjWWW_ZipStep2(string _path, bool _local = false)
    {
        WWW _modelLoader = new WWW(_path);
        float timer = 0;
        bool failed = false;

        while (!_modelLoader.isDone)
        {
            // On timeout the request is abandoned and the next stage of the local-then-internet
            // chain is started.
            if (timer > DownloadTimeOut)
            {
                failed = true;
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        if (failed)
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>本地Timeout...</color>" ,0);
            DownloadObjWWW_Zip();
        }
        else
        {
            SingletonMonoBehaviour<Gtool>.Instance.LogTime("ScanFlow", "get_tgs", null, timer);


            string _responseHeader = string.Empty;
            if (_modelLoader.responseHeaders.Count > 0)
            {
                foreach (KeyValuePair<string, string> entry in _modelLoader.responseHeaders)
                {
                    SingletonMonoBehaviour<DebugLog>.Instance.Print(entry.Value + "=" + entry.Key,2);

                    // Only the first header with key STATUS is kept; if none is found, the empty
                    // string fails the match below and triggers the fallback.
                    if (entry.Key == "STATUS")
                    {
                        _responseHeader = entry.Value;
                        break;
                    }
                }
            }

            // Matches 200 as a whole word, so a status line such as "HTTP/1.1 200 OK" passes while
            // "HTTP/1.1 2000" does not.
            string pattern = @"\b200\b";
            Regex _r = new Regex(pattern,
                RegexOptions.IgnoreCase);
            Match _m = _r.Match(_responseHeader);

            SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#4496AE>_m.Success = </color>" + _m.Success, 0);

            // A non-200 answer falls back to the internet after the local download, and after the
            // internet one reports the error; only a 200 response is saved.
            if (!_m.Success)
            {
                DownloadObjWWW_Zip();
            }
            else
            {
                // The saved file is named after the current transaction ID, so a repeated ID
                // overwrites the earlier model.
                string _fileName = SingletonMonoBehaviour<NetProtocol>.Instance.m_Transaction_ID;
                _fileName = "/TGSModel/" + _fileName + ".tgs";
                SingletonMonoBehaviour<DebugLog>.Instance.Print(
                    "存在本機的檔案: " + _fileName, 0);
                string fullPath = Application.persistentDataPath + _fileName;
                File.WriteAllBytes(fullPath, _modelLoader.bytes);


                // Delay 一下下, 再讀檔案
                yield return new WaitForSeconds(0.3f);

                SingletonMonoBehaviour<Tgscoverter>.Instance.Converter(fullPath);
            }
        }
    }


    IEnumerator Load(string _path)
	{
		// Previous async objects are destroyed first, so only one Load result stays in the scene.
		loading = true;

		// Remove if last object is present
		if((objData != null) && (objData.gameObjects != null))
		{
			for(int i=0; i<objData.gameObjects.Length; i++)
			{
				Destroy(objData.gameObjects[i]);
			}
		}

		// Do objects load
		objData = ObjReader.use.ConvertFileAsync(_path, true, standardMaterial);

		// Wait until it's finished
		while(!objData.isDone)
		{
			// Progress is shown to whole percent, so a progress of 0.456 reads "Loading... 46%".
			loadingText = "Loading... " + (objData.progress * 100.0f).ToString("f0") + "%";
			// Cancel download if Escape key is pressed
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				objData.Cancel();
				loadingText = "Cancelled download";
				loading = false;
				yield break;
			}
			yield return null;
		}
		loading = false;

		// Display loaded message
		if((objData == null) || (objData.gameObjects == null))
		{
			// Error loading file
			loadingText = "Error loading file";
			yield return null;
		}
		else
		{
			// Complete!
			loadingText = "Import completed";

			// On success the async parts replace m_loaderObj and go through the same turn, parent
			// and focus steps as the other loaders.
			m_loaderObj = objData.gameObjects;
			SetSomeTestEffect();

			FocusOnObjects();
		}
    }


	public IEnumerator GetLastScanFile(WWW _file)
	{
		// Saves a fetched scan under the current record TID, converts it after a short delay, then
		// switches the result screen.
		SingletonMonoBehaviour<DebugLog>.Instance.Print(".url = " + _file.url ,0);

		string _fileName = SingletonMonoBehaviour<NetProtocol>.Instance.m_currRecordTID;
		_fileName = "/TGSModel/" + _fileName + ".tgs";
		string fullPath = Application.persistentDataPath + _fileName;
		File.WriteAllBytes(fullPath, _file.bytes);


		// Delay 一下下, 再讀檔案
		yield return new WaitForSeconds(0.3f);

        SingletonMonoBehaviour<Tgscoverter>.Instance.Converter(fullPath);

		// 將 Loading 換掉
		SingletonMonoBehaviour<MainControl>.Instance.OpenScanResultScane(false, false);
    }



	/// <summary>
	/// 這邊給他調整些比例
	/// </summary>
	public void SetSomeTestEffect()
	{
		// Each part is turned 180° about Y, so running this twice on the same parts turns them
		// back.
		int _count = m_loaderObj.Length;

		m_ScanViewLoadingAnime.SetActive(false);
		m_ScanViewLoadingPanel.SetActive(false);

		SingletonMonoBehaviour<Gtool>.Instance.LogUI("app_3davatar");
		SingletonMonoBehaviour<MainControl>.Instance.ScanResultUI.SetActive(true);

		for(int i = 0; i < _count; i++)
		{
			m_loaderObj[i].transform.Rotate(new Vector3(0f, 180f, 0f));
			m_loaderObj[i].transform.parent = gameObject.transform;
		}

		// WWW loads are tracked in objData too; Load puts their parts in m_loaderObj, so the loop
		// above has turned and parented them already.
		if(wwwLoading)
		{
			objData.gameObjects[0].transform.parent = gameObject.transform;
		}

		m_BodyHintGroupUI.gameObject.SetActive(false);
	}


	public void FocusOnObjects()
	{
		
		Camera main = Camera.main;

		Bounds bounds = new Bounds();
		if (!wwwLoading)
		{
			// Bounds start as a zero-size box at the first part's position and grow to enclose
			// every part's Renderer bounds, so each part needs a Renderer.
			m_loaderObj[0].transform.localScale = new Vector3(m_modelScale, m_modelScale, m_modelScale);

			bounds = new Bounds(m_loaderObj[0].transform.position, Vector3.zero);

			for (int i = 0; i < m_loaderObj.Length; i++)
				bounds.Encapsulate(m_loaderObj[i].GetComponent<Renderer>().bounds);
		} else {
			bounds = new Bounds(objData.gameObjects[0].transform.position, Vector3.zero);

			for (int i = 0; i < objData.gameObjects.Length; i++)
				bounds.Encapsulate(objData.gameObjects[i].GetComponent<Renderer>().bounds);
		}

		Vector3 _size = bounds.size;

		m_maxSize = _size;

		// Half the diagonal, which is the radius of a sphere enclosing the bounds.
		float objectSize = _size.magnitude / 2;

		// Horizontal field of view from the vertical one; at 60° vertical and aspect 0.5, tan 30°
		// × 0.5 ≈ 0.289 gives about 32.2°, which the next line picks as the narrower angle.
		float cameraView = 2.0f * Mathf.Atan(
			Mathf.Tan(main.fieldOfView * Mathf.Deg2Rad / 2) * main.aspect) * Mathf.Rad2Deg;

		float fov = Mathf.Min(main.fieldOfView, cameraView);

		// The distance at which the enclosing sphere fits the narrower angle; with fov 32.2°, sin
		// 16.1° ≈ 0.277 puts it at about 3.6 times the radius before m_radius scales it.
		float distance = objectSize / Mathf.Sin(fov * Mathf.Deg2Rad / 2.0f);

		// About 10f when render mathod is forward
		distance *= m_radius;

		main.transform.position = bounds.center;
		main.transform.Translate(-Vector3.forward * distance);
		main.transform.LookAt(bounds.center);

		float _newPos = main.transform.position.y;
		_newPos *= 1.0f;// 調整高度
		
		Debug.Log(bounds.center);

		// Only the z of the backed-off world position is kept and applied as a local position with
		// x and y set to zero.
		Vector3 _newCamPos = new Vector3(0, 0, main.transform.position.z);

		Debug.Log(_newCamPos);
		main.gameObject.transform.localPosition = _newCamPos;

		// 畫板深度控制
		m_3dCanvas.planeDistance = Mathf.Abs(distance) + 200;

		Debug.Log("planeDistance = " + m_3dCanvas.planeDistance);

		// 設定新的中心，並且保證原先的模型大小不會因為移動而變小
		// 把相機拉進去
		GameObject.Find("CamAnchor").transform.position = bounds.center;
		// The anchor is lowered by m_camUpShift times the height of the center; a center at y 8
		// with a shift of 0.5 moves it 4 units down.
		GameObject.Find("CamAnchor").transform.Translate(
			-Vector3.up * m_camUpShift * Mathf.Abs(bounds.center.y)
		);

		// Stored before ResetCam so that the reset returns the camera to the new anchor position.
		main.GetComponent<CameraWork>().m_OringinalCamAnchorPos = GameObject.Find("CamAnchor").transform.position;
		main.GetComponent<CameraWork>().ResetCam();

		SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff3300ff>掃描的模型座標: "+ (wwwLoading ? objData.gameObjects[0] : m_loaderObj[0]).transform.position +"</color>", 0);


		SingletonMonoBehaviour<MainControl>.Instance.LoadingPanel.SetActive(false);

		SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus = SCENE_STATUS.MODEL_VIEW;

		// Any leftover temporary OBJ in persistentDataPath is removed once a model has been shown.
		string _path = Application.persistentDataPath + "/_tempObj.obj";
		if(File.Exists(_path))
		{
			File.Delete(_path);
		}
	}

	
	
	public void ClearAll()
	{
		if(m_loaderObj == null)
		{
			SingletonMonoBehaviour<DebugLog>.Instance.Print("<color=#ff0000ff>m_loaderObj 沒有啦... </color>", 0);
		}

		SingletonMonoBehaviour<DebugLog>.Instance.Print("m_loaderObj.Length = "+m_loaderObj.Length, 0);

		int _count = m_loaderObj.Length;

		for(int i = 0; i < _count; ++i)
		{
			// Destroys every part in m_loaderObj, but the array keeps its now-destroyed entries.
			Destroy(m_loaderObj[i]);
		}

		Camera main = Camera.main;
		main.GetComponent<CameraWork>().ResetCam();


		//OK, 但是怕刪除到相機的PARENT
		GameObject.Find("CamAnchor").transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);



		// The body-hint UI is hidden here just as the loaders hide it.
		m_BodyHintGroupUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// 明確點掉, only clear CamAnchor
	/// </summary>
	public void ClearAll_II()
	{
		// The search includes inactive children and this object's own Transform, so the loop skips
		// its own Transform to keep this object alive while every descendant is destroyed.
		m_transformObj = GetComponentsInChildren<Transform>(true);
		int _count = m_transformObj.Length;

		//object == object 會導致刪掉其本身的物件！ IMPORTANT!
		for(int i = 0; i < _count; i++)
		{
			if(m_transformObj[i] != transform)//object == object 會導致刪掉其本身的物件！ IMPORTANT!
			{
				Destroy(m_transformObj[i].gameObject);
			}
		}
	}
}
