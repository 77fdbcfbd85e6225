/*
 * A one-shot trigger. Any collider entering it disables the trigger and starts the NPC following
 * at once, without waiting for HallwayRunManager's timer.
 */
using UnityEngine;

public class HallwayRunStart : MonoBehaviour
{
    Collider myCollider;
    public Transform DestinationTR;
    void Start()
    {
        myCollider = GetComponent<Collider>();
    }
    private void OnTriggerEnter(Collider other)
    {
        myCollider.enabled = false;
        HallwayRunManager.instance.SetFollowTarget();
    }
}
