using System;
using System.Collections.Generic;
using SimpleJSON;

namespace com.caldafen
{
	// This tiny wrapper provides json parsing functions that won't crash Unity.
	public class JsonWrapper {

		// Hook this function with debug console or Unity's console
		public delegate void LogDelegate(String message);
		/// <summary>
		/// A null value leaves logging off.
		/// </summary>
		public static LogDelegate sLog = null;
		private static void Log(string message)
		{
			if (sLog != null) {
				sLog(message);
			}
		}

		// Recursively transform JSONArray into List<object>, where object
		// is in one of the three types: String, List, Dict.
		private static List<object> ParseArray (JSONArray array)
		{
			List<object> ret = new List<object> ();

			// Values are always stored as strings, so numbers and booleans turn into text.
			foreach (JSONNode node in array.Childs) {
				if (node is JSONData) {
					ret.Add (node.Value);
				} else if (node is JSONClass) {
					ret.Add (ParseNodeObject (node));
				} else if (node is JSONArray) {
					ret.Add (ParseArray (node as JSONArray));
				} else {
					// Unknown nodes are skipped, so the list can hold fewer items than the array.
					Log ("[JsonWrapper.ParseArray] Unknown NODE type!!");
				}
			}

			return ret;
		}

		// Recursively transform JSONNode into Dictionary<string, object>, where object
		// can be one of the three types: String, List and Dict.
		private static Dictionary<string, object> ParseNodeObject (JSONNode node)
		{
			Dictionary<string, object> ret = new Dictionary<string, object> ();

			// Duplicate keys overwrite, and the last value wins.
			foreach (string key in node.Keys) {
				JSONNode childNode = node [key];
				if (childNode is JSONData) {
					if (ret.ContainsKey (key)) {
						ret [key] = (childNode as JSONData).Value;
					} else {
						ret.Add (key, (childNode as JSONData).Value);
					}
				} else if (childNode is JSONArray) {
					if (ret.ContainsKey (key)) {
						ret [key] = ParseArray (childNode as JSONArray);
					} else {
						ret.Add (key, ParseArray (childNode as JSONArray));
					}
				} else if (childNode is JSONClass) {
					if (ret.ContainsKey (key)) {
						ret [key] = ParseNodeObject (childNode);
					} else {
						ret.Add (key, ParseNodeObject (childNode));
					}
				} else {
					Log("[JsonWrapper.ParseNodeObject] Unknown data type");
				}
			}

			return ret;
		}

		// Entry function. Try-catch for robustness.
		public static Dictionary<string, object> ParseJson (String json)
		{
			try {
				var node = JSONNode.Parse(json);
				// A top-level array is read as an object, which gives an empty dictionary or an
				// error.
				return ParseNodeObject (node);
			} catch (Exception ex) {
				Log (ex.Message);
			}
			return null;
		}
	}
}
