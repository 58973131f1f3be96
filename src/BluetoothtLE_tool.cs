using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Searches for scanner rooms over Bluetooth LE. Each room advertises "&lt;id&gt; &lt;session_key&gt;";
/// the first one found becomes the current scanner, every one gets a card, and when the scan window
/// ends the scan flow decides by the number found.
/// </summary>
public class BluetoothtLE_tool : SingletonMonoBehaviour<BluetoothtLE_tool>
{
	// Editor test: no Bluetooth, the room is NetProtocol's sample scanner.
	public bool m_pc_Test;
	public float m_scanTime = 3f;

	// IDs of the scanners found in the current scan.
	public List<string> m_ScannerList = new List<string>();
	public string m_ScannerName;
	public string m_ScannerID;
	public string m_ScannerSessionKey;

	Coroutine m_checkCoroutine;

	public void BLScan()
	{
		CancelScanning();
		m_checkCoroutine = StartCoroutine(ScanWindow());
		if (m_pc_Test)
		{
			NetProtocol _net = SingletonMonoBehaviour<NetProtocol>.Instance;
			AddScanner(_net.m_Scanner_Name, _net.m_ScannerID, _net.m_session_key);
		}
		else
		{
			OnScan();
		}
	}

	IEnumerator ScanWindow()
	{
		yield return new WaitForSeconds(m_scanTime);
		// Cleared first: the check point may call CancelScanning, which must not stop this coroutine.
		m_checkCoroutine = null;
		StopScan();
		SingletonMonoBehaviour<UI_ScanFlowControl>.Instance.Step_01_CheckPoint(m_ScannerList.Count);
	}

	public void OnScan()
	{
		BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(null, null, (_address, _name, _rssi, _data) =>
		{
			string[] _adv = Encoding.UTF8.GetString(_data).Split(' ');
			if (_adv.Length >= 2)
			{
				AddScanner(_name, _adv[0], _adv[1]);
			}
		});
	}

	void AddScanner(string _name, string _id, string _sessionKey)
	{
		// A room is reported again while the scan goes on.
		if (m_ScannerList.Contains(_id))
		{
			return;
		}
		SingletonMonoBehaviour<DebugLog>.Instance.Print("Scanner found: " + _name + " " + _id, (int)DebugLog.InfoType.scanDebug);
		// UI_ScanRoom fills the first card from these fields, so they are set before AddRoom.
		if (m_ScannerList.Count == 0)
		{
			m_ScannerName = _name;
			m_ScannerID = _id;
			m_ScannerSessionKey = _sessionKey;
		}
		m_ScannerList.Add(_id);
		SingletonMonoBehaviour<UI_ScanRoom>.Instance.AddRoom(_name, _id, _sessionKey);
	}

	public void StopScan()
	{
		if (!m_pc_Test)
		{
			BluetoothLEHardwareInterface.StopScan();
		}
	}

	/// <summary>
	/// Stops the scan and drops the scanners found and the pending check, so a cancelled flow is
	/// not moved on later.
	/// </summary>
	public void CancelScanning()
	{
		StopScan();
		if (m_checkCoroutine != null)
		{
			StopCoroutine(m_checkCoroutine);
			m_checkCoroutine = null;
		}
		m_ScannerList.Clear();
	}
}
