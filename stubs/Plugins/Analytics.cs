// Stand-ins for four small plug-ins: GoogleAnalyticsV3 (analytics: each hit is printed as
// "[analytics] ..." instead of being sent), iTween (Hash and ShakePosition), MaterialUI's
// NavDrawerConfig (the drawer follows the drag) and the HedgehogTeam.EasyTouch namespace (imported by
// the scripts, no member used).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogScreen(string title)
	{
		Debug.Log("[analytics] screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[analytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " = " + value);
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Debug.Log("[analytics] timing " + timingCategory + " " + timingInterval + " ms / " + timingName + " / " + timingLabel);
	}
}

public static class iTween
{
	/// <summary>Pairs of key, value into a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>
	/// Shakes the object's local position by up to "x"/"y"/"z" (or "amount") for "time" seconds
	/// (default 1), fading out, then puts it back and sends "oncomplete" by name to
	/// "oncompletetarget" (default the shaken object). Keys are matched without regard to case.
	/// </summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Vector3 amount = Get(args, "amount") is Vector3 v ? v : new Vector3(0f, 0f, 0f);
		if (Get(args, "x") != null) amount.x = Convert.ToSingle(Get(args, "x"));
		if (Get(args, "y") != null) amount.y = Convert.ToSingle(Get(args, "y"));
		if (Get(args, "z") != null) amount.z = Convert.ToSingle(Get(args, "z"));
		iTweenShake shake = target.AddComponent<iTweenShake>();
		shake.amount = amount;
		shake.time = Get(args, "time") != null ? Convert.ToSingle(Get(args, "time")) : 1f;
		shake.onComplete = Get(args, "oncomplete") as string;
		object t = Get(args, "oncompletetarget");
		shake.onCompleteTarget = t as GameObject ?? (t is string name ? GameObject.Find(name) : target);
	}

	static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry e in args)
			if (e.Key is string k && string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) return e.Value;
		return null;
	}
}

/// <summary>The component that runs one iTween shake and removes itself.</summary>
public class iTweenShake : MonoBehaviour
{
	public Vector3 amount;
	public float time = 1f;
	public string onComplete;
	public GameObject onCompleteTarget;
	Vector3 m_origin;
	float m_elapsed;
	readonly System.Random m_random = new System.Random();

	void Start() { m_origin = transform.localPosition; }

	void Update()
	{
		m_elapsed += Time.deltaTime;
		if (m_elapsed >= time)
		{
			transform.localPosition = m_origin;
			Destroy(this);
			if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null) onCompleteTarget.SendMessage(onComplete);
			return;
		}
		float fade = 1f - m_elapsed / time;
		transform.localPosition = new Vector3(
			m_origin.x + amount.x * fade * Rand(),
			m_origin.y + amount.y * fade * Rand(),
			m_origin.z + amount.z * fade * Rand());
	}

	float Rand() { return (float)(m_random.NextDouble() * 2.0 - 1.0); }
}

namespace MaterialUI
{
	/// <summary>A side drawer that is pulled open by dragging: it follows the drag along x between its
	/// closed position (where it starts) and its width further, and on release snaps to the nearer end.</summary>
	public class NavDrawerConfig : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>Set while another detector (NavHoldDetect) forwards its drag here.</summary>
		public bool m_holdByOtherDetector;
		bool m_hasClosed;
		float m_closedX;

		RectTransform Rect { get { return (RectTransform)transform; } }

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!m_hasClosed) { m_hasClosed = true; m_closedX = Rect.anchoredPosition.x; }
		}

		public void OnDrag(PointerEventData eventData)
		{
			OnBeginDrag(eventData);
			Vector2 p = Rect.anchoredPosition;
			p.x = Math.Min(Math.Max(p.x + eventData.delta.x, m_closedX), m_closedX + Rect.rect.width);
			Rect.anchoredPosition = p;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			OnBeginDrag(eventData);
			Vector2 p = Rect.anchoredPosition;
			p.x = p.x - m_closedX > Rect.rect.width / 2f ? m_closedX + Rect.rect.width : m_closedX;
			Rect.anchoredPosition = p;
		}
	}
}

namespace HedgehogTeam.EasyTouch
{
	/// <summary>Only here so that "using HedgehogTeam.EasyTouch;" compiles; no member is used.</summary>
	public class EasyTouch { }
}
