/*
 * Breaks the object the character faces with ability 1 and plays an animation with ability 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EggHeadCharacter : PlayerCharacter
{
    private float waitTimeWhenDig;

    protected override IEnumerator SpecialAbility1()
    {
        // Facing comes from the animator's DirX/DirY values. Only colliders on the Default layer
        // that are tagged BREAKABLE react: their collider is disabled before the child animator
        // plays Break.
        Vector2 direct = new Vector2(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
        RaycastHit hit = CheckCollider(base.transform.position, direct, 1 << LayerMask.NameToLayer("Default"));
        if (hit.collider && hit.collider.tag == "BREAKABLE")
        {
            myAnimator.SetTrigger("Act1");
            yield return new WaitForSeconds(0.5f);
            hit.collider.enabled = false;
            Animator breakAnimator = hit.collider.GetComponentInChildren<Animator>();
            if (breakAnimator)
            {
                breakAnimator.SetTrigger("Break");
            }
        }
    }

    protected override IEnumerator SpecialAbility2()
    {
        myAnimator.SetTrigger("Act2");
        yield return new WaitForSeconds(1.5f);
    }
}
