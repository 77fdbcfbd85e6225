/*
 * Plays the key pickup where Barabin and the "Main cha!" character act together, or falls back to
 * the plain interaction event when they are in different play groups. GetKey adds this object's
 * hash code to GameManager's CRTLBlockCallerCodeList for the sequence and removes it on both
 * branches. The joint sequence walks Barabin beside the main character, hides him, plays a
 * combined animation with baraduAC, then runs the "획득" event if the interaction defines one.
 * GetBallKey is a separate pickup path that gives every player the boss key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallKeyObject : KeyObject
{
    /// <summary>
    /// baraduAC is handed to the main character for the combined animation; indooAC records the
    /// main character's controller when the joint sequence starts.
    /// </summary>
    public RuntimeAnimatorController baraduAC, indooAC;
    public InteractionObject DoorInteraction;
    protected override IEnumerator GetKey(PlayerCharacter character)
    {
        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
        PlayerCharacter barabin = GameManager.instance.CharacterCache["Barabin"] as PlayerCharacter;
        PlayerCharacter indoo = GameManager.instance.CharacterCache["Main cha!"] as PlayerCharacter;

        if (PlayControllManager.instance.GetMyGroup(barabin) == PlayControllManager.instance.GetMyGroup(indoo))
        {
            CameraManager.instance.SetCamTarget(indoo.gameObject);
            indooAC = indoo.myAnimator.runtimeAnimatorController;

            // Whichever of the two did not trigger the pickup is held with stopFlag; after 0.25 s
            // only Barabin's flag is cleared so he can walk.
            if (character == indoo)
            {
                barabin.stopFlag = true;
            }
            else
            {
                indoo.stopFlag = true;
            }
            yield return new WaitForSeconds(0.25f);
            barabin.stopFlag = false;

            bool isRight = false;
            // An equal x counts as right; isRight chooses the side marker Barabin walks to and,
            // later, which "Baradu" trigger plays.
            if (barabin.transform.position.x >= indoo.transform.position.x)
            {
                GameObject right = GameObject.Find("Main cha Right");
                yield return StartCoroutine(barabin.GoToDestination(right.transform.position, true));
                isRight = true;
            }
            else
            {
                GameObject left = GameObject.Find("Main cha Left");
                yield return StartCoroutine(barabin.GoToDestination(left.transform.position, true));
            }

            yield return StartCoroutine(indoo.WhenActEventAnimationFunc());
            // Barabin is parked 10 units along z from the main character with sprite and shadow
            // hidden, so only the combined animation is seen.
            barabin.transform.position = indoo.transform.position + Vector3.forward * 10f;
            barabin.mySpriteRenderer.enabled = false;
            barabin.myShadowSpriteRenderer.enabled = false;
            barabin.myShadowSpriteRenderer.sortingLayerName = "UnderBackground";
            if (isRight)
            {
                indoo.myAnimator.SetTrigger("Baradu right");
            }
            else
            {
                indoo.myAnimator.SetTrigger("Baradu left");
            }
            yield return new WaitForSeconds(1.7f);
            indoo.TurnToDirection(Vector3.up);
            
            yield return StartCoroutine(indoo.WhenActEventAnimationFunc(baraduAC));
            indoo.Init();
            yield return StartCoroutine(indoo.GoToDestination(transform.position + Vector3.down * 2f, true));
            yield return new WaitForSeconds(0.33f);
            // Barabin is parked again relative to the main character's position after the walk.
            barabin.transform.position = indoo.transform.position + Vector3.forward * 10f;
            if (interaction.satisfiedEvents.ContainsKey("획득"))
            {
                yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["획득"].interactionData, "획득", gameObject, interaction, character));
            }

            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
        }
        else
        {
            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
            yield return StartCoroutine(interaction.EventOccur(false, character));
        }

    }
    IEnumerator GetBallKey(PlayerCharacter character)
    {
        if (interaction.satisfiedEvents.ContainsKey("획득"))
        {
            yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["획득"].interactionData,"획득", gameObject, interaction, character));
        }

        // Every party frame's boss key icon is made fully transparent before each player is given
        // the boss key.
        PartyFrame[] party = FindObjectsOfType<PartyFrame>();
        foreach (PartyFrame partyFrame in party)
        {
            partyFrame.bossKey.color = new Color(0, 0, 0, 0);
        }
        foreach (PlayerCharacter player in PlayControllManager.instance.GetAllPlayer())
        {
            player.SetBossKey(true);
        }

        SoundManager.instance.PlaySound("Superpositive Sound", transform.position, false);
        isEmpty = true;
        if (isDestory)
        {
            Destroy(gameObject);
        }
    }
}
