/*
 * Keyboard axes add to stored pitch and yaw angles, with pitch clamped. The object's rotation then
 * eases toward those angles every frame.
 */
using UnityEngine;

public class ObjectRotation : MonoBehaviour {

    private float tiltAroundY;

	// 以下沿Z轴向前，X轴向左，Y轴向上
	
	private float tiltAroundX;

	public float smooth = 2f;
    public float tiltAngle = 3f;

    public float maxXAngle = 30f;



    // Use this for initialization
    void Start () {
	}

    // Update is called once per frame
    void Update () {
        tiltAroundY += Input.GetAxis("Horizontal") * tiltAngle;
        tiltAroundX += Input.GetAxis("Vertical") * tiltAngle;

        Debug.Log("X角度 = " + tiltAroundX);

        // With maxXAngle 30, a pitch of 33 becomes 30. Yaw has no clamp and keeps accumulating.
        if (tiltAroundX > maxXAngle)
        {
            tiltAroundX = maxXAngle;
        }
        else if(tiltAroundX < -maxXAngle)
        {
            tiltAroundX = -maxXAngle;
        }

        // Slerp eases toward this rotation. At 60 frames per second with smooth 2, each frame
        // covers about 3% of the remaining angle.
        Quaternion target = Quaternion.Euler(tiltAroundX, tiltAroundY, 0);
        // 使用Slerp插值，实现一个缓动的效果
        //Quaternion.Slerp 从a到b、进度数
        transform.rotation = Quaternion.Slerp(transform.rotation, target, Time.deltaTime * smooth);
        
        
    }
}
