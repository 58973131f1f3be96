/*
 * Keeps this object facing the target, turning it after each frame's updates.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	public GameObject target; // 我们的目标
 
	void LateUpdate()
	{
		// 让摄影机看向我们所设定的目标物件
		transform.LookAt(target.transform);
	}
}
