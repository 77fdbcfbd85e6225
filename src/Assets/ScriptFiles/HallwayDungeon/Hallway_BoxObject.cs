/*
 * A hallway box that players shake and can topple. attemptCnt counts recent push attempts, is
 * capped at 3, decays by one every 0.1 s through DecreaseAttemptCnt, and is copied to the animator
 * each frame. A push collapses the box once attemptCnt has reached 3 or the player interacted with
 * it directly, provided the push axis suits the box's orientation; a collapsed box reports itself
 * to HallwayRunManager and then refuses further pushes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hallway_BoxObject : BoxObject
{
    public bool swayFromSideLR;
    public bool isCollapsed;
    public int attemptCnt;
    public Transform collapsedBoxTR;
    HallwayNpc NPC;
    protected override void Start()
    {
        base.Start();
        StartCoroutine(DecreaseAttemptCnt());
        NPC = FindObjectOfType<HallwayNpc>();
    }
    public override bool AttemptTalk(CharacterObject character)
    {
        // Interacting pushes at once with PressButton set, so the box can collapse without
        // building up attempts.
        if (character is PlayerCharacter && !isCollapsed)
        {
            Push(character as PlayerCharacter, (character.transform.position - transform.position).normalized, true);
        }
        return false;
    }

    public override bool AttemptPush(CharacterObject character)
    {
        if (character.tag == "NPC")
        {
            character.newPathFlag = true;
            return false;
        }
        if (isCollapsed)
        {
            character.newPathFlag = true;
            return false;
        }

        // Postfix increment capped at 3: from 2 the count becomes 3, and from 3 it goes to 4 and
        // back to 3. Non-player characters are counted but refused.
        if (attemptCnt++ >= 2)
        {
            attemptCnt = 3;
        }

        if (character.tag == "Player")
        {
            return true;
        }

        return false;
    }
    protected override void Update()
    {
        ani.SetInteger("AttemptCnt", attemptCnt);
    }
    IEnumerator DecreaseAttemptCnt()
    {
        while (true)
        {
            yield return new WaitWhile(() => attemptCnt == 0);
            // Example: from 3 the count falls to 0 in about 0.3 s, then the loop waits for a new
            // attempt.
            yield return new WaitForSeconds(0.1f);
            attemptCnt -= 1;
            if (attemptCnt < 0)
            {
                attemptCnt = 0;
            }
        }
    }
    public override bool Push(PlayerCharacter character)
    {
        Push(character, (character.transform.position - transform.position).normalized, false);
        return false;
    }
    void Push(PlayerCharacter character, Vector3 pushDirect, bool PressButton)
    {
        character.isMoveBackByAttack = true;
        ani.SetFloat("DirX", (mySpriteRenderer.flipX ? -pushDirect.x : pushDirect.x));
        ani.SetFloat("DirY", pushDirect.y);
        character.myAnimator.SetTrigger("Act2 Loop");
        character.myAnimator.SetBool("Walk", false);
        if (attemptCnt >= 3 | PressButton)
        {
            // pushDirect points from the box to the player; with swayFromSideLR false the box
            // collapses only for a nonzero x component, with it true only for a nonzero y.
            if (!swayFromSideLR && pushDirect.x != 0)
            {
                tag = "Untagged";
                HallwayRunManager.instance.CollapseBox(transform.position);
                isCollapsed = true;
            }
            else if (swayFromSideLR && pushDirect.y != 0)
            {
                tag = "Untagged";
                HallwayRunManager.instance.CollapseBox(transform.position);
                isCollapsed = true;
            }
            ani.SetTrigger("Shake");
            ani.SetBool("Collpase", isCollapsed);

        }
        else
        {
            ani.SetTrigger("Shake");
        }

    }
    public IEnumerator CheckOverlapNPC()
    {
        while (true)
        {
            if (Vector2.Distance(NPC.transform.position, collapsedBoxTR.position) < 1f)
            {
                Debug.LogError("Overlap NPC");
            }
            yield return null;
        }
    }
}
