/*
 * Attached to a camera section collider to name the object that CameraManager.SetCamTarget follows
 * while the target stands in that section.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public GameObject target;
}
