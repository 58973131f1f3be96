// Stand-in for the NativeAlert plug-in (the phone's native alert dialog): ShowAlert prints the alert
// and keeps it open in AndroidNativeAlert.Open; the host answers it with Answer(label), which fires
// NativeAlertListener.onFinish(label), or with Cancel(), which fires onCancel().
using System;
using UnityEngine;

namespace NativeAlert
{
	public static class AndroidNativeAlert
	{
		/// <summary>Title, message and button labels of the open alert, or null.</summary>
		public static string[] Open;

		static AndroidNativeAlert() { Engine.OnReset += () => Open = null; }

		public static void ShowAlert(string title, string message, string button)
		{
			Show(new[] { title, message, button });
		}

		public static void ShowAlert(string title, string message, string yes, string no)
		{
			Show(new[] { title, message, yes, no });
		}

		static void Show(string[] alert)
		{
			Open = alert;
			string line = "[alert] " + alert[0] + " | " + alert[1] + " |";
			for (int i = 2; i < alert.Length; i++) line += " [" + alert[i] + "]";
			Debug.Log(line);
		}

		/// <summary>The user taps the button with this label.</summary>
		public static void Answer(string label)
		{
			Open = null;
			NativeAlertListener.Finish(label);
		}

		/// <summary>The user dismisses the alert.</summary>
		public static void Cancel()
		{
			Open = null;
			NativeAlertListener.Cancelled();
		}
	}

	public static class NativeAlertListener
	{
		/// <summary>Gets the label of the button that was tapped.</summary>
		public static event Action<string> onFinish;
		public static event Action onCancel;

		internal static void Finish(string label) { if (onFinish != null) onFinish(label); }
		internal static void Cancelled() { if (onCancel != null) onCancel(); }
	}
}
