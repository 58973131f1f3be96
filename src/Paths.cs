using UnityEngine;
using System.Collections;
using SimpleJSON;

/// <summary>
/// One measurement line drawn with the LineRenderer on this object, through points in the model's
/// space (the object sits where the model does). PlayEffect draws the line point by point.
/// </summary>
public class Paths : MonoBehaviour
{
	public float m_drawTime = 1f;

	Vector3[] m_points = new Vector3[0];

	/// <summary>
	/// Points as [x, y, z] arrays (or objects of x, y, z). A girth is a closed ring. _type (1 for
	/// the upper arm) does not change the drawing.
	/// </summary>
	public void SetupPath(JSONArray _points, int _type)
	{
		int _count = _points == null ? 0 : _points.Count;
		m_points = new Vector3[_count];
		for (int i = 0; i < _count; i++)
		{
			JSONNode _p = _points[i];
			m_points[i] = new Vector3(_p[0].AsFloat, _p[1].AsFloat, _p[2].AsFloat);
		}
		LineRenderer _line = Line();
		_line.useWorldSpace = false;
		_line.loop = true;
		Show(_count);
	}

	public void Reset()
	{
		m_points = new Vector3[0];
		Show(0);
	}

	public void PlayEffect()
	{
		// Lines placed in the scene draw the points they already hold.
		LineRenderer _line = Line();
		if (m_points.Length == 0 && _line.positionCount > 0)
		{
			m_points = new Vector3[_line.positionCount];
			_line.GetPositions(m_points);
		}
		StopAllCoroutines();
		StartCoroutine(Draw());
	}

	IEnumerator Draw()
	{
		for (float t = 0f; t < m_drawTime; t += Time.deltaTime)
		{
			Show((int)(m_points.Length * t / m_drawTime));
			yield return null;
		}
		Show(m_points.Length);
	}

	// Like RequireComponent: the line is added when the scene did not give one.
	LineRenderer Line()
	{
		LineRenderer _line = GetComponent<LineRenderer>();
		if (_line == null)
		{
			_line = gameObject.AddComponent<LineRenderer>();
		}
		return _line;
	}

	void Show(int _count)
	{
		LineRenderer _line = Line();
		_line.positionCount = _count;
		_line.SetPositions(m_points);
	}
}
