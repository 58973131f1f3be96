/*
 * Gathers the Paths measurement lines under this object at start and hides them. It then shows one
 * line at a time by index, forwards JSON point data to a line, or resets them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelMeasureLines : SingletonMonoBehaviour<ModelMeasureLines>
{
    public GameObject m_MeasureBtnsParent;
    public List<CameraWork> m_MeasureBtns = new List<CameraWork>();
    public List<Paths> m_MeasureLines = new List<Paths>();
    // Use this for initialization
    void Start()
    {
        // GetComponentsInChildren skips inactive children by default, so only lines active at
        // Start are collected.
        Paths[] _lines = GetComponentsInChildren<Paths>();

        for (int i = 0; i < _lines.Length; i++)
        {
            m_MeasureLines.Add(_lines[i]);
            _lines[i].gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void LightUp(int _index)
    {
        // Every line is hidden before the chosen one is shown, so at most one stays visible.
        // _index must be within the collected list.
        foreach (Paths x in m_MeasureLines)
        {
            x.gameObject.SetActive(false);
        }

        m_MeasureLines[_index].gameObject.SetActive(true);
    }

    public void CloseAll()
    {
        foreach (Paths x in m_MeasureLines)
        {
            x.gameObject.SetActive(false);
        }
    }

    public void SetupPath(int _index, SimpleJSON.JSONArray _points, int _type = 0)
    {
        m_MeasureLines[_index].SetupPath(_points, _type);
    }

    public void ResetAll()
    {
        foreach (Paths x in m_MeasureLines)
        {
            x.Reset();
        }
    }
}
