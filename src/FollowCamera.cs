using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public GameObject target; // The object to follow
    private Vector3 offset; // The offset between camera and target

    public float damping = 1f; // The damping speed. 

    void Start()
    {
        // Stored as target minus camera, which is why the position below subtracts the rotated
        // offset.
        offset = target.transform.position - transform.position; // Get the initial offset
    }
 
    /// <summary>
    /// Only the target's yaw is followed. LerpAngle wraps at 360, so going from 350 to 10 turns 20
    /// degrees, not 340.
    /// </summary>
    void LateUpdate()
    {
        // Get the current rotation
        float currentAngle = transform.eulerAngles.y;
        // Get the desired rotation
        float desiredAngle = target.transform.eulerAngles.y;
 
        // Interpolate between the current angle and the desired angle 
        // using the damping value. 
        float angle = Mathf.LerpAngle(currentAngle, desiredAngle, Time.deltaTime * damping);
 
        // Create a quaternion from the new rotation angle.
        Quaternion rotation = Quaternion.Euler(0, angle, 0);
 
        // Set the camera's position using the rotation and offset
        transform.position = target.transform.position - (rotation * offset);
        
        transform.LookAt(target.transform);
    }
}
