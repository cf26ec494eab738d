using UnityEngine;

/// <summary>
/// Sits on the camera under the camera pivot; the pivot follows the target.
/// </summary>
public class BasicCameraBehaviour : MonoBehaviour
{
    Transform target;

    public void ChangeCameraTarget(Transform t)
    {
        target = t;
    }

    void Update()
    {
        if (target && transform.parent)
        {
            transform.parent.position = target.position;
        }
    }
}
