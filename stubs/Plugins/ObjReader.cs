// Stand-in for the ObjReader plug-in (OBJ model import): ConvertFile reads the v and f lines of an
// OBJ file into one GameObject with a MeshFilter and a MeshRenderer; ConvertFileAsync downloads the
// file with WWW first and reports through ObjData. Materials (mtl), normals and uvs are not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class ObjReader
{
	public static ObjReader use = new ObjReader();

	/// <summary>A download started by ConvertFileAsync; gameObjects is null when it failed.</summary>
	public class ObjData
	{
		public GameObject[] gameObjects;
		public bool isDone;
		internal WWW www;
		internal string name;
		internal Material material;

		public float progress { get { return isDone ? 1f : www != null ? www.progress * 0.99f : 0f; } }

		/// <summary>Stops the download; nothing is built.</summary>
		public void Cancel()
		{
			s_pending.Remove(this);
			www = null;
		}
	}

	static readonly List<ObjData> s_pending = new List<ObjData>();
	static bool s_hooked;

	/// <summary>The bool (material files) is ignored. A file that cannot be read gives null.</summary>
	public GameObject[] ConvertFile(string path, bool useMtl, Material material)
	{
		if (!File.Exists(path))
		{
			Debug.Log("[ObjReader] file not found: " + path);
			return null;
		}
		GameObject go = Build(Path.GetFileNameWithoutExtension(path), File.ReadAllLines(path), material);
		return go != null ? new[] { go } : null;
	}

	public ObjData ConvertFileAsync(string url, bool useMtl, Material material)
	{
		ObjData data = new ObjData { www = new WWW(url), material = material };
		try { data.name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath); }
		catch (UriFormatException) { data.name = "obj"; }
		s_pending.Add(data);
		if (!s_hooked)
		{
			s_hooked = true;
			Engine.Tick += Poll;
			Engine.OnReset += Clear;
		}
		return data;
	}

	static void Clear()
	{
		s_pending.Clear();
		Engine.Tick -= Poll;
		Engine.OnReset -= Clear;
		s_hooked = false;
	}

	static void Poll()
	{
		foreach (ObjData d in s_pending.ToArray())
		{
			if (!d.www.isDone) continue;
			s_pending.Remove(d);
			if (!string.IsNullOrEmpty(d.www.error))
				Debug.Log("[ObjReader] download failed: " + d.www.url + " " + d.www.error);
			else
			{
				GameObject go = Build(d.name, d.www.text.Split('\n'), d.material);
				if (go != null) d.gameObjects = new[] { go };
			}
			d.isDone = true;
		}
	}

	/// <summary>v lines give the vertices; f lines ("a", "a/b", "a//c", "a/b/c", negative = from the end) are fanned into triangles.</summary>
	static GameObject Build(string name, IEnumerable<string> lines, Material material)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		foreach (string raw in lines)
		{
			string[] p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) continue;
			if (p[0] == "v" && p.Length >= 4)
			{
				vertices.Add(new Vector3(Num(p[1]), Num(p[2]), Num(p[3])));
			}
			else if (p[0] == "f" && p.Length >= 4)
			{
				int[] idx = new int[p.Length - 1];
				for (int i = 1; i < p.Length; i++)
				{
					int slash = p[i].IndexOf('/');
					int v = int.Parse(slash < 0 ? p[i] : p[i].Substring(0, slash), CultureInfo.InvariantCulture);
					idx[i - 1] = v < 0 ? vertices.Count + v : v - 1;
				}
				for (int i = 1; i + 1 < idx.Length; i++)
				{
					triangles.Add(idx[0]);
					triangles.Add(idx[i]);
					triangles.Add(idx[i + 1]);
				}
			}
		}
		if (vertices.Count == 0)
		{
			Debug.Log("[ObjReader] no vertices in " + name);
			return null;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().material = material;
		return go;
	}

	static float Num(string s)
	{
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}
}
