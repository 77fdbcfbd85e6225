/*
 * Drives a sensor light that watches for a player collider on the "PlayerBlock" layer inside its
 * trigger. While that collider is within distance, the light marks the player found and sends
 * every assigned NPC after that player once per sighting. The found flag feeds the animator's
 * "Light" bool each LateUpdate unless the light has been hit. The parent FieldOfView starts
 * disabled and is switched by TurnOnView and TurnOffView.
 */
using UnityEngine;

public class DarimoonSensorLight : MonoBehaviour
{
    bool isFind;
    public bool isHit;

    public Animator myAni;

    FieldOfView myView;

    public float distance = 1.0f;
    public EnemyTestCharacter[] myNpcs;

    void Start()
    {
        myAni = GetComponent<Animator>();
        myView = GetComponentInParent<FieldOfView>();
        myView.enabled = false;
    }

    void LateUpdate()
    {
        // While isHit is true the "Light" bool keeps its last value, so a hit sensor stops showing
        // detection.
        if (!isHit)
            myAni.SetBool("Light", isFind);
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player" && other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock"))
        {
            PlayerCharacter player = other.gameObject.GetComponentInParent<PlayerCharacter>();

            float dis = Vector3.Distance(transform.position, other.transform.position);
            if (dis <= distance)
            {
                // NPCs are retargeted only when found changes from false to true, so a player who
                // stays in range does not trigger SetFollowTarget again on every physics step.
                if (!isFind && !isHit)
                {
                    isFind = true;
                    foreach (EnemyTestCharacter npc in myNpcs)
                    {
                        if (npc) npc.SetFollowTarget(player.gameObject);
                    }
                }
            }
            else
                isFind = false;

        }
        else
        {
            // Any other collider that stays in the trigger also turns the view off and clears the
            // found flag.
            myView.enabled = false;
            isFind = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock"))
            isFind = false;
    }

    public void TurnOnView() { myView.enabled = true; }
    public void TurnOffView() { myView.enabled = false; }

    public void hitMayo()
    {
        myAni.SetTrigger("Hit");
    }

}
