/*
 * Moves a non-player character either around a looping list of patrol points or after a follow
 * target, both through the base GoToDestination and its mvResult. patrolCor and followCor are the
 * handles of the two loops, and a null handle means that loop is not running. SetFollowTarget and
 * OnEnable stop one loop before starting the other. After a failed move, both loops retry when
 * blocked and, on a height difference, route through the cheapest reachable StairObject.
 * LateUpdate keeps the follow loop going by raising newPathFlag while the player moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;

public class NonPlayerCharacter : CharacterObject
{
    /// <summary>
    /// Waypoints walked in order. PatrolCoroutine may insert stair positions here, and they are
    /// discarded at the end of each lap.
    /// </summary>
    public List<Vector3> PatrolPos = new List<Vector3>();

    /// <summary>
    /// Copy of PatrolPos taken once after base start-up, used to restore the list when a lap ends.
    /// </summary>
    public List<Vector3> OriPatrolPos = new List<Vector3>();

    public Coroutine patrolCor;

    public Coroutine followCor;

    public InteractionObject interaction;

    [SerializeField]
    protected GameObject followTarget;

    [SerializeField]
    protected CharacterObject playerTarget;

    /// <summary>
    /// Kept on the object so a restarted patrol resumes at the same waypoint. At lap end it is set
    /// to -1 so that the loop increment lands on 0.
    /// </summary>
    protected int _patrolIndex;

    /// <summary>
    /// While this is set, the patrol loop stops at its next condition check.
    /// </summary>
    public bool isMyEvent;

    public bool MoveWhithTargetFlag;

    private SpriteMask sprMask;

    /// <summary>
    /// One-shot request consumed by FollowCoroutine, which then steps to a random neighbouring
    /// position instead of toward the target.
    /// </summary>
    public bool PushByPlayer;

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // While following, and while the player's move coroutine runs, request a new path every
        // frame and forget blocked cells, so the NPC keeps re-planning toward where the player is
        // now.
        if (followCor != null && MoveWhithTargetFlag && playerTarget && (playerTarget as PlayerCharacter).moveCor != null)
        {
            newPathFlag = true;
            CantMovePos.Clear();
        }
        // Copies the current sprite so a child mask matches the animated shape.
        if (sprMask)
        {
            sprMask.sprite = mySpriteRenderer.sprite;
        }
    }

    public string GetFollowTargetName()
    {
        if (followTarget)
        {
            return followTarget.name;
        }
        return "";
    }

    private void Reset()
    {
        interaction = gameObject.AddComponent<InteractionObject>();
    }

    /// <summary>
    /// Waits for the base Start to finish before snapshotting PatrolPos. Objects whose name
    /// contains Voice lose both colliders.
    /// </summary>
    protected override IEnumerator Start()
    {
        interaction = GetComponent<InteractionObject>();
        tag = "NPC";
        yield return StartCoroutine(base.Start());
        OriPatrolPos.AddRange(PatrolPos);
        sprMask = GetComponentInChildren<SpriteMask>();
        if (name.Contains("Voice") || name.Contains("voice"))
        {
            baseCollider.enabled = false;
            blockCollider.enabled = false;
        }
    }

    /// <summary>
    /// Disabling a GameObject stops its coroutines but leaves these handles set, so both are
    /// cleared here. A follow is restarted through SetFollowTarget, and patrol starts only if
    /// neither loop is running.
    /// </summary>
    private void OnEnable()
    {
        Debug.Log("Name " + name);
        if (patrolCor != null)
        {
            StopCoroutine(patrolCor);
            patrolCor = null;
        }
        if (followCor != null)
        {
            followCor = null;
            SetFollowTarget(followTarget);
        }
        if (PatrolPos.Count > 0 && patrolCor == null && followCor == null)
        {
            patrolCor = StartCoroutine(PatrolCoroutine());
        }
    }

    /// <summary>
    /// A null target ends following and resumes patrol when there are waypoints. Otherwise patrol
    /// stops and FollowCoroutine starts, unless one already runs; in that case the running loop
    /// picks up the new followTarget and playerTarget.
    /// </summary>
    public virtual void SetFollowTarget(GameObject target)
    {
        followTarget = target;
        if (target == null)
        {
            if (PatrolPos.Count > 0 && patrolCor == null)
            {
                patrolCor = StartCoroutine(PatrolCoroutine());
            }
            if (followCor != null)
            {
                StopCoroutine(followCor);
                followCor = null;
            }
            return;
        }
        if (patrolCor != null)
        {
            StopCoroutine(patrolCor);
            patrolCor = null;
        }
        if (followTarget)
        {
            playerTarget = followTarget.GetComponentInParent<CharacterObject>();
        }
        else
        {
            playerTarget = null;
        }
        if (followCor == null)
        {
            MoveWhithTargetFlag = true;
            newPathFlag = true;
            followCor = StartCoroutine(FollowCoroutine());
        }
    }

    public GameObject GetFollowTarget()
    {
        return followTarget;
    }

    public virtual void AttempUseItem(MainCharacter player)
    {
        if (interaction)
        {
            StartCoroutine(interaction.EventOccurByItem(player.item.id, player));
        }
    }

    public virtual void AttempTalk(PlayerCharacter player)
    {
        if (interaction)
        {
            StartCoroutine(interaction.EventOccur(isByRay: false, player));
        }
    }

    /// <summary>
    /// Each frame, copies the target's run flag and turns on super-run when the target is more than
    /// 2.5 units away: at 3 units the NPC super-runs, at 2 it does not. Ends once followTarget is
    /// gone.
    /// </summary>
    public virtual IEnumerator FollowSpeedCor()
    {
        if (!followTarget)
        {
            yield break;
        }
        CharacterObject followChar = followTarget.gameObject.GetComponent<CharacterObject>();
        while (followTarget)
        {
            applyRunFlag = followChar.applyRunFlag;
            if (Vector2.Distance(followTarget.transform.position, base.transform.position) > 2.5f)
            {
                applySuperRunFlag = true;
            }
            else
            {
                applySuperRunFlag = false;
            }
            yield return null;
        }
    }

    /// <summary>
    /// playerTarget is re-read here as the PlayerCharacter on the target object itself, and the
    /// loop ends when that is null. Each round waits for newPathFlag, which LateUpdate or
    /// SetFollowTarget raise.
    /// </summary>
    public virtual IEnumerator FollowCoroutine()
    {
        Debug.Log(followTarget);
        playerTarget = followTarget.gameObject.GetComponent<PlayerCharacter>();
        StartCoroutine(FollowSpeedCor());
        while (playerTarget)
        {
            yield return new WaitUntil(() => newPathFlag);
            // Destinations are tried in this order: a pending push first, then the second entry of
            // the player's prevPath when it holds at least two entries, then the target's current
            // position.
            if (PushByPlayer)
            {
                PushByPlayer = false;
                yield return gtdCor = StartCoroutine(GoToDestination(base.transform.position + RandomDirectVector()[0]));
            }
            else if (playerTarget && playerTarget.prevPath.Count >= 2)
            {
                yield return gtdCor = StartCoroutine(GoToDestination((playerTarget.prevPath.Count >= 2) ? playerTarget.prevPath[1] : followTarget.transform.position));
            }
            else
            {
                yield return gtdCor = StartCoroutine(GoToDestination(followTarget.transform.position));
            }
            switch (mvResult)
            {
            case MoveError.SUCCESS:
                CantMovePos.Clear();
                break;
            // On a block, the walk animation stops and the loop goes straight back to waiting for
            // a new path.
            case MoveError.DONTUSE:
            case MoveError.BLOCK:
                myAnimator.SetBool("Walk", value: false);
                _patrolIndex--;
                continue;
            case MoveError.DEFFENTHEIGHT:
                {
                    yield return null;
                    // Stairs are searched again each time, and only those at the NPC's z are
                    // considered. A stair whose own probe hits a collider not belonging to this
                    // NPC is skipped as occupied.
                    StairObject[] AllStairs = UnityEngine.Object.FindObjectsOfType<StairObject>();
                    StairObject minValueStairs = null;
                    Dictionary<StairObject, int> distCompare = new Dictionary<StairObject, int>();
                    float minValue = int.MaxValue;
                    foreach (StairObject Stair in AllStairs)
                    {
                        if (base.transform.position.z != Stair.transform.position.z)
                        {
                            continue;
                        }
                        RaycastHit rcHt = Stair.CheckCollider(Stair.transform.position, Stair.GetDirect(), Stair.moveLm);
                        if (rcHt.collider != null && rcHt.collider.GetComponentInParent<CharacterObject>() != this)
                        {
                            Debug.Log(Stair.name + " // " + rcHt.collider.gameObject.name);
                            continue;
                        }
                        // A stair's score is the path length from its exit to the target plus the
                        // length from the NPC to the stair, e.g. 4 + 6 = 10. The stair is dropped
                        // if either leg has no path.
                        List<Vector3> path = FindShortestPath(Stair.transform.position + Stair.GetMoveDirect(), followTarget.transform.position);
                        if (path != null)
                        {
                            distCompare.Add(Stair, path.Count);
                            path = FindShortestPath(base.transform.position, Stair.transform.position);
                            if (path != null)
                            {
                                distCompare[Stair] += path.Count;
                                Debug.Log("계단까지 거리 " + Stair + "/" + distCompare[Stair]);
                                continue;
                            }
                            Debug.Log("계단까지 못감 " + Stair);
                            distCompare.Remove(Stair);
                            continue;
                        }
                        Debug.Log("계단에서 못감 " + Stair + (Stair.transform.position + Stair.GetMoveDirect()) + followTarget.transform.position);
                        // When no path leaves the exit because the exit is the target itself, only
                        // the leg to the stair counts.
                        if (Stair.transform.position + Stair.GetMoveDirect() == followTarget.transform.position)
                        {
                            path = FindShortestPath(base.transform.position, Stair.transform.position);
                            if (path != null)
                            {
                                distCompare.Add(Stair, path.Count);
                                Debug.Log("사실 같은 곳이였던거임");
                            }
                        }
                    }
                    // Strict less-than keeps the first lowest score in dictionary order when
                    // scores tie. With no candidate, nothing moves and the loop waits for the next
                    // path request.
                    foreach (KeyValuePair<StairObject, int> Pair in distCompare)
                    {
                        if (Pair.Value < minValue)
                        {
                            minValueStairs = Pair.Key;
                            minValue = Pair.Value;
                        }
                    }
                    if (minValueStairs)
                    {
                        Debug.Log("결정된 계단 : " + minValueStairs);
                        yield return gtdCor = StartCoroutine(GoToDestination(minValueStairs.transform.position));
                    }
                    break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Walks the waypoints from _patrolIndex after a 0.1 s delay, skipping a waypoint the NPC
    /// already stands on. A negative index left by an earlier run is clamped to 0.
    /// </summary>
    public IEnumerator PatrolCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        Debug.Log("Start Patrol " + base.name + " // " + Time.time);
        if (_patrolIndex < 0)
        {
            _patrolIndex = 0;
        }
        for (; _patrolIndex < PatrolPos.Count && !isMyEvent; _patrolIndex++)
        {
            if (PatrolPos[_patrolIndex] != base.transform.position)
            {
                yield return gtdCor = StartCoroutine(GoToDestination(PatrolPos[_patrolIndex]));
                switch (mvResult)
                {
                case MoveError.SUCCESS:
                    CantMovePos.Clear();
                    break;
                // Decrementing before continue cancels the loop increment, so the same waypoint is
                // retried. The continue also skips the lap check.
                case MoveError.DONTUSE:
                case MoveError.BLOCK:
                    myAnimator.SetBool("Walk", value: false);
                    _patrolIndex--;
                    continue;
                case MoveError.DEFFENTHEIGHT:
                    {
                        yield return null;
                        // Stairs are filtered and scored as in FollowCoroutine, but measured
                        // against the current waypoint.
                        StairObject[] AllStairs = UnityEngine.Object.FindObjectsOfType<StairObject>();
                        StairObject minValueStairs = null;
                        Dictionary<StairObject, int> distCompare = new Dictionary<StairObject, int>();
                        float minValue = int.MaxValue;
                        foreach (StairObject Stair in AllStairs)
                        {
                            if (base.transform.position.z != Stair.transform.position.z)
                            {
                                continue;
                            }
                            RaycastHit rcHt = Stair.CheckCollider(Stair.transform.position, Stair.GetDirect(), Stair.moveLm);
                            if (rcHt.collider != null && rcHt.collider.GetComponentInParent<CharacterObject>() != this)
                            {
                                Debug.Log(Stair.name + " // " + rcHt.collider.gameObject.name);
                                continue;
                            }
                            List<Vector3> path = FindShortestPath(Stair.transform.position + Stair.GetMoveDirect(), PatrolPos[_patrolIndex]);
                            if (path != null)
                            {
                                distCompare.Add(Stair, path.Count);
                                path = FindShortestPath(base.transform.position, Stair.transform.position);
                                if (path != null)
                                {
                                    distCompare[Stair] += path.Count;
                                    Debug.Log("계단까지 거리 " + Stair + "/" + distCompare[Stair]);
                                    continue;
                                }
                                Debug.Log("계단까지 못감 " + Stair);
                                distCompare.Remove(Stair);
                                continue;
                            }
                            Debug.Log("계단에서 못감 " + Stair + (Stair.transform.position + Stair.GetMoveDirect()) + PatrolPos[_patrolIndex]);
                            if (Stair.transform.position + Stair.GetMoveDirect() == PatrolPos[_patrolIndex])
                            {
                                path = FindShortestPath(base.transform.position, Stair.transform.position);
                                if (path != null)
                                {
                                    distCompare.Add(Stair, path.Count);
                                    Debug.Log("사실 같은 곳이였던거임");
                                }
                            }
                        }
                        foreach (KeyValuePair<StairObject, int> Pair in distCompare)
                        {
                            if (Pair.Value < minValue)
                            {
                                minValueStairs = Pair.Key;
                                minValue = Pair.Value;
                            }
                        }
                        // The chosen stair is inserted before the current waypoint and the index
                        // is stepped back, so the stair is visited next. Skipping stairs already
                        // in the list stops one from being inserted repeatedly. Example: with
                        // A,B,C and stair S needed before C, the list becomes [A,B,S,C]; S is
                        // walked, then C, and the lap reset removes S.
                        if (minValueStairs && !PatrolPos.Contains(minValueStairs.transform.position))
                        {
                            Debug.Log("결정된 계단 : " + minValueStairs);
                            PatrolPos.Insert(_patrolIndex, minValueStairs.transform.position);
                            _patrolIndex--;
                        }
                        break;
                    }
                }
            }
            else
            {
                Debug.Log("같은 위치인 경우");
            }
            // After the last waypoint, the original list is restored and the index set to -1. The
            // increment then restarts at the first waypoint, so patrol repeats until isMyEvent is
            // set.
            if (_patrolIndex == PatrolPos.Count - 1)
            {
                PatrolPos.Clear();
                PatrolPos.AddRange(OriPatrolPos);
                _patrolIndex = -1;
            }
        }
    }

    /// <summary>
    /// Each of the four movement hooks only waits one frame, so NPC moves do no extra work at their
    /// start, midpoint, end or move-back.
    /// </summary>
    protected override IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        yield return null;
    }

    protected override IEnumerator WhenEndOfMoveCor()
    {
        yield return null;
    }

    protected override IEnumerator WhenHalfMoveCor()
    {
        yield return null;
    }

    protected override IEnumerator WhenMoveBackCor()
    {
        yield return null;
    }
}
