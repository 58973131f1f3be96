using UnityEngine;

/// <summary>
/// Keeps its starting offset from the target and eases toward it, so a larger damping follows more
/// tightly.
/// </summary>
public class DungeonCamera : MonoBehaviour
{
    public GameObject target; // The object to follow
    private Vector3 offset; // The offset between camera and target

    public float damping = 1f; // The damping speed. 

    void Start()
    {
        offset = transform.position - target.transform.position; // Get the initial offset
    }
 
    /// <summary>
    /// Runs after Update so the target has already moved this frame.
    /// </summary>
    void LateUpdate()
    {
        Vector3 desiredPosition = target.transform.position + offset; // Get the desired position

        // Interpolate between the camera's current position 
        // and it's desired position using the damping.
        Vector3 position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * damping); 

        transform.position = position; // Set the camera's position
     
        transform.LookAt(target.transform.position); // Always look at the target
    }
}
