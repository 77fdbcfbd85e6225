/*
 * Drives an NPC that chases the player along a hallway and, on reaching them, knocks them down and
 * calls HitAndRestart. SetFollowTarget starts FollowCoroutine once, and it repeats GoToDestination
 * until within 1 unit, calling Jump after each failed move. WhenStartOfMoveCor chooses running or
 * sprinting from the hallwaySpeeds entry for the current life, and WhenEndOfMoveCor pauses on
 * turns, smashes blocking objects and requests a new path. Start removes Default from both masks
 * and picks the hallwaySpeeds index from the remaining lives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HallwayNpc : NonPlayerCharacter
{
    /// <summary>
    /// Per-life tuning: SprtintStart is the step count after which random sprinting begins, and
    /// randomSprint is the percent chance per step.
    /// </summary>
    [System.Serializable]
    public class hallwaySpeed
    {
        public int SprtintStart;
        public int randomSprint;
    }
    public List<hallwaySpeed> hallwaySpeeds;

    /// <summary>
    /// Index into hallwaySpeeds, set by Start to the life count minus one, so the list needs at
    /// least as many entries as there are lives.
    /// </summary>
    int playerLife = 10;

    public LayerMask checkBox;
    public Transform startSprintTR;
    /// <summary>
    /// Smallest distance to the player seen at a step start; each new minimum forces a new path.
    /// </summary>
    float closestDistance = 9999;

    public float turnWait;
    public float waitTime = 1.25f;
    /// <summary>
    /// Sprint chance in percent before sprintStart passes the per-life threshold, used only above
    /// startSprintTR.
    /// </summary>
    public float randomSprint = 20;

    /// <summary>
    /// Steps since the last reset; Jump and the boxed-in break reset it to 0.
    /// </summary>
    int sprintStart = 0;
    Vector2 prevDiretion;
    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());
        // Subtraction clears the Default bit only if base.Start set it, so it must already be in
        // both masks.
        lmAll -= 1 << LayerMask.NameToLayer("Default");
        lmFindPath -= 1 << LayerMask.NameToLayer("Default");
        playerLife = PlayControllManager.instance.GetLife() - 1;
    }

    /// <summary>
    /// A null target goes to the base; otherwise the target is updated in place, and
    /// FollowCoroutine starts only while followCor is null, so repeated calls just retarget the
    /// running chase.
    /// </summary>
    public override void SetFollowTarget(GameObject target)
    {
        if (target == null)
        {
            base.SetFollowTarget(target);
            return;
        }
        followTarget = target;

        if (followTarget)
        {
            playerTarget = followTarget.GetComponentInParent<CharacterObject>();
        }

        if (followCor == null)
        {
            newPathFlag = true;
            followCor = StartCoroutine(FollowCoroutine());
        }
    }

    public override IEnumerator FollowCoroutine()
    {
        Debug.Log(followTarget);
        // The target needs a PlayerCharacter on its own object, not on a parent.
        playerTarget = followTarget.gameObject.GetComponent<PlayerCharacter>();
        while (Vector2.Distance(playerTarget.transform.position, transform.position) > 1f)
        {
            yield return gtdCor =  StartCoroutine(GoToDestination(playerTarget.transform.position));
            // Every failure case calls Jump, which only teleports while off screen; SUCCESS clears
            // CantMovePos.
            switch (mvResult)
            {
                case MoveError.SUCCESS:
                    CantMovePos.Clear();
                    break;
                case MoveError.FAR:
                    Debug.LogError("ERROR : FAR");
                    Jump();
                    break;
                case MoveError.NOPATH:
                    Debug.LogError("ERROR : NOPATH");
                    Jump();
                    break;
                case MoveError.DONTUSE:
                    Debug.LogError("ERROR : DONTUSE");
                    Jump();
                    break;
                case MoveError.BLOCK:
                    Debug.LogError("ERROR : BLOCK");
                    Jump();
                    break;
            }
        }

        // Catch sequence: blocks control, resets the player, then after 0.125 s makes them tumble
        // and sit, plays Act1, and restarts 0.3 s later.
        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
        playerTarget.Init(false);
        yield return new WaitForFixedUpdate();
        playerTarget.myAnimator.SetTrigger("Reset");

        yield return new WaitForSeconds(0.125f);
        playerTarget.myAnimator.SetTrigger("Tumble");
        playerTarget.myAnimator.SetBool("Sit Down", true);
        TurnToDirection(playerTarget.transform.position - transform.position);

        myAnimator.SetBool("Walk", false);
        myAnimator.SetBool("Run", false);
        myAnimator.SetTrigger("Act1");
        yield return new WaitForSeconds(0.3f);
        PlayControllManager.instance.HitAndRestart(null);
    }

    /// <summary>
    /// Reads playerTarget, so it only works while a chase is running.
    /// </summary>
    protected override IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        float distance = Vector2.Distance(playerTarget.gameObject.transform.position, transform.position);

        if (distance < closestDistance)
        {
            closestDistance = distance;
            stopMoveFlagWhenStart = true;
            newPathFlag = true;
        }


        applyRunFlag = true;
        sprintStart++;
        // Example: with SprtintStart 5 and randomSprint 30, from step 6 onward Range(0,100) > 70
        // gives a 29 in 100 chance to sprint on each step.
        if (sprintStart > hallwaySpeeds[playerLife].SprtintStart)
        {
            applySuperRunFlag = UnityEngine.Random.Range(0, 100) > 100 - hallwaySpeeds[playerLife].randomSprint;
        }
        else if (transform.position.y > startSprintTR.position.y)
        {
            applySuperRunFlag = UnityEngine.Random.Range(0, 100) > 100 - randomSprint;
        }

        yield return null;
    }

    protected override IEnumerator WhenEndOfMoveCor()
    {
        var direction = new Vector2(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
        // Probes one unit ahead with checkBox; on a hit, rays along the swapped components test
        // both sides against lmAll.
        var hit = CheckColliderByRayCast(transform.position, direction, 1f, checkBox);

        // Early steps pause a random turnWait/2 to turnWait seconds whenever the facing changes.
        if (prevDiretion != direction && sprintStart < hallwaySpeeds[playerLife].SprtintStart)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(turnWait / 2, turnWait));
        }
        prevDiretion = direction;
        if (hit.collider != null)
        {
            Vector2 newDirection = new Vector2(myAnimator.GetFloat("DirY"), myAnimator.GetFloat("DirX"));
            var checkLeft = CheckColliderByRayCast(transform.position, newDirection, 1f, lmAll);
            var checkRight = CheckColliderByRayCast(transform.position, newDirection * (-1), 1f, lmAll);
            // Boxed in on both sides: resets the sprint count, plays Act3, breaks the hit
            // FieldObject and waits waitTime.
            if (checkLeft.collider != null && checkRight.collider != null)
            {
                sprintStart = 0;
                myAnimator.SetTrigger("Act3");
                FieldObject fo = hit.collider.GetComponentInParent<FieldObject>();
                if (fo)
                {
                    fo.ani.SetTrigger("Break");
                }
                yield return new WaitForSeconds(waitTime);
            }
        }

        // Calls Jump every physics step until im is true.
        while (!im)
        {
            Jump();
            Debug.Log("Jump");
            yield return new WaitForFixedUpdate();
        }

        newPathFlag = true;

        yield return new WaitForFixedUpdate();
    }

    public void FollowEvent()
    {

    }

    /// <summary>
    /// Moves one unit up or down toward the player, but only while the NPC is outside the camera
    /// viewport (x or y beyond 0..1); on screen it does nothing.
    /// </summary>
    void Jump()
    {
        var jumpPos = transform.position + (playerTarget.transform.position.y < transform.position.y ? Vector3.down : Vector3.up);
        var jumpTestPos = Camera.main.WorldToViewportPoint(transform.position);
        if (jumpTestPos.x < 0 || jumpTestPos.x > 1 || jumpTestPos.y < 0 || jumpTestPos.y > 1)
        {
            transform.position = jumpPos;
            sprintStart = 0;
            CantMovePos.Clear();
        }
    }
}
