/*
 * A factory machine that toggles its collider and plays its animation each time Operate is called.
 * It first pushes any PlayerCharacter on the line between its two check points out of the way
 * along avoidDirection.
 */
using UnityEngine;

public class FactoryMachine : FieldObject
{
    public Animator myAni;
    public Collider myCollider;
    public Transform checlkTR1, checkTR2;
    public LayerMask checkLM;
    public Vector3 avoidDirection = Vector3.up;
    public void Operate()
    {
        RaycastHit hit;
        // When nothing on checkLM is hit, hit keeps its default and hit.collider is null.
        Physics.Linecast(checlkTR1.transform.position, checkTR2.transform.position, out hit, checkLM);

        if (hit.collider != null)
        {
            PlayerCharacter player = hit.collider.GetComponentInParent<PlayerCharacter>();
            if (player)
            {
                StartCoroutine(player.AvoidCor(avoidDirection));
            }
        }

        myCollider.enabled = !myCollider.enabled;
        myAni.SetTrigger("Operate");
    }
}
