/*
 * Builds a ring of twelve copies of a template image, each moving between two radii, and spins the
 * whole ring every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class UI_LoadingEffect : MonoBehaviour
{
    public Image m_imageUnit;
    public float m_RotSpeed = 0.1f;
    public float m_Radius = -50;
    public float m_Radius2 = -50;

    public List<Image> m_imageList = new List<Image>();

    // Use this for initialization
    private void Start()
    {
        SetupLoadingUI();
    }

    // Update is called once per frame
    private void Update()
    {
        // Turns by m_RotSpeed degrees each frame, so spin speed follows the frame rate.
        transform.Rotate(Vector3.forward, m_RotSpeed);
    }


    private void SetupLoadingUI()
    {
        const int Max = 12;

        for (int i = 0; i < Max; ++i)
        {
            var image = Instantiate(m_imageUnit);
            image.transform.parent = gameObject.transform;

            // Integer 360/12 gives 30-degree steps. With a radius of -50, i=3 (90°) lands at
            // (0,-50), because a negative radius puts each image opposite its angle.
            float angle = i * (360 / Max);
            image.transform.localPosition = new Vector3(m_Radius * Mathf.Cos(Mathf.Deg2Rad * angle), m_Radius * Mathf.Sin(Mathf.Deg2Rad * angle), 0);
            image.transform.Rotate(Vector3.forward, angle);

            m_imageList.Add(image);

            // Goes out to m_Radius2 over two seconds and back, looping endlessly.
            image.transform.DOLocalMove(new Vector3(m_Radius2 * Mathf.Cos(Mathf.Deg2Rad * angle), m_Radius2 * Mathf.Sin(Mathf.Deg2Rad * angle), 0), 2).SetLoops(-1, LoopType.Yoyo);
        }

        m_imageUnit.gameObject.SetActive(false);
        return;
    }
}
