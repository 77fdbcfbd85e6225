/*
 * Drives a non-player character that, when talked to, either fires its interaction event or slides
 * in a straight line until it stops beside a blocking collider. It can also follow the first
 * player or fall back to patrolling. AttemptTalk calls CheckForExitsForLss to count open
 * neighbouring sides and then clears the side the player stands on. It then picks a slide from
 * exitCount and the player's side and runs it through the inherited MoveCoroutine, whose start and
 * end hooks here switch the object's layer. FollowCoroutine chases the player, reacts to each move
 * result, and on a height mismatch inserts the cheapest reachable stair into the patrol route.
 */
using System.Collections;
using System.Collections.Generic;
using SpriteMan3D.Core;
using UnityEngine;
using DialogueEditor;

public class LerserserCharacter : NonPlayerCharacter
{
    /// <summary>
    /// Layers probed for open sides and for the collider a slide stops at; Start adds the Block
    /// layer bit to whatever is set in the Inspector.
    /// </summary>
    public LayerMask lssPuzzleMask;
    /// <summary>
    /// Set by CheckForExitsForLss for each side whose probe hit nothing; AttemptTalk then clears
    /// the side toward the player.
    /// </summary>
    public bool leftExit, rightExit, upExit, downExit;
    /// <summary>
    /// Number of open sides minus one, because CheckForExitsForLss starts it at -1: one open side
    /// gives 0, four give 3. AttemptTalk does not lower it when it clears the player's side.
    /// </summary>
    public int exitCount;
    /// <summary>
    /// Set on the first WhenEventDoNotMove call; nothing in this class resets it, so that method's
    /// body runs once per instance.
    /// </summary>
    private bool whenEvnetDoNotMoveFlag;
    /// <summary>
    /// Waits for the base Start to finish before overwriting its masks, so path finding considers
    /// only the Block layer; isArrival is set so the first AttemptTalk is not rejected.
    /// </summary>
    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());
        lmFindPath = 0;
        lmFindPath += (1 << LayerMask.NameToLayer("Block"));
        lssPuzzleMask += (1 << LayerMask.NameToLayer("Block"));
        isArrival = true;
    }

    /// <summary>
    /// Ignored while walking or before arrival, so a second talk cannot start an overlapping slide.
    /// The player's side sets direct, checking x before y: a player at offset (1, 1) counts as
    /// right.
    /// </summary>
    public override void AttempTalk(PlayerCharacter player)
    {
        if(isWalk || !isArrival)
        {
            return;
        }
        CheckForExitsForLss();
        // If the offset is exactly zero, no branch below matches and direct keeps the zero vector.
        Vector3 direct = player.transform.position - transform.position;
        if (direct.x > 0)
        {
            rightExit = false;
            direct = Vector2.right;
        }
        else if (direct.x < 0)
        {
            leftExit = false;
            direct = Vector2.left;
        }
        else if (direct.y > 0)
        {
            upExit = false;
            direct = Vector2.up;
        }
        else if (direct.y < 0)
        {
            downExit = false;
            direct = Vector2.down;
        }
        Debug.Log(exitCount);
        // With exitCount 0 (one open side) and no interaction assigned, nothing happens.
        if (exitCount == 0)
        {
            if(interaction)
            {
                StartCoroutine(interaction.EventOccur(false, player));
                return;
            }
        }
        else if (exitCount == 1)
        {
            // Only the first flag still set, in the order left, right, up, down, is used. Each
            // destination is the floored hit position minus the current position plus one cell
            // back toward the character: at (7, 5) with a hit at (2.6, 5), floor gives (2, 5),
            // minus (7, 5) is (-5, 0), plus right is (-4, 0), ending at (3, 5) beside the blocker.
            if (leftExit)
            {
                Debug.Log("left");
                // If nothing on lssPuzzleMask lies that way, hit.collider is null and no move
                // starts.
                RaycastHit hit = CheckColliderByRayCast(transform.position, Vector2.left, lssPuzzleMask);
                if (hit.collider)
                {
                    Debug.Log(hit.collider.transform.position - transform.position);
                    StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit.collider.transform.position.x), Mathf.FloorToInt(hit.collider.transform.position.y)) - transform.position + Vector3.right));
                }
            }
            else if (rightExit)
            {
                Debug.Log("right");
                RaycastHit hit = CheckColliderByRayCast(transform.position, Vector2.right, lssPuzzleMask);
                if (hit.collider)
                {
                    Debug.Log(hit.collider.transform.position - transform.position);
                    StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit.collider.transform.position.x), Mathf.FloorToInt(hit.collider.transform.position.y)) - transform.position + Vector3.left));
                }
            }
            else if (upExit)
            {
                Debug.Log("up");
                RaycastHit hit = CheckColliderByRayCast(transform.position, Vector2.up, lssPuzzleMask);
                if (hit.collider)
                {
                    Debug.Log(hit.collider.transform.position - transform.position);
                    StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit.collider.transform.position.x), Mathf.FloorToInt(hit.collider.transform.position.y)) - transform.position + Vector3.down));
                }
            }
            else if (downExit)
            {
                Debug.Log("down");
                RaycastHit hit = CheckColliderByRayCast(transform.position, Vector2.down, lssPuzzleMask);
                if (hit.collider)
                {
                    Debug.Log(hit.collider.transform.position - transform.position);
                    StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit.collider.transform.position.x), Mathf.FloorToInt(hit.collider.transform.position.y)) - transform.position + Vector3.up));
                }
            }
        }
        else if (exitCount == 2)
        {
            // exitCount 2 means three sides were open. If left and right are still both open after
            // clearing the player's side, a player above sends it right and a player below sends
            // it left.
            if (leftExit && rightExit)
            {
                if (direct == Vector3.up)
                {
                    RaycastHit hit1 = CheckColliderByRayCast(transform.position, Vector2.right, lssPuzzleMask);
                    if (hit1.collider)
                    {
                        StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit1.collider.transform.position.x), Mathf.FloorToInt(hit1.collider.transform.position.y)) - transform.position + Vector3.left));
                    }
                }
                else if (direct == Vector3.down)
                {
                    RaycastHit hit2 = CheckColliderByRayCast(transform.position, Vector2.left, lssPuzzleMask);
                    if (hit2.collider)
                    {
                        StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit2.collider.transform.position.x), Mathf.FloorToInt(hit2.collider.transform.position.y)) - transform.position + Vector3.right));
                    }
                }
            }
            else if (upExit && downExit)
            {
                // Likewise, with up and down both open, a player on the left sends it down and a
                // player on the right sends it up.
                if (direct == Vector3.left)
                {
                    RaycastHit hit1 = CheckColliderByRayCast(transform.position, Vector2.down, lssPuzzleMask);
                    if (hit1.collider)
                    {
                        StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit1.collider.transform.position.x), Mathf.FloorToInt(hit1.collider.transform.position.y)) - transform.position + Vector3.up));
                    }
                }
                else if (direct == Vector3.right)
                {
                    RaycastHit hit2 = CheckColliderByRayCast(transform.position, Vector2.up, lssPuzzleMask);
                    if (hit2.collider)
                    {
                        StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit2.collider.transform.position.x), Mathf.FloorToInt(hit2.collider.transform.position.y)) - transform.position + Vector3.down));
                    }
                }
            }
            else
            {
                // Otherwise, as with two open sides at a right angle, it slides straight away from
                // the player: the ray runs along -direct and the added direct keeps it one cell
                // short of the hit.
                RaycastHit hit = CheckColliderByRayCast(transform.position, -direct, lssPuzzleMask);
                if (hit.collider)
                {
                    StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit.collider.transform.position.x), Mathf.FloorToInt(hit.collider.transform.position.y)) - transform.position + direct));
                }
            }
        }
        else if (exitCount == 3)
        {
            // exitCount 3 means all four probes were clear; the slide goes away from the player as
            // above.
            RaycastHit hit = CheckColliderByRayCast(transform.position, -direct, lssPuzzleMask);
            if (hit.collider)
            {
                StartCoroutine(MoveCoroutine(false, new Vector3(Mathf.FloorToInt(hit.collider.transform.position.x), Mathf.FloorToInt(hit.collider.transform.position.y)) - transform.position + direct));
            }
        }
        else
        {
            // Reached when no side was open and exitCount stayed at -1.
            Debug.LogError("Error : 러서서 모든 공간이 뚫려있다.");
        }

        return;
    }

    /// <summary>
    /// Marks walking, so AttemptTalk refuses during the move, and puts the object on the Ignore
    /// Raycast layer until the move ends.
    /// </summary>
    protected override IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        isWalk = true;
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        yield return null;
    }
    protected override IEnumerator WhenEndOfMoveCor()
    {
        isWalk = false;
        // Default is restored only when not following; while following, the Ignore Raycast layer
        // set by SetFollowTarget is kept.
        if (followTarget == null)
        {
            gameObject.layer = LayerMask.NameToLayer("Default");
        }
        yield return null;
    }

    /// <summary>
    /// Recomputes all four flags and exitCount from scratch; for example, with only up and left
    /// clear, -1 + 2 gives 1.
    /// </summary>
    public void CheckForExitsForLss()
    {
        leftExit = false;
        rightExit = false;
        upExit = false;
        downExit = false;
        exitCount = -1;
        // Both own colliders are switched off so the probes cannot report the character itself,
        // and they are switched back on after the probes; an early return in between would leave
        // them off.
        baseCollider.enabled = false;
        rayHitCollider.enabled = false;
        
        if (CheckCollider(transform.position, Vector3.up, lssPuzzleMask).collider == null)
        {
            upExit = true;
            exitCount++;
        }
        if (CheckCollider(transform.position, Vector3.down, lssPuzzleMask).collider == null)
        {
            downExit = true;
            exitCount++;
        }
        if (CheckCollider(transform.position, Vector3.left, lssPuzzleMask).collider == null)
        {
            leftExit = true;
            exitCount++;
        }
        if (CheckCollider(transform.position, Vector3.right, lssPuzzleMask).collider == null)
        {
            rightExit = true;
            exitCount++;
        }
        rayHitCollider.enabled = true;
        baseCollider.enabled = true;

    }

    /// <summary>
    /// A null target returns to patrolling. If a follow coroutine is recorded, it also clears
    /// lmAll, resets the path-finding mask to Block only, restores the speed and stops that
    /// coroutine. A non-null target is only recorded and widens lmAll to the Ignore Raycast, Block
    /// and Default layers; this method does not start FollowCoroutine itself.
    /// </summary>
    public override void SetFollowTarget(GameObject target)
    {
        followTarget = target;

        if (target == null)
        {
            playerTarget = null;
            patrolCor = StartCoroutine(PatrolCoroutine());
            if (followCor != null)
            {
                gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                lmAll = 0;
                lmFindPath = 0;
                lmFindPath += (1 << LayerMask.NameToLayer("Block"));
                speed = 0.0416666f;
                StopCoroutine(followCor);
                followCor = null;
            }
            return;
        }

        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        lmAll = 0;
        lmAll += (1 << LayerMask.NameToLayer("Ignore Raycast"));
        lmAll += (1 << LayerMask.NameToLayer("Block"));
        lmAll += (1 << LayerMask.NameToLayer("Default"));
        Debug.Log("CHANGE TARGET " + target);
    }

    protected override void WhenEventDoNotMove()
    {
        // Guarded by the flag, so the blocked-position list and the masks are reset only on the
        // first call.
        if (!whenEvnetDoNotMoveFlag)
        {
            CantMovePos.Clear();
            whenEvnetDoNotMoveFlag = true;
            gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            lmAll = 0;
            lmFindPath = 0;
            lmFindPath += (1 << LayerMask.NameToLayer("Block"));
        }
    }

    /// <summary>
    /// Each pass waits for a trigger (a new-path request, the player arriving or walking, or a
    /// change of first player), then either retargets or picks a destination and reacts to
    /// mvResult. Inside the switch, continue jumps to the next pass and skips the trailing yield;
    /// break falls through to it.
    /// </summary>
    public override IEnumerator FollowCoroutine()
    {
        Debug.Log(followTarget);
        // With no PlayerCharacter on followTarget, playerTarget stays null and the loop body never
        // runs.
        playerTarget = followTarget.gameObject.GetComponent<PlayerCharacter>();
        StartCoroutine(FollowSpeedCor());
        while (playerTarget)
        {
            if (playerTarget)
            {
                yield return new WaitUntil(() => newPathFlag || playerTarget.isArrival || playerTarget.isWalk || playerTarget != PlayControllManager.instance.GetFirstPlayer());
            }
            // When the first player changes, this pass only switches both targets; movement
            // resumes on the next pass.
            if (playerTarget != PlayControllManager.instance.GetFirstPlayer())
            {
                playerTarget = PlayControllManager.instance.GetFirstPlayer();
                followTarget = playerTarget.gameObject;
            }
            else
            {
                // After a push, it takes one step along the first vector RandomDirectVector
                // returns.
                if(PushByPlayer)
                {
                    PushByPlayer = false;
                    yield return gtdCor = StartCoroutine(GoToDestination(transform.position + RandomDirectVector()[0]));
                }
                else if (playerTarget && playerTarget.prevPath.Count >= 2)
                {
                    // Integer Random.Range excludes its upper bound, so each axis gets 0 or 1: a
                    // path point (4, 2) may become (4, 2), (5, 2), (4, 3) or (5, 3).
                    yield return gtdCor = StartCoroutine(GoToDestination(playerTarget.prevPath.Count >= 2 ? playerTarget.prevPath[Random.Range(0, playerTarget.prevPath.Count)] + new Vector3(Random.Range(0,2), Random.Range(0, 2)) : followTarget.transform.position + new Vector3(Random.Range(0, 1), Random.Range(0, 1))));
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
                    // FAR and DONTUSE retry on the next frame without clearing CantMovePos.
                    case MoveError.FAR:
                        yield return null;
                        continue;
                    // NOPATH and BLOCK stop the walk animation, forget blocked cells and wait a
                    // quarter second before retrying.
                    case MoveError.NOPATH:
                        myAnimator.SetBool("Walk", false);
                        CantMovePos.Clear();
                        yield return new WaitForSeconds(0.25f);
                        continue;
                    case MoveError.DONTUSE:
                        yield return null;
                        continue;
                    case MoveError.BLOCK:
                        myAnimator.SetBool("Walk", false);
                        CantMovePos.Clear();
                        yield return new WaitForSeconds(0.25f);
                        continue;
                    // Height mismatch: only stairs on the same z whose own probe along GetDirect
                    // is clear are considered. The cost is the path length from the stair's exit
                    // cell (position plus GetMoveDirect) to the current patrol point, plus the
                    // path length from here to the stair; 6 + 4 = 10 beats another stair's 12.
                    case MoveError.DEFFENTHEIGHT:
                        yield return null;
                        StairObject[] StairObjectList = FindObjectsOfType<StairObject>();
                        StairObject firstStair = null;
                        Dictionary<StairObject, int> PathStairCount = new Dictionary<StairObject, int>();
                        // Starts above any path length, so the first candidate always replaces it;
                        // a tie keeps the stair seen first.
                        float shortDist = int.MaxValue;
                        foreach (StairObject stair in StairObjectList)
                        {
                            if (transform.position.z == stair.transform.position.z)
                            {
                                RaycastHit block = stair.CheckCollider(stair.transform.position, stair.GetDirect(), stair.moveLm);
                                if (block.collider != null)
                                {
                                    Debug.Log(stair.name + " // " + block.collider.gameObject.name);
                                    continue;
                                }
                                List<Vector3> findPath = FindShortestPath(stair.transform.position + stair.GetMoveDirect(), PatrolPos[_patrolIndex]);
                                if (findPath != null)
                                {
                                    PathStairCount.Add(stair, findPath.Count);
                                    findPath = FindShortestPath(transform.position, stair.transform.position);
                                    if (findPath != null)
                                    {
                                        PathStairCount[stair] += findPath.Count;
                                        Debug.Log("계단까지 거리 " + stair + "/" + PathStairCount[stair]);
                                    }
                                    else
                                    {
                                        Debug.Log("계단까지 못감 " + stair);
                                        PathStairCount.Remove(stair);
                                    }
                                }
                                else
                                {
                                    Debug.Log("계단에서 못감 " + stair + (stair.transform.position + stair.GetMoveDirect()) + PatrolPos[_patrolIndex]);
                                    // When the exit cell is itself the patrol point, the cost is
                                    // just the path length to the stair.
                                    if ((stair.transform.position + stair.GetMoveDirect()) == PatrolPos[_patrolIndex])
                                    {
                                        findPath = FindShortestPath(transform.position, stair.transform.position);
                                        if (findPath != null)
                                        {
                                            PathStairCount.Add(stair, findPath.Count);
                                            Debug.Log("사실 같은 곳이였던거임");
                                        }
                                    }
                                }
                            }
                        }
                        foreach (KeyValuePair<StairObject, int> stair in PathStairCount)
                        {
                            if (stair.Value < shortDist)
                            {
                                firstStair = stair.Key;
                                shortDist = stair.Value;
                            }
                        }

                        // The Contains check keeps the same stair from being queued twice.
                        // Inserting at _patrolIndex puts the stair ahead of the current target:
                        // with index 2, the stair takes slot 2, the old target moves to slot 3,
                        // and the index becomes 1.
                        if (firstStair != null && !PatrolPos.Contains(firstStair.transform.position))
                        {
                            Debug.Log("결정된 계단 : " + firstStair);
                            PatrolPos.Insert(_patrolIndex, firstStair.transform.position);
                            _patrolIndex--;
                        }
                        break;
                }
                yield return null;
            }
        }
    }
}
