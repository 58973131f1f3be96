/*
 * Probes internet reachability with a timed WWW request and combines the result with a server
 * status flag to drive a notification animator and continue a pending register, login or routine
 * check. LoginNetworkCheck, RegisterNetworkCheck and RoutineNetworkCheck set mode flags before
 * calling CheckStatus, while UpdateStatus records the server status and an error callback first.
 * The probe coroutine writes m_netStatus and calls Conclusion, which sends control to CB directly
 * or through NetworkFail, or to ServerFail. When m_ChinaNotInWorld is set, CB forces m_netStatus
 * to true, so the probe result is overridden there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NetReachability : SingletonMonoBehaviour<NetReachability> {

	public bool m_ChinaNotInWorld;
	public bool m_netStatus;
	public bool m_netStatusb;
	public float m_cycle = 10f;
	private float m_currCheckTime;

	public Text m_NoNetwork;
	public Text m_ReConnect;
	public Button m_BtnBack;
	/// <summary>
	/// internet check 
	/// </summary>
	// Url of internet-available resource. Must be http or https !
	private string m_ReachabilityGoogle = "http://mt0.google.com/generate_204";
	/// <summary>
	/// The URL that doInternetStuff requests; any completed response without an error counts as
	/// online.
	/// </summary>
	private string m_ReachabilityMS = "http://www.msftncsi.com/ncsi.txt";

	
	// How long (seconds) before connection timeout
	private float m_connectionTimeOut = 3f;
	

	public Animator m_unitAC;
	/// <summary>
	/// True after CB last saw the network as up; the GetIn trigger fires only while it is true, so
	/// the offline animation plays once per drop rather than on every failed check.
	/// </summary>
	public bool m_NotifyFlag;

	/// <summary>
	/// Starts true, so until UpdateStatus reports otherwise Conclusion always reaches CB.
	/// </summary>
	public bool m_ServerStatus = true;

	private bool m_flashCheck;
	public bool m_LoginFlag;
	public bool m_RegisterFlag;

	public bool m_RoutineFlag;

	/// <summary>
	/// Invoked at most once with null by ServerFail and then cleared, so a second server failure
	/// without a new UpdateStatus calls nothing.
	/// </summary>
	private System.Action<WWW> m_errorCB;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Each call starts its own coroutine; overlapping calls run side by side and each ends in its
	/// own Conclusion.
	/// </summary>
	public void CheckStatus()
	{
		if(m_ChinaNotInWorld)
        {
        	m_netStatus = true;
        }
		m_currCheckTime = 0f;
		StartCoroutine(doInternetStuff());
	}

	/// <summary>
	/// 網路有沒有連線(先偵測有沒有通 Server 的時間)
	/// </summary>
	/// <returns></returns>
	IEnumerator doInternetStuff()
    {
        float duration = 0.0f;
        float connectionTimeOut = m_connectionTimeOut;    // how long to wait

        WWW www = new WWW(m_ReachabilityMS);

        // Time is summed from frame deltas, so with the 3 s timeout at 60 fps the loop waits about
        // 180 frames before giving up.
        while (!www.isDone && duration < connectionTimeOut && www.error == null)
        {
            duration += Time.deltaTime;
            yield return 0;
        }

        if (www.error != null || duration >= connectionTimeOut)
        {
            SingletonMonoBehaviour<DebugLog>.Instance.Print("網路檢查 time out! net fail", 0);
            m_netStatus = false;
        }
        else
        {
            m_netStatus = true;
        }

        // 检查网络状态
        Conclusion();
        
    }

    public void CB()
    {
    	if(m_ChinaNotInWorld)
    	{
    		m_netStatus = true;
    	}

        // Triggers are gated on the current state name, so GetOut fires only from NetStatusIn and
        // GetIn only from NetStatusOut.
        if(m_netStatus)
        {
            // Disable notificaton!
            if (m_unitAC.GetCurrentAnimatorStateInfo(0).IsName("NetStatusIn"))
            {
	    		m_unitAC.SetTrigger("GetOut");
	    	}

            m_NotifyFlag = true;

        }else{
        	// Enable notification!
        	if(m_NotifyFlag)
        	{
	            if (m_unitAC.GetCurrentAnimatorStateInfo(0).IsName("NetStatusOut"))
	            {
		            m_unitAC.SetTrigger("GetIn");
		        }
		    }
        	
            m_NotifyFlag = false;
        }

        // 先判斷是不是要登入
        if(m_RegisterFlag)
        {
        	// Online clears m_RegisterFlag only once the register flow has actually been opened;
        	// offline opens it with false and leaves the flag set, so the next check tries again.
        	if(m_netStatus)
	        {
		        if(!SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_InRegisterFlow)
		        {
		        	SingletonMonoBehaviour<MainControl>.Instance.OpenRegisterFlow(true);
		        	m_RegisterFlag = false;
		        }
			}else{
				// 直接讓他進去 msg 上會判斷	
				if(!SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.m_InRegisterFlow)
		        {
		        	SingletonMonoBehaviour<MainControl>.Instance.OpenRegisterFlow(false);
		        }

				m_NotifyFlag = false;
			}
        }else if(m_LoginFlag){
			        	
			// Login is called whether or not the network is up, and the flag is cleared either
			// way, so a login request is consumed by one check.
			if(m_netStatus)
	        {
				SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.Login();
	        	m_LoginFlag = false;
	        }else{

				// 直接讓他進去 msg 上會判斷	
				SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.Login();

				m_NotifyFlag = false;


				m_LoginFlag = false;
			}

		}else if(m_RoutineFlag){
			// Routine checks only update m_NotifyFlag when offline, which arms the GetIn animation
			// for the next online-to-offline change.
			if(m_netStatus)
	        {
				if(m_LoginFlag)
				{
					SingletonMonoBehaviour<UI_LoginFlowControl>.Instance.Login();
					m_LoginFlag = false;

					m_NotifyFlag = true;
				}else if(m_RegisterFlag){
					SingletonMonoBehaviour<MainControl>.Instance.RegisterUI.GetComponent<UI_LoginFlowControl>().ActivateBtnByNetReachability(true);
					m_RegisterFlag = false;
					m_NotifyFlag = true;
				}
	        }else{
				m_NotifyFlag = false;
			}
		} 
		if(m_ChinaNotInWorld)
    	{
    		m_netStatus = true;
    	}
        // m_netStatusb keeps the final value after the override above.
        m_netStatusb = m_netStatus;


        // 掃描檢查時候的 Fail
        if(SingletonMonoBehaviour<MainControl>.Instance.m_CurrScenStatus == SCENE_STATUS.WAIT_SCAN_RESULT)
        {
        	// During WAIT_SCAN_RESULT an offline result aborts the scan; the native alert is
        	// skipped in the editor.
        	if(!m_netStatus)
        	{
        		if(!Application.isEditor)
        		NativeAlert.AndroidNativeAlert.ShowAlert(string.Empty, SmartLocalization.LanguageManager.Instance.GetTextValue("Cloudzet.065_Error_01"), "OK");
				SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Leave_Scanning(false);
        	}
        }


        
    }

    



    public void LoginNetworkCheck()
    {
    	if(m_ChinaNotInWorld)
    	{
    		m_netStatus = true;
    	}
    	// Login mode is made exclusive, and m_NotifyFlag is set so an offline result plays GetIn.
    	m_LoginFlag = true;
    	m_RegisterFlag = false;
    	m_RoutineFlag = false;
    	m_NotifyFlag = true;
        CheckStatus();

    }

    public void RegisterNetworkCheck()
    {
    	if(m_ChinaNotInWorld)
    	{
    		m_netStatus = true;
    	}
    	m_RegisterFlag = true;
    	m_LoginFlag = false;
    	m_RoutineFlag = false;
		// Register mode also sets m_flashCheck, which no other shown method reads.
		m_flashCheck = true;
    	m_NotifyFlag = true;
        CheckStatus();

    }


    /// <summary>
    /// Routine -> Notification, 有沒有閃都會一定 show 出來
    /// </summary>
    public void RoutineNetworkCheck()
    {
    	if(m_ChinaNotInWorld)
    	{
    		m_netStatus = true;
    	}
    	// The other mode flags are left as they are, so a pending register or login still takes
    	// precedence in CB.
    	m_RoutineFlag = true;
        CheckStatus();
    }


    public void UpdateStatus(bool _status, System.Action<WWW> _errorCB)
	{
		// The stored callback is used only if the probe then finds the network up while the server
		// is down.
		this.m_ServerStatus = _status;
		m_errorCB = _errorCB;

		CheckStatus();
	}

	private void Conclusion()
	{
		// All four combinations are covered: both down goes through NetworkFail to CB, network up
		// with server down goes to ServerFail, and server up goes straight to CB.
		if(!m_ServerStatus && !m_netStatus)// 連網不良也沒服務器反應
        {
        	NetworkFail();
        }else if(m_netStatus && !m_ServerStatus)
        {
        	ServerFail();
        }else if(m_ServerStatus)
        {
        	CB();
        }
	}

    public void ServerFail()
    {
		if(m_errorCB != null)
		{
			m_errorCB(null);
			m_errorCB = null;
		}
    }

    public void NetworkFail()
    {
        CB();
    }
}
