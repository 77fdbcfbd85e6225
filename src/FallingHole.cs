/*
 * Drops a player or box that enters the hole's trigger close to its centre. fallFalg marks a
 * player fall in progress; it blocks a second fall and pauses a FallingGround that owns this hole.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallingHole : MonoBehaviour
{
    public bool fallFalg;
    // Start is called before the first frame update
    void Start()
    {

    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Only an entry within 0.15 units of the centre counts, measured at the moment the trigger
        // is entered.
        if (Vector3.Distance(transform.position, other.transform.position) <= 0.15f)
        {
            if (other.tag == "Player" && other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock"))
            {
                PlayerCharacter playerCharacter = other.GetComponentInParent<PlayerCharacter>();
                if (playerCharacter && !playerCharacter.isFlight && fallFalg == false)
                {
                    StartCoroutine(setPlayer(playerCharacter));
                }
            }
            else if (other.tag == "FO")
            {
                BoxObject box = other.GetComponent<BoxObject>();
                if (box)
                {
                    box.ani.SetTrigger("Fall");

                }
            }
        }
    }


    private IEnumerator setPlayer(PlayerCharacter player)
    {

        fallFalg = true;
        if (player.moveCor != null)
        {
            StopCoroutine(player.moveCor);
            player.moveCor = null;
        }
        player.stopFlag = true;

        player.myAnimator.SetTrigger("Fall");
        // When Hit returns true the flag stays set for one second; otherwise it clears in the same
        // frame.
        if (PlayControllManager.instance.Hit())
        {

            yield return new WaitForSeconds(1f);
        }

        fallFalg = false;

    }
}
