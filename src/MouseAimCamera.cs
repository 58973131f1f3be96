/*
 * Mouse movement rotates the target itself, and the camera orbits it on yaw only. The camera keeps
 * its starting offset and always faces the target.
 */
using UnityEngine;

public class MouseAimCamera : MonoBehaviour
{
	public GameObject target; // 我们的目标
	
	
	private Vector3 offset; // 我们的偏移值
	
	public float rotateSpeed = 5;
	
	// Use this for initialization
	void Start()
	{
		// 得到与目标的初始偏移值
		offset = target.transform.position - transform.position; 
	}
	
	void LateUpdate() 
	{
		//滑鼠移动水平时，水平旋转摄影机
		float x = Input.GetAxis("Mouse X")*rotateSpeed;
		//滑鼠移动垂直时，垂直旋转摄影机
		float y = Input.GetAxis("Mouse Y")*rotateSpeed;
		// The pitch from the mouse turns only the target. The camera's orbit below uses the
		// target's yaw alone, so the camera's height never changes.
		target.transform.Rotate (y, x, 0);
		//要求摄影机的水平旋转角度
		float angleX = target.transform.eulerAngles.y ;
		//把滑鼠移动的垂直移动角度交由target自行处理，自已的垂直角度保持不变，防止四处的变化
		Quaternion rotation = Quaternion.Euler (0, angleX, 0);
		//自身位置随着摄影机的角度变化而变化
		transform.position = target.transform.position - (rotation * offset);
		//自身朝向目标
		transform.LookAt (target.transform);
	}
}
