/*
 * Drives an enemy NPC that patrols through a GameManager event and, once it spots a player, chases
 * that player with path finding. Start sets the block layer masks, then either waits for the
 * patrol interaction's events and runs the patrol, or plays a frozen animation when isSleep is
 * set. SetFollowTarget and AttempTalk lead to FindPlayer, which blocks control and sounds the
 * siren, while Trace and FollowEvent start FollowCoroutine directly. FollowCoroutine widens the
 * masks, keeps sprinting on through FollowSpeedCor, and repeats GoToDestination legs, reacting to
 * mvResult until it is within 2 units of the target or loses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemyTestCharacter : NonPlayerCharacter
{
    /// <summary>
    /// Interaction whose satisfied event under the key "정찰" Start runs as the patrol; if it is
    /// unset, no patrol starts.
    /// </summary>
    public InteractionObject patrollInteraction;
    /// <summary>
    /// Seconds to pause after turning before a step, applied only while
    /// GameManager.EVTCallerCodeList is non-empty.
    /// </summary>
    private float turnWaitTime = 0.5f;
    /// <summary>
    /// When true, Start plays ActFreezing3 instead of patrolling, FindPlayer waits an extra 0.1 s,
    /// and Trace fires the Reset trigger.
    /// </summary>
    public bool isSleep = false;

    /// <summary>
    /// Runs at the start of each move step: if the animator's facing differs from the step
    /// direction and nothing is being followed, it turns first and waits up to turnWaitTime, ending
    /// early if a follow target appears.
    /// </summary>
    protected override IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        if (new Vector3(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY")) != direct && followTarget == null)
        {
            TurnToDirection(direct);
            // Example: with callers in EVTCallerCodeList at time 10, the wait lasts until 10.5;
            // with none, waitTime equals the current time, so the wait ends almost at once.
            var waitTime = Time.time + (GameManager.instance.EVTCallerCodeList.Count != 0 ? turnWaitTime : 0);
            yield return new WaitWhile(() => followTarget == null && Time.time <= waitTime);
            if(followTarget != null)
            {
                // A target that appeared during the pause sets stopMoveFlagWhenStart for the base
                // move logic to act on.
                stopMoveFlagWhenStart = true;
            }
        }
    }

    /// <summary>
    /// Sets the interaction and tag before awaiting base.Start, then replaces both layer masks so
    /// that each covers only the three block layers.
    /// </summary>
    protected override IEnumerator Start()
    {
        interaction = this.GetComponent<InteractionObject>();
        tag = "NPC";

        yield return StartCoroutine(base.Start());

        // Bits are added with +=, which works like OR only because each layer name maps to its own
        // bit; resetting to 0 first drops whatever base.Start set.
        lmFindPath = 0;
        lmAll = 0;
        lmAll += 1 << LayerMask.NameToLayer("PlayerInaccessibleBlock");
        lmAll += 1 << LayerMask.NameToLayer("VisualBlock");
        lmAll += 1 << LayerMask.NameToLayer("Block");

        lmFindPath += 1 << LayerMask.NameToLayer("PlayerInaccessibleBlock");
        lmFindPath += 1 << LayerMask.NameToLayer("VisualBlock");
        lmFindPath += 1 << LayerMask.NameToLayer("Block");

        if (!isSleep)
        {
            if (patrollInteraction)
            {
                // Waits until at least one event is satisfied; the lookup that follows expects the
                // key "정찰" to be among them.
                yield return new WaitUntil(() => patrollInteraction.satisfiedEvents.Count > 0);
                // The event runs under the name plus " 정찰", the same key that Trace and
                // SetFollowTarget remove from InProgressEventsNoCrtlBlock when a chase begins;
                // patrolCor keeps the handle.
                patrolCor = StartCoroutine(GameManager.instance.EventHandler(patrollInteraction.satisfiedEvents["정찰"].interactionData, name + " 정찰", gameObject, patrollInteraction));
            }
        }
        else
        {
            myAnimator.SetTrigger("ActFreezing3");
        }        
    }
    /// <summary>
    /// Reaction to spotting a player: adds this object's hash to CRTLBlockCallerCodeList, stops
    /// walking, faces the target, plays Act1 after 0.15 s, and 0.1 s later sounds the siren if that
    /// singleton exists.
    /// </summary>
    IEnumerator FindPlayer()
    {
        if(isSleep)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
        myAnimator.SetBool("Walk", false);
        if (followTarget)
        {
            TurnToDirection(followTarget.transform.position - transform.position);
        }

        yield return new WaitForSeconds(0.15f);
        myAnimator.SetTrigger("Act1");

        yield return new WaitForSeconds(0.1f);
        if(DarimoonSirenEvent.instance)
        {
            DarimoonSirenEvent.instance.Siren(playerTarget);
        }
    }
    public void FollowEvent()
    {
        // Resets through Init before chasing; FollowCoroutine reads followTarget at once, so a
        // target must already be set.
        Init();
        StartCoroutine(FollowCoroutine());
    }

    /// <summary>
    /// Starts a chase at once: a null target is ignored, a sleeping enemy gets the Reset trigger,
    /// and StopAllCoroutines ends the patrol and any running move before FollowCoroutine starts.
    /// </summary>
    public void Trace(GameObject _followTarget)
    {
        if (_followTarget == null)
            return;

        if(isSleep)
        {
            myAnimator.SetTrigger("Reset");
        }

        newPathFlag = true;
        followTarget = _followTarget;
        playerTarget = _followTarget.GetComponentInParent<CharacterObject>();

        GameManager.instance.InProgressEventsNoCrtlBlock.Remove(name + " 정찰");
        StopAllCoroutines();
        StartCoroutine(FollowCoroutine());
    }

    /// <summary>
    /// A non-null target is stored, and only when it has a CharacterObject parent is the patrol
    /// dropped from InProgressEventsNoCrtlBlock and FindPlayer run; unlike Trace, this neither
    /// stops coroutines nor starts FollowCoroutine. A null target clears both references.
    /// </summary>
    public override void SetFollowTarget(GameObject target)
    {
        if (target)
        {
            newPathFlag = true;
            followTarget = target;
            playerTarget = followTarget.GetComponentInParent<CharacterObject>();
            if (playerTarget)
            {
                GameManager.instance.InProgressEventsNoCrtlBlock.Remove(name + " 정찰");
                StartCoroutine(FindPlayer());
            }
        }
        else
        {
            followTarget = null;
            playerTarget = null;
        }
    }

    /// <summary>
    /// Sets applySuperRunFlag again every frame while followTarget exists, and ends once the target
    /// is cleared.
    /// </summary>
    public override IEnumerator FollowSpeedCor()
    {
        if (followTarget)
        {
            while (followTarget)
            {
                applySuperRunFlag = true;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Chase loop: each pass moves toward the player, then handles mvResult. It ends within 2 units
    /// of followTarget or when playerTarget becomes null, and then fires ActFreezing2.
    /// </summary>
    public override IEnumerator FollowCoroutine()
    {
        Debug.Log("Follow !!!!!!!!: " + followTarget.transform.root.name);

        // The chase masks add Default and PlayerBlock to the three block layers used while
        // patrolling.
        lmAll = 0;
        lmAll += 1 << LayerMask.NameToLayer("PlayerInaccessibleBlock");
        lmAll += 1 << LayerMask.NameToLayer("VisualBlock");
        lmAll += 1 << LayerMask.NameToLayer("Block");
        lmAll += 1 << LayerMask.NameToLayer("Default");
        lmAll += 1 << LayerMask.NameToLayer("PlayerBlock");

        lmFindPath = 0;
        lmFindPath += 1 << LayerMask.NameToLayer("PlayerInaccessibleBlock");
        lmFindPath += 1 << LayerMask.NameToLayer("VisualBlock");
        lmFindPath += 1 << LayerMask.NameToLayer("Block");
        lmFindPath += 1 << LayerMask.NameToLayer("Default");
        lmFindPath += 1 << LayerMask.NameToLayer("PlayerBlock");

        if (followTarget)
        {
            TurnToDirection(followTarget.transform.position - transform.position);
        }

        StartCoroutine(FollowSpeedCor());

        // randomPos stays zero here, so every leg aims at the player's exact position.
        var randomPos = Vector3.zero;
        while (playerTarget)
        {
            if(followTarget && Vector2.Distance(followTarget.transform.position, transform.position + randomPos) <= 2f)
            {
                break;
            }
            // Re-resolves the target as a PlayerCharacter on each pass; a non-player or cleared
            // followTarget makes this null, and the loop ends after the switch.
            playerTarget = followTarget ? followTarget.gameObject.GetComponentInParent<PlayerCharacter>() : null;
            if (playerTarget)
            {
                playerTarget.stopFlag = true;
                TurnToDirection(followTarget.transform.position - transform.position);
                Debug.LogError(playerTarget + " Move + " + playerTarget.transform.position);
                // Waits for the whole GoToDestination leg, whose outcome is read from mvResult
                // below; gtdCor keeps the handle.
                yield return gtdCor = StartCoroutine(GoToDestination(playerTarget.transform.position + randomPos));
                TurnToDirection(followTarget.transform.position - transform.position);
            }

            switch (mvResult)
            {
                case MoveError.SUCCESS:
                    CantMovePos.Clear();
                    break;
                case MoveError.FAR:
                    // FAR gives up: clearing the target nulls playerTarget, so the loop exits.
                    SetFollowTarget(null);
                    break;
                case MoveError.NOPATH:
                    // NOPATH switches to a random player from PlayControllManager, and the next
                    // pass re-resolves playerTarget from it.
                    followTarget = PlayControllManager.instance.GetAllPlayer()[UnityEngine.Random.Range(0, PlayControllManager.instance.GetAllPlayer().Count)].gameObject;
                    break;
                case MoveError.DONTUSE:
                    myAnimator.SetBool("Walk", false);
                    // DONTUSE and BLOCK stop walking, step _patrolIndex back, and use continue to
                    // skip the end-of-pass yield.
                    _patrolIndex--;
                    continue;
                case MoveError.BLOCK:
                    myAnimator.SetBool("Walk", false);
                    _patrolIndex--;
                    continue;
                // Target on a different height: considers stairs on this z level whose move check
                // is clear. Each is scored as the path length from its exit to
                // PatrolPos[_patrolIndex] plus the path length from here to the stair, and the
                // cheapest one goes into PatrolPos.
                case MoveError.DEFFENTHEIGHT:
                    yield return null;
                    StairObject[] stairObjects = GameObject.FindObjectsOfType<StairObject>();
                    StairObject stair = null;
                    Dictionary<StairObject, int> movePaths = new Dictionary<StairObject, int>();
                    float minMove = int.MaxValue;
                    foreach (StairObject s in stairObjects)
                    {
                        if (transform.position.z == s.transform.position.z)
                        {
                            var hit = s.CheckCollider(s.transform.position, s.GetDirect(), s.moveLm);
                            if (hit.collider != null)
                            {
                                Debug.Log(s.name + " // " +hit.collider.gameObject.name);
                            }
                            else
                            {
                                // A stair unreachable from either end is dropped from movePaths.
                                var checkPath = FindShortestPath(s.transform.position + s.GetMoveDirect(), PatrolPos[_patrolIndex]);
                                if (checkPath != null)
                                {
                                    movePaths.Add(s, checkPath.Count);
                                    checkPath = FindShortestPath(transform.position, s.transform.position);
                                    if (checkPath != null)
                                    {
                                        movePaths[s] += checkPath.Count;
                                        Debug.Log("계단까지 거리 " + s + "/" + movePaths[s]);
                                    }
                                    else
                                    {
                                        Debug.Log("계단까지 못감 " + s);
                                        movePaths.Remove(s);
                                    }
                                }
                                else
                                {
                                    Debug.Log("계단에서 못감 " + s + s.transform.position + s.GetMoveDirect() + PatrolPos[_patrolIndex]);
                                    // If the stair's exit is already the patrol point, only the
                                    // path to the stair counts; for example, 6 steps to the stair
                                    // scores 6.
                                    if(s.transform.position + s.GetMoveDirect() == PatrolPos[_patrolIndex])
                                    {
                                        checkPath = FindShortestPath(transform.position, s.transform.position);
                                        if (checkPath != null)
                                        {
                                            movePaths.Add(s, checkPath.Count);
                                            Debug.Log("사실 같은 곳이였던거임");
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Keeps the lowest score, so scores 12 and 9 pick the stair that scored 9; on
                    // a tie, the stair enumerated first wins.
                    foreach (KeyValuePair<StairObject, int> pair in movePaths)
                    {
                        if (pair.Value < minMove)
                        {
                            stair = pair.Key;
                            minMove = pair.Value;
                        }
                    }

                    // A stair already in PatrolPos is not inserted again; otherwise it goes in at
                    // _patrolIndex and the index steps back by one.
                    if (stair != null && !PatrolPos.Contains(stair.transform.position))
                    {
                        Debug.Log("결정된 계단 : " + stair);
                        PatrolPos.Insert(_patrolIndex, stair.transform.position);
                        _patrolIndex--;
                    }
                    break;
            }

            yield return null;
        }
        myAnimator.SetTrigger("ActFreezing2");
    }    

    /// <summary>
    /// Talking to this enemy turns it toward the player and sets the player as target, which runs
    /// FindPlayer.
    /// </summary>
    public override void AttempTalk(PlayerCharacter player)
    {
        TurnToDirection(player.transform.position - transform.position);
        SetFollowTarget(player.gameObject);
    }
}
