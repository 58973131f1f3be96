// Stand-in for the Bluetooth LE hardware plug-in (BluetoothLEHardwareInterface): there is no radio
// here. Initialize creates the GameObject "BluetoothLEReceiver" whose component answers on later
// frames (onReady, or onError while BluetoothOff is set); a scan reports the scanner rooms listed in
// the shared scanners file (lines "<id> <name> <session_key>", '#' comments) as peripherals.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class BluetoothLEHardwareInterface
{
	/// <summary>Host setting: Bluetooth is switched off, so Initialize reports an error.</summary>
	public static bool BluetoothOff;

	/// <summary>Host setting: the scanners file; null = walk up from the current directory to stubs/scanners.txt.</summary>
	public static string ScannersFile;

	static BluetoothLEReceiver s_receiver;

	static BluetoothLEReceiver Receiver()
	{
		if (s_receiver == null)
		{
			GameObject go = new GameObject("BluetoothLEReceiver");
			s_receiver = go.AddComponent<BluetoothLEReceiver>();
		}
		return s_receiver;
	}

	public static void Initialize(bool asCentral, bool asPeripheral, Action action, Action<string> errorAction)
	{
		Receiver().Later(0f, () =>
		{
			if (BluetoothOff)
			{
				if (errorAction != null) errorAction("Bluetooth LE not enabled");
			}
			else if (action != null) action();
		});
	}

	/// <summary>Destroys the receiver object (at the end of the frame, like any Destroy).</summary>
	public static void FinishDeInitialize()
	{
		if (s_receiver != null) UnityEngine.Object.Destroy(s_receiver.gameObject);
		s_receiver = null;
	}

	/// <summary>
	/// Reports every scanner of the scanners file, one after another on later frames: onFoundWithData
	/// (address, name, rssi, UTF-8 of "&lt;id&gt; &lt;session_key&gt;") when given, else onFound(address, name).
	/// The service UUIDs are not checked.
	/// </summary>
	public static void ScanForPeripheralsWithServices(string[] serviceUUIDs, Action<string, string> onFound,
		Action<string, string, int, byte[]> onFoundWithData)
	{
		BluetoothLEReceiver receiver = Receiver();
		receiver.CancelScan();
		if (BluetoothOff)
		{
			Debug.Log("[bluetooth] scan: Bluetooth LE not enabled");
			return;
		}
		List<Scanner> scanners = ReadScanners();
		for (int i = 0; i < scanners.Count; i++)
		{
			Scanner s = scanners[i];
			string address = Address(s.Id);
			int rssi = -50 - 5 * i;
			receiver.Later(0.2f + 0.1f * i, () =>
			{
				if (onFoundWithData != null) onFoundWithData(address, s.Name, rssi, Encoding.UTF8.GetBytes(s.Id + " " + s.SessionKey));
				else if (onFound != null) onFound(address, s.Name);
			}, true);
		}
	}

	public static void StopScan()
	{
		if (s_receiver != null) s_receiver.CancelScan();
	}

	/// <summary>A made-up MAC address that stays the same for a scanner id.</summary>
	static string Address(string id)
	{
		uint h = 2166136261;
		foreach (char c in id) h = (h ^ c) * 16777619;
		return string.Format("02:00:{0:X2}:{1:X2}:{2:X2}:{3:X2}", (h >> 24) & 255, (h >> 16) & 255, (h >> 8) & 255, h & 255);
	}

	/// <summary>The rooms of the scanners file, read anew at each scan.</summary>
	static List<Scanner> ReadScanners()
	{
		string path = global::ScannersFile.Resolve(ScannersFile);
		if (path == null || !File.Exists(path)) Debug.Log("[bluetooth] no scanners file" + (path != null ? ": " + path : ""));
		return global::ScannersFile.Read(path);
	}
}

/// <summary>The component on "BluetoothLEReceiver": runs the plug-in's answers on later frames.</summary>
public class BluetoothLEReceiver : MonoBehaviour
{
	class Pending { public float wait; public Action action; public bool scan; public bool fresh = true; }
	readonly List<Pending> m_pending = new List<Pending>();

	internal void Later(float seconds, Action action, bool scan = false)
	{
		m_pending.Add(new Pending { wait = seconds, action = action, scan = scan });
	}

	/// <summary>Drops the scan reports still to come.</summary>
	internal void CancelScan() { m_pending.RemoveAll(p => p.scan); }

	void Update()
	{
		foreach (Pending p in m_pending.ToArray())
		{
			if (p.fresh || !m_pending.Contains(p)) continue;
			p.wait -= Time.deltaTime;
			if (p.wait > 0f) continue;
			m_pending.Remove(p);
			p.action();
		}
	}

	// Whatever was queued up to now runs from the next frame on, never in the frame it was queued.
	void LateUpdate()
	{
		foreach (Pending p in m_pending) p.fresh = false;
	}
}
