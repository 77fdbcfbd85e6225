/*
 * Toggles a flying state on ability 1 and does nothing on ability 2. The toggle swaps the two
 * ability icons that PlayControllManager holds under this object's name and drives the Fly
 * animator flag. The isFlight flag that picks the branch is set within this class only by
 * ChangeFlightLayer and ChangeGroundLayer, which also move the sprite between sorting layers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaramilCharacter : BarabinCharacter
{
    private float waitTimeWhenDig;

    protected override IEnumerator SpecialAbility1()
    {
        if (!isFlight)
        {
            SoundManager.instance.PlaySound("Bean fly", base.transform.position);
            // The icon entry is looked up by this GameObject's name, so an entry with exactly that
            // name must exist.
            PlayControllManager.instance.firendObjInfo[base.name].AbilityIcon1.SetActive(value: false);
            PlayControllManager.instance.firendObjInfo[base.name].AbilityIcon2.SetActive(value: true);
            // Animator flags change only after the next physics step, and the 0.75 s wait then
            // holds the ability while the transition plays.
            yield return new WaitForFixedUpdate();
            myAnimator.SetBool("Walk", value: false);
            myAnimator.SetBool("Run", value: false);
            myAnimator.SetTrigger("FlightTrigger");
            myAnimator.SetBool("Fly", value: true);
            yield return new WaitForSeconds(0.75f);
        }
        else
        {
            SoundManager.instance.PlaySound("Bean down", base.transform.position);
            PlayControllManager.instance.firendObjInfo[base.name].AbilityIcon2.SetActive(value: false);
            PlayControllManager.instance.firendObjInfo[base.name].AbilityIcon1.SetActive(value: true);
            yield return new WaitForFixedUpdate();
            myAnimator.SetBool("Walk", value: false);
            myAnimator.SetBool("Run", value: false);
            myAnimator.SetBool("Fly", value: false);
            yield return new WaitForSeconds(0.75f);
        }
    }

    protected override IEnumerator SpecialAbility2()
    {
        yield break;
    }

    public void ChangeLayer()
    {
        mySpriteRenderer.sortingLayerName = "Default";
    }

    public void ChangeGroundLayer()
    {
        mySpriteRenderer.sortingLayerName = "Default";
        isFlight = false;
    }

    public void ChangeFlightLayer()
    {
        mySpriteRenderer.sortingLayerName = "OnDefault";
        isFlight = true;
    }

    protected override void WhenChangeOtherPlayer()
    {
        if (isAbility1)
        {
            isAbility1 = false;
        }
    }
}
