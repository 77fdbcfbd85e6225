/*
 * Pulls this body toward the mouse by setting its TargetJoint2D target to the cursor's world
 * position each physics step.
 */
using UnityEngine;

public class MouseTarget : MonoBehaviour
{
    private TargetJoint2D targetJoint;

    void Start()
    {
        targetJoint = GetComponent<TargetJoint2D>();
    }

    void FixedUpdate()
    {
        if (targetJoint == null)
            return;

        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Assigning to the 2D target drops the z coordinate.
        targetJoint.target = mousePos;
    }
}
