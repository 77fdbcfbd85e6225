/*
 * Handles the digging character's two abilities. Ability 1 probes the diggable tile at the
 * character's spot and acts on what it finds there. Ability 2 only plays an animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarabinCharacter : PlayerCharacter
{
    private float waitTimeWhenDig;

    protected override IEnumerator SpecialAbility1()
    {
        // The probe starts one unit ahead on z and points back toward the character, and only the
        // DigableTile layer is hit, so only a diggable tile at this spot can be found.
        RaycastHit hit = CheckCollider(base.transform.position + Vector3.forward, Vector3.back, 1 << LayerMask.NameToLayer("DigableTile"));
        // The tunnel, hidden-item and event components are checked one after another, so a tile
        // carrying several of them runs each in turn. With no hit, the ability still lasts half a
        // second.
        if (hit.collider)
        {
            BarabinTunnel digAbleObj = hit.collider.GetComponent<BarabinTunnel>();
            if (digAbleObj)
            {
                yield return StartCoroutine(digAbleObj.Dig(this));
            }
            HidenItemTile itemHidden = hit.collider.GetComponent<HidenItemTile>();
            if (itemHidden)
            {
                myAnimator.SetTrigger("Act1");
                yield return new WaitForSeconds(1f);
                Debug.Log("Find Item");
                yield return new WaitForSeconds(0.5f);
                itemHidden.Dig();
            }
            InteractionObject digEvent = hit.collider.GetComponent<InteractionObject>();
            if (digEvent)
            {
                myAnimator.SetTrigger("Act1");
                yield return new WaitForSeconds(1f);
                Debug.Log("Dig Event");
                yield return new WaitForSeconds(0.5f);
                StartCoroutine(digEvent.EventOccur(isByRay: false, this));
            }
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    protected override IEnumerator SpecialAbility2()
    {
        myAnimator.SetTrigger("Act2");
        yield return new WaitForSeconds(0f);
    }
}
