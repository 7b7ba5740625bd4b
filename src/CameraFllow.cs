using UnityEngine;

/// <summary>
/// Follows target, keeping the offset from the arena origin that the camera has in the scene.
/// </summary>
public class CameraFllow : MonoBehaviour
{
    public GamePlayer target;
    Vector3 offset;

    void Awake()
    {
        offset = transform.position;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        transform.position = target.transform.position + offset;
    }
}
