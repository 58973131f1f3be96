/*
 * Script for a clickable point in the scene. On a click it tweens the camera anchor to this
 * object's position over 0.5 seconds and narrows the field of view to 20. It then either sends its
 * index to the web or scrolls the local measurement list to the matching row, and lights up that
 * measurement. Start records the anchor position and field of view so that ResetCam can tween back
 * to them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CameraWork : MonoBehaviour {


	
	public int m_index;
	public GameObject m_CamAnchor;

	//掌控摄影机视野的UI
	public GameObject m_MeasurementUI;

	//掌控摄影机张角的变数
	public Camera m_Cam;

	//掌控摄影机对象的原始位置 作为回原的记忆
	public Vector3 m_OringinalCamAnchorPos;

	//掌控摄影机对象的旋转张角 原始记忆
	public float m_OringinalCamFOV;
	// Use this for initialization
	void Start () {

		// ResetCam returns to this position and field of view, so they are read once here, when
		// the scene starts.
		m_OringinalCamAnchorPos = m_CamAnchor.transform.position;


		m_OringinalCamFOV = m_Cam.fieldOfView;

	}
	
	// Update is called once per frame
	void Update () {



	}


	//鼠标点击某点位来转移视线
	public void ClickMe(){
		
		m_CamAnchor.transform.DOMove(gameObject.transform.position, 0.5f);
		m_Cam.DOFieldOfView (20, 0.5f);
		// In Unity_client builds the index goes to the web instead of scrolling the local list.
		// Other builds scroll the list directly.
		if (SingletonMonoBehaviour<BuildVersion>.Instance.m_buildVersion == PublishVersion.Unity_client) {
			SingletonMonoBehaviour<WebDataTransfer>.Instance.SendToWeb (m_index);
		} else {
			WarpUI_ByIndex ();
		}

		SingletonMonoBehaviour<ModelMeasureLines>.Instance.LightUp (m_index);
	}

	//当透过web进行触发与呼叫时
	public void ClickByWeb(){
		// Same camera move and light-up as ClickMe, but it neither sends to the web nor scrolls
		// the list.
		m_CamAnchor.transform.DOMove(gameObject.transform.position, 0.5f);
		m_Cam.DOFieldOfView (20, 0.5f);
		SingletonMonoBehaviour<ModelMeasureLines>.Instance.LightUp (m_index);
	}

	//回归原始位置
	public void ResetCam(){
		m_CamAnchor.transform.DOMove(m_OringinalCamAnchorPos, 0.5f);
		// 352 degrees on X equals -8, the same value written to tiltAroundX below, so the stored
		// tilt agrees with the tweened rotation.
		m_CamAnchor.transform.DOLocalRotate (new Vector3 (352f, 0f, 0f), 0.5f, RotateMode.Fast);
		m_Cam.DOFieldOfView (m_OringinalCamFOV, 0.5f);
		SingletonMonoBehaviour<MainControl>.Instance.CamAnchor.tiltAroundX = -8f;

	}

	private void WarpUI(){
		//计算UI偏移绝对值
		float absDis = Mathf.Abs (SingletonMonoBehaviour<UI_BodyDetail> .Instance.m_GridLayoutMeasurementsPart .GetComponent<RectTransform >().anchoredPosition .y + m_MeasurementUI .transform .localPosition .y);
		// Example: an offset of 450 plus this 50 margin gives 500. Against a content height of
		// 2000, percentPos becomes 1 - 0.25 = 0.75, where 1 is the top of the scroll view.
		absDis += 50f;
		Debug.Log (absDis);
		//百分比转换
		float percentPos = 1 - absDis / SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_ContentPanel.GetComponent<RectTransform>().sizeDelta.y;
		Debug.Log (percentPos);

		//卷轴转移
		float _startPos = SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_DetailScrollRect.verticalNormalizedPosition;

		DOTween.To (() => _startPos, d => SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_DetailScrollRect .verticalNormalizedPosition   = d, percentPos, 0.3f);
		SingletonMonoBehaviour<UI_BodyDetail>.Instance.HighlightMeasurementUnit (m_index);
	}

	private void WarpUI_ByIndex(){
		//計算單位高度
		float height = SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_GridLayoutMeasurementsPart.GetComponent<GridLayoutGroup> ().cellSize.y;
		float spacing = SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_GridLayoutMeasurementsPart .GetComponent<GridLayoutGroup>().spacing .y;
		// Rows are assumed evenly spaced, so index 3 with height 100 and spacing 10 gives 330.
		// Over a content height of 1100 that yields 0.7, and index 0 yields 1, the top. The result
		// is not clamped.
		float targetPos =  1- ((m_index*height) + (m_index*spacing)) / SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_ContentPanel.GetComponent<RectTransform>().sizeDelta.y;

		float _startPos = SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_DetailScrollRect.verticalNormalizedPosition;
		Debug.Log (targetPos);
		DOTween.To (() => _startPos, d => SingletonMonoBehaviour<UI_BodyDetail>.Instance.m_DetailScrollRect .verticalNormalizedPosition   = d, targetPos, 0.3f);


		SingletonMonoBehaviour<UI_BodyDetail>.Instance.HighlightMeasurementUnit (m_index);

	}

}
