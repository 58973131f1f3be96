// Stand-in for the SimpleJSON plug-in: a small JSON tree (JSONNode, JSONClass, JSONArray, JSONData)
// with the reading rules the scripts rely on. Parsing hands on to System.Text.Json (JsonDocument),
// keeping the raw text of numbers; text that is not JSON parses to null. A missing key reads as a
// placeholder that == null, yet writing through it (AsInt/AsFloat/Value/["k"]) adds the key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int index] { get { return new JSONMissing(null, null); } }
		public virtual JSONNode this[string key] { get { return new JSONMissing(this, key); } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public virtual IEnumerable<string> Keys { get { yield break; } }

		public virtual string AsString { get { return Value; } }

		public virtual int AsInt
		{
			get
			{
				string v = Value;
				if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
				if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return (int)d;
				return 0;
			}
			set { SetNumber(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public virtual float AsFloat
		{
			get
			{
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
			}
			set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public virtual bool AsBool
		{
			get
			{
				string v = Value;
				// When the text is not "true" or "false", this stub falls back to a number test.
				// Non-numeric text such as "yes" gives false, and "0" gives false. In the library,
				// any non-empty text that is not a boolean reads as true.
				if (bool.TryParse(v, out bool b)) return b;
				return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d != 0;
			}
			set { SetNumber(value ? "true" : "false"); }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		protected virtual void SetNumber(string raw) { }
		internal virtual bool IsMissing { get { return false; } }

		public override string ToString() { return Value; }

		internal virtual void Write(StringBuilder sb) { WriteString(sb, Value); }

		// ---- parse / files ----

		/// <summary>Text that is not JSON (HTML, empty) gives null; nothing is thrown.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					return FromElement(doc.RootElement);
			}
			catch (Exception ex) when (ex is JsonException || ex is ArgumentException)
			{
				UnityEngine.Debug.Log("JSON parse error: " + ex.Message);
				return null;
			}
		}

		static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) c[p.Name] = FromElement(p.Value);
					return c;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) a.Add(FromElement(item));
					return a;
				case JsonValueKind.String: return new JSONData(e.GetString());
				default: return JSONData.Raw(e.GetRawText()); // numbers, true, false, null
			}
		}

		/// <summary>Reads a file written by SaveToFile. A file that does not exist gives an empty JSONClass.</summary>
		public static JSONNode LoadFromFile(string path)
		{
			// In this stub, a path that does not exist gives an empty object. The library's
			// LoadFromFile opens the file directly and throws, and it reads its own binary format
			// rather than JSON text.
			if (!File.Exists(path)) return new JSONClass();
			return Parse(File.ReadAllText(path, Encoding.UTF8));
		}

		/// <summary>Writes the node as plain JSON text (UTF-8).</summary>
		public void SaveToFile(string path)
		{
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			// The library's SaveToFile writes the node in its binary serialization. This stub
			// writes JSON text instead, so files from the two cannot be read by each other's
			// LoadFromFile.
			File.WriteAllText(path, ToString(), new UTF8Encoding(false));
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char ch in s ?? string.Empty)
			{
				switch (ch)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4"));
						else sb.Append(ch);
						break;
				}
			}
			sb.Append('"');
		}

		// ---- operators ----

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

		/// <summary>null matches a missing key (and a real null); a string compares with the node's text.</summary>
		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = a is null || a.IsMissing;
			if (b is null || (b is JSONNode nb && nb.IsMissing)) return aNull;
			if (aNull) return false;
			if (b is string s) return a.Value == s;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	/// <summary>A JSON object; keys keep their order.</summary>
	public class JSONClass : JSONNode
	{
		readonly OrderedDictionary<string, JSONNode> m_dict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get { return m_dict.TryGetValue(key, out JSONNode n) ? n : new JSONMissing(this, key); }
			set { m_dict[key] = value ?? JSONData.Raw("null"); }
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < m_dict.Count ? m_dict.GetAt(index).Value : new JSONMissing(null, null); }
		}

		public override int Count { get { return m_dict.Count; } }
		public override IEnumerable<string> Keys { get { return m_dict.Keys.ToList(); } }
		public override IEnumerable<JSONNode> Childs { get { return m_dict.Values.ToList(); } }
		public override string Value { get { return ToString(); } set { } }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kv in m_dict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, kv.Key);
				sb.Append(':');
				kv.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	/// <summary>A JSON array.</summary>
	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_list = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < m_list.Count ? m_list[index] : new JSONMissing(null, null); }
		}

		public override JSONNode this[string key]
		{
			get { return new JSONMissing(null, null); }
			set { Add(value); }
		}

		public void Add(JSONNode item) { m_list.Add(item ?? JSONData.Raw("null")); }
		public override int Count { get { return m_list.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return m_list.ToList(); } }
		public override string Value { get { return ToString(); } set { } }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				m_list[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	/// <summary>A string, number, boolean or null. Numbers, booleans and null read back as their JSON text.</summary>
	public class JSONData : JSONNode
	{
		string m_value;
		bool m_raw; // written without quotes (number, true, false, null)

		public JSONData(string value) { if (value == null) { m_value = "null"; m_raw = true; } else m_value = value; }
		public JSONData(int value) { m_value = value.ToString(CultureInfo.InvariantCulture); m_raw = true; }
		public JSONData(float value) { m_value = value.ToString("R", CultureInfo.InvariantCulture); m_raw = true; }
		public JSONData(bool value) { m_value = value ? "true" : "false"; m_raw = true; }

		internal static JSONData Raw(string text) { JSONData d = new JSONData(text); d.m_raw = true; return d; }

		public override string Value { get { return m_value; } set { m_value = value ?? "null"; m_raw = value == null; } }
		protected override void SetNumber(string raw) { m_value = raw; m_raw = true; }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal override void Write(StringBuilder sb)
		{
			if (m_raw) sb.Append(m_value);
			else WriteString(sb, m_value);
		}
	}

	/// <summary>
	/// What a missing key (or an index out of range) reads as: == null, (string) null, AsInt 0,
	/// AsArray null. Writing through it adds the key to the parent it came from.
	/// </summary>
	class JSONMissing : JSONNode
	{
		readonly JSONNode m_parent;
		readonly string m_key;
		JSONNode m_created;

		public JSONMissing(JSONNode parent, string key) { m_parent = parent; m_key = key; }
		internal override bool IsMissing { get { return m_created == null; } }

		JSONNode Create(JSONNode node)
		{
			if (m_parent != null) m_parent[m_key] = node;
			m_created = node;
			return node;
		}

		public override JSONNode this[string key]
		{
			get { return m_created != null ? m_created[key] : new JSONMissing(this, key); }
			set { (m_created ?? Create(new JSONClass()))[key] = value; }
		}

		public override JSONNode this[int index]
		{
			get { return m_created != null ? m_created[index] : new JSONMissing(null, null); }
		}

		public override string Value
		{
			get { return m_created != null ? m_created.Value : null; }
			set { if (m_created != null) m_created.Value = value; else Create(new JSONData(value)); }
		}

		public override int AsInt
		{
			get { return m_created != null ? m_created.AsInt : 0; }
			set { if (m_created != null) m_created.AsInt = value; else Create(new JSONData(value)); }
		}

		public override float AsFloat
		{
			get { return m_created != null ? m_created.AsFloat : 0f; }
			set { if (m_created != null) m_created.AsFloat = value; else Create(new JSONData(value)); }
		}

		public override bool AsBool
		{
			get { return m_created != null && m_created.AsBool; }
			set { if (m_created != null) m_created.AsBool = value; else Create(new JSONData(value)); }
		}

		public override JSONArray AsArray { get { return m_created as JSONArray; } }

		public override string ToString() { return m_created != null ? m_created.ToString() : "null"; }
		internal override void Write(StringBuilder sb) { if (m_created != null) m_created.Write(sb); else sb.Append("null"); }
	}

	public static class JSON
	{
		public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
	}
}
