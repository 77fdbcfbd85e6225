/*
 * Keeps the elevator disabled until the stone's collider is turned off, then enables the elevator
 * and stops polling.
 */
using UnityEngine;

public class BreakingStoneBlockWeight : MonoBehaviour
{
    public AdanElevatorObject elevatorObject;
    public Collider stoneCollider;
    private void Awake()
    {
        elevatorObject.enabled = false;
    }
    void Update()
    {


        if (stoneCollider.enabled == false)
        {
            enabled = false;
            elevatorObject.enabled = true;
        }
    }
}
