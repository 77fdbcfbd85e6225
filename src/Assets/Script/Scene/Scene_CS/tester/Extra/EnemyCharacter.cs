/*
 * Drives an enemy that walks a patrol route, watches for players while it is on screen, reacts to
 * sounds, and catches a player it faces at close range. StartTrace launches three coroutines:
 * CatchCoroutine polls the enemy's surroundings every frame, CheckInCamera runs RayCheckCoroutine
 * only while the enemy is in the viewport, and EnemyMoveCoroutine walks a route. Sight checks and
 * HearSound only raise newTargetPlayerFlag or newNoiseFlag. The move coroutine reads these flags
 * after each step and hands off to ChasePlayer, DoubtNoise or a walk back, each of which starts a
 * new EnemyMoveCoroutine tagged TRACE, CHASE, DOUBT or GOBACKTRACE. A TRACE route that finishes
 * without patrol repeat ends through HideAndSeekManager.EndTrace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EnemyCharacter : CharacterObject
{
    /// <summary>
    /// Handles for the coroutines that StartTrace launches; RayCheckCor is replaced each time the
    /// enemy comes back into the viewport.
    /// </summary>
    public Coroutine CheckInCameraCor = null;
    public Coroutine RayCheckCor = null;
    public Coroutine CatchCor = null;
    public Coroutine TraceMoveCor = null;

    /// <summary>
    /// CheckInCamera fills this once, with every PlayerCharacter present after its first frame;
    /// RayCheckCoroutine scans only these.
    /// </summary>
    public List<PlayerCharacter> Players = new List<PlayerCharacter>();
    /// <summary>
    /// Path length to the nearest visible player in the current scan; each scan resets it to
    /// int.MaxValue - 1 so any real path count beats it.
    /// </summary>
    public int LengthToGoalPlayer = int.MaxValue - 1;

    /// <summary>
    /// Patrol route walked under the TRACE type; it must be set before StartTrace, because
    /// EnemyMoveCoroutine reads route.Count.
    /// </summary>
    public List<Vector3> TraceRoute = null;
    /// <summary>
    /// Spot where a TRACE walk was interrupted; a GOBACKTRACE route leads back here before the
    /// patrol resumes.
    /// </summary>
    public Vector3 lastTraceMovePos = Vector3.one * int.MaxValue;

    /// <summary>
    /// isInsideCam is the loop condition of RayCheckCoroutine; posByCam holds viewport coordinates
    /// that LateUpdate refreshes.
    /// </summary>
    private bool isInsideCam = false;
    private Vector2 posByCam;

    /// <summary>
    /// These masks start empty and get their layer bits in Start: lmFindPlayer for line of sight,
    /// lmPlayer and lmPlayerInGrass for catching, lmBlock for rejecting random tiles.
    /// </summary>
    public LayerMask lmFindPlayer = 0;
    public LayerMask lmPlayer = 0;
    public LayerMask lmPlayerInGrass = 0;
    public LayerMask lmBlock = 0;

    /// <summary>
    /// The chased player and its floored tile; comparing tiles lets a chase be re-planned only when
    /// the player moves to another tile.
    /// </summary>
    public PlayerCharacter TargetPlayer = null;
    public Vector3 LastGoalPlayerPos = Vector3.one * int.MaxValue;
    /// <summary>
    /// Index into TraceRoute where the patrol was interrupted, used to resume it.
    /// </summary>
    public int lastTraceIndex = 0;

    /// <summary>
    /// isChasing and isDoubting are set when a CHASE or DOUBT route starts, and cleared once its
    /// first point is reached.
    /// </summary>
    public bool isChasing = false;
    public bool isDoubting = false;

    public bool isTracing = false;
    public bool isCatching = false;
    [Header("추적반복")]
    public bool isPatroling = false;

    /// <summary>
    /// HearSound and RayCheckCoroutine raise these flags, and EnemyMoveCoroutine consumes them.
    /// Only a sound louder than lastSoundSize registers. sensitivity is the loudness needed to go
    /// and investigate.
    /// </summary>
    public bool newNoiseFlag = false;
    public bool newTargetPlayerFlag = false;
    public float lastSoundSize = 0;
    public int chaseRandNumber = 6;
    public int doubtRandNumber = 2;
    public int sensitivity = 5;

    [Header("Log용")]
    public List<Vector3> lastRoute = null;
    public string aTraceType = "";
    public List<Vector3> goToPlayer = new List<Vector3>();
    public List<Vector3> goToNoise = new List<Vector3>();

    /// <summary>
    /// Position of the last accepted sound; a far-away vector means no sound is held.
    /// </summary>
    Vector3 SoundPos = Vector3.one * int.MaxValue;

    /// <summary>
    /// Sixteen offsets forming the outer ring of a 5x5 square around a tile, leaving out the inner
    /// 3x3; RandPos draws from them.
    /// </summary>
    Vector3[] ranmdomPos = new Vector3[] { new Vector3(-2, -2), new Vector3(-1, -2), new Vector3(0, -2), new Vector3(1, -2), new Vector3(2, -2)
        , new Vector3(-2, 1), new Vector3(-2, 0), new Vector3(-2, -1), new Vector3(2,1), new Vector3(2,0), new Vector3(2,-1), new Vector3(-2, 2),
        new Vector3(-1,2), new Vector3(0,2),new Vector3(1,2),new Vector3(2,2)
    };
    /// <summary>
    /// Waits for the base Start, then fills the layer masks and registers with EnemyManager when
    /// one exists.
    /// </summary>
    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());

        lmFindPlayer |= (1 << LayerMask.NameToLayer("VisualBlock"));
        lmFindPlayer |= (1 << LayerMask.NameToLayer("PlayerBlock"));
        lmPlayer |= (1 << LayerMask.NameToLayer("PlayerBlock"));
        lmPlayerInGrass |= (1 << LayerMask.NameToLayer("PlayerBlock"));
        lmPlayerInGrass |= (1 << LayerMask.NameToLayer("HiddenPlayerBlock"));
        lmBlock |= (1 << LayerMask.NameToLayer("Block"));
        lmBlock |= (1 << LayerMask.NameToLayer("VisualBlock"));
        lmBlock |= (1 << LayerMask.NameToLayer("NPCInaccessibleBlock"));
        lmBlock |= (1 << LayerMask.NameToLayer("EnemyInaccessibleBlock"));

        if (EnemyManager.instance)
        {
            EnemyManager.instance.AllEnemy.Add(this);
        }

    }

    /// <summary>
    /// Adds nothing beyond the base behaviour.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
    }
    /// <summary>
    /// Removes the enemy from EnemyManager.AllEnemy, undoing the registration made in Start.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (EnemyManager.instance)
        {
            EnemyManager.instance.AllEnemy.Remove(this);
        }
    }
    /// <summary>
    /// Refreshes the viewport position every frame and keeps newPathFlag raised while either
    /// detection flag is still pending.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
        posByCam = Camera.main.WorldToViewportPoint(transform.position);
        if (newTargetPlayerFlag || newNoiseFlag)
        {
            newPathFlag = true;
        }
    }

    /// <summary>
    /// Starts the catch watcher, then the camera watcher, then walks TraceRoute from index 0.
    /// </summary>
    public void StartTrace()
    {
        CatchCor = StartCoroutine(CatchCoroutine());
        CheckInCameraCor = StartCoroutine(CheckInCamera());
        TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(TraceRoute, 0, "TRACE"));
    }

    /// <summary>
    /// Waits one frame before collecting players. It then alternates: it starts ray checks, waits
    /// until the enemy leaves the viewport, stops them, and waits until the enemy comes back.
    /// </summary>
    IEnumerator CheckInCamera()
    {
        yield return null;
        Players.AddRange(FindObjectsOfType<PlayerCharacter>());
        while (true)
        {
            isInsideCam = true;


            RayCheckCor = StartCoroutine(RayCheckCoroutine());

            yield return new WaitUntil(() =>
            {
                // The edges get a 0.01 margin, so x = 1.005 still counts as inside and x = 1.02
                // counts as outside.
                return posByCam.x <= -0.01f || posByCam.x >= 1.01f || posByCam.y <= -0.01f || posByCam.y >= 1.01f;
            });

            if (RayCheckCor != null)
            {
                StopCoroutine(RayCheckCor);
            }
            isInsideCam = false;
            yield return new WaitUntil(() =>
            {
                return posByCam.x >= -0.01f && posByCam.x <= 1.01f && posByCam.y >= -0.01f && posByCam.y <= 1.01f;
            });

        }
    }

    /// <summary>
    /// Sound power is volume minus the rounded distance. For example, volume 8 at a distance of 4.6
    /// gives 8 - 5 = 3. A sound is accepted only if its power is at least 1, the enemy is not
    /// chasing, and it is louder than the last one. A repeat from the same position updates the
    /// loudness but raises no flags.
    /// </summary>
    public void HearSound(float volume, Vector3 position)
    {
        float soundPower = volume - Mathf.RoundToInt(Vector3.Distance(transform.position, position));

        if (soundPower >= 1 && !isChasing && soundPower > lastSoundSize)
        {
            if (gameObject.activeSelf)
            {
                lastSoundSize = soundPower;
                if (SoundPos != position)
                {
                    SoundPos = position;
                    newPathFlag = true;
                    newNoiseFlag = true;
                    Debug.Log("TRACE : new Sound");
                }
            }
        }
    }

    /// <summary>
    /// Runs every 0.04s while the enemy is visible and not catching. A player counts as seen only
    /// if the first collider on the lmFindPlayer linecast is tagged Player, so a blocker in between
    /// hides them, and only if the player lies on the side the enemy faces. The shortest path picks
    /// among several seen players.
    /// </summary>
    private IEnumerator RayCheckCoroutine()
    {
        while (isInsideCam && !isCatching)
        {
            RaycastHit hit;
            PlayerCharacter goalPlayer = null;
            LengthToGoalPlayer = int.MaxValue - 1;
            foreach (var player in Players)
            {
                Physics.Linecast(transform.position, player.transform.position, out hit, lmFindPlayer);

                if (hit.collider != null && hit.collider.tag == "Player")
                {
                    if (IsInFacingDirection(player.transform.position))
                    {
                        int length = FindShortestPathCount(transform.position, player.transform.position);
                        if (length < LengthToGoalPlayer)
                        {
                            Debug.DrawLine(transform.position, hit.point, Color.red, 1);
                            goalPlayer = player;
                            LengthToGoalPlayer = length;
                        }
                    }
                }
            }
            if (!isCatching)
            {
                if (goalPlayer == null)
                {
                    // No player is seen: clear the target and the pending target flag, and drop
                    // newPathFlag unless a doubt walk is under way.
                    TargetPlayer = null;
                    LastGoalPlayerPos = Vector3.one * int.MaxValue;
                    if (!isDoubting)
                    {
                        newPathFlag = false;
                    }
                    newTargetPlayerFlag = false;
                }
                else if (TargetPlayer == null
                || (TargetPlayer != null && TargetPlayer != goalPlayer))
                {
                    TargetPlayer = goalPlayer;
                    // A first or different player is seen; the position is floored to a tile, so
                    // (3.7, -1.2, 0) becomes (3, -2, 0).
                    LastGoalPlayerPos = new Vector3(
                        Mathf.FloorToInt(TargetPlayer.transform.position.x),
                        Mathf.FloorToInt(TargetPlayer.transform.position.y),
                        Mathf.FloorToInt(TargetPlayer.transform.position.z));

                    Debug.Log("새로운 플에이어가 발견");
                    newPathFlag = true;
                    newTargetPlayerFlag = true;
                }
                else if (TargetPlayer == goalPlayer)
                {
                    // The same player is seen: the flags are raised only when its tile changes, so
                    // a chase is not restarted on every 0.04s scan.
                    Vector3 playerTile = new Vector3(
                        Mathf.FloorToInt(TargetPlayer.transform.position.x),
                        Mathf.FloorToInt(TargetPlayer.transform.position.y),
                        Mathf.FloorToInt(TargetPlayer.transform.position.z));
                    if (playerTile != LastGoalPlayerPos)
                    {
                        TargetPlayer = goalPlayer;
                        LastGoalPlayerPos = playerTile;
                        Debug.Log("같은 플에이어가 움직인 경우");
                        newPathFlag = true;
                        newTargetPlayerFlag = true;
                    }
                }
            }

            yield return new WaitForSeconds(0.04f);
        }
    }
    /// <summary>
    /// Every frame, checks around the enemy within 1.2 using the grass mask when isInGrass is set.
    /// A Player hit closer than 2 that the enemy faces starts the catch: animations, camera target,
    /// and this enemy's hash code added to GameManager's list. Setting isCatching also ends the
    /// RayCheck and move loops.
    /// </summary>
    private IEnumerator CatchCoroutine()
    {
        isCatching = false;
        Vector3 playerPos = Vector3.zero;
        while (!isCatching)
        {
            var hits = CheckOnAllSides(transform.position, isInGrass ? lmPlayerInGrass : lmPlayer, 1.2f);
            foreach (var hit in hits)
            {
                Debug.Log($"Hit man {hit.collider.name}/ {hit.collider.gameObject.layer }");
                if (hit.collider.tag == "Player")
                {
                    if ((Vector3.Distance(hit.collider.gameObject.transform.position, transform.position) < 2) && IsInFacingDirection(hit.collider.transform.position))
                    {
                        Debug.Log("Catch");
                        isCatching = true;
                        myAnimator.SetTrigger("Ransack");
                        hit.collider.GetComponentInParent<PlayerCharacter>().myAnimator.SetTrigger("Surprise");

                        CameraManager.instance.SetCamTarget(hit.collider.gameObject, true);
                        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
                        CameraManager.instance.SetCamTarget(hit.collider.gameObject, true);
                        playerPos = hit.collider.gameObject.transform.position;
                        break;
                    }
                    else
                    {
                        if (isCatching)
                        {
                            break;
                        }
                    }
                }
            }

            yield return null;
        }
        // After the catch, waits 0.5s, turns toward the caught player's position, and hands off to
        // HideAndSeekManager.CatchPlayer.
        if (isCatching)
        {
            yield return new WaitForSeconds(0.5f);
            TurnToDirection(playerPos - transform.position);
            myAnimator.SetTrigger("Ransack");
            StartCoroutine(HideAndSeekManager.instance.CatchPlayer());
        }

    }

    /// <summary>
    /// Reads the facing from the animator's DirX and DirY and compares it exactly with unit
    /// vectors. A zero direction counts as facing down. Targets on the enemy's own row or column
    /// count as in front, and any diagonal or non-unit value returns false.
    /// </summary>
    bool IsInFacingDirection(Vector3 targetPos)
    {
        Vector2 dir = new Vector2(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
        if ((dir == Vector2.left && targetPos.x <= transform.position.x)
        || (dir == Vector2.right && targetPos.x >= transform.position.x)
        || (dir == Vector2.up && targetPos.y >= transform.position.y)
        || ((dir == Vector2.down || dir == Vector2.zero) && targetPos.y <= transform.position.y))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks the route point by point through GoToDestination and reacts to mvResult. The trace
    /// type decides between running and walking and what follows the route. This method is the only
    /// place that moves between the modes.
    /// </summary>
    public IEnumerator EnemyMoveCoroutine(List<Vector3> route, int index, string TraceType)
    {
        Debug.Log("TRACE TYPE : " + TraceType + index);
        aTraceType = TraceType;
        lastRoute = route;
        // A negative index is clamped, so a resume can never read before the start of the list.
        if (index < 0)
        {
            index = 0;
        }
        // In several cases below the index is decremented, so the loop's index++ lands on the same
        // point again and retries it.
        for (; index < route.Count && !isCatching; index++)
        {
            if (TraceType == "DOUBT" || TraceType == "CHASE")
            {
                applyRunFlag = true;
            }
            else
            {
                applyRunFlag = false;
            }
            // When the enemy already stands on the point, it skips the move but still runs the
            // end-of-move behaviour.
            if (route[index] != transform.position)
            {
                yield return gtdCor = StartCoroutine(GoToDestination(route[index], false));
                switch (mvResult)
                {
                    case MoveError.SUCCESS:
                        {
                            CantMovePos.Clear();
                            break;
                        }
                    case MoveError.DONTUSE:
                        {

                            myAnimator.SetBool("Walk", false);
                            // On DONTUSE or BLOCK the walk animation stops and the same point is
                            // retried on the next pass.
                            index--;
                            break;
                        }
                    case MoveError.BLOCK:
                        {
                            myAnimator.SetBool("Walk", false);
                            index--;
                            break;
                        }
                    // On DEFFENTHEIGHT, searches for a stair on the enemy's z level whose own
                    // CheckCollider finds nothing, and scores each stair by total path length.
                    case MoveError.DEFFENTHEIGHT:
                        {
                            yield return null;
                            StairObject[] stairs = FindObjectsOfType<StairObject>();
                            StairObject outStair = null;
                            Dictionary<StairObject, int> stairList = new Dictionary<StairObject, int>();
                            float minCount = int.MaxValue;
                            foreach (StairObject stair in stairs)
                            {
                                if (transform.position.z == stair.transform.position.z
                                && stair.CheckCollider(stair.transform.position, stair.GetDirect(), stair.moveLm).collider == null)
                                {
                                    // The score is the path from the stair exit (the stair
                                    // position plus GetMoveDirect) to the target, plus the path
                                    // from the enemy to the stair. For example, 4 + 3 = 7 beats a
                                    // stair scoring 9. A stair is dropped if the enemy cannot
                                    // reach it, and if the exit is the target itself, only the
                                    // approach counts.
                                    List<Vector3> routeToEnd = FindShortestPath(stair.transform.position + stair.GetMoveDirect(), route[index]);
                                    if (routeToEnd != null)
                                    {
                                        stairList.Add(stair, routeToEnd.Count);
                                        List<Vector3> routeToStart = FindShortestPath(transform.position, stair.transform.position);
                                        if (routeToStart != null)
                                        {
                                            stairList[stair] += routeToStart.Count;
                                        }
                                        else
                                        {
                                            stairList.Remove(stair);
                                        }
                                    }
                                    else
                                    {
                                        if (stair.transform.position + stair.GetMoveDirect() == route[index])
                                        {
                                            List<Vector3> routeToStart = FindShortestPath(transform.position, stair.transform.position);
                                            if (routeToStart != null)
                                            {
                                                stairList.Add(stair, routeToStart.Count);
                                            }
                                        }
                                    }
                                }
                            }
                            // The lowest score wins, and on a tie the first one enumerated is
                            // kept.
                            foreach (KeyValuePair<StairObject, int> stair in stairList)
                            {
                                if (stair.Value < minCount)
                                {
                                    outStair = stair.Key;
                                    minCount = stair.Value;
                                }
                            }
                            // Inserts the stair into the passed list before the current point and
                            // steps back, so the stair is walked first. When the route is
                            // TraceRoute, the stair stays in the patrol. The Contains check stops
                            // the same stair from being inserted twice.
                            if (outStair != null && !(route.Contains(outStair.transform.position)))
                            {
                                route.Insert(index, outStair.transform.position);
                                index--;
                            }
                            break;
                        }
                }
            }
            else
            {
                yield return StartCoroutine(WhenEndOfMoveCor());
                Debug.Log("이동할 위치가 현재 위치와 같은 경우");
            }
            // Reaching the first point of a DOUBT or CHASE route switches to tracing. Because the
            // goal tile is listed twice, step 1 then finds the enemy already there and runs
            // WhenEndOfMoveCor, which now passes its isTracing check.
            if (TraceType == "DOUBT" && index == 0 && isDoubting)
            {
                isDoubting = false;
                if (!(newNoiseFlag))
                {
                    Debug.Log("TRACE : INIT SOUND ");
                    lastSoundSize = 0;
                    SoundPos = Vector3.one * int.MaxValue;
                }
                isTracing = true;
            }
            else if (TraceType == "CHASE" && index == 0 && isChasing)
            {
                isChasing = false;
                isTracing = true;
            }
            // A new target always interrupts the route. A new noise interrupts it only while not
            // chasing, which includes a CHASE route after its first point.
            if (newTargetPlayerFlag || (!isChasing && newNoiseFlag))
            {
                break;
            }
        }
        if (newTargetPlayerFlag || newNoiseFlag)
        {
            Debug.Log("Flag // Player " + newTargetPlayerFlag + " // Noise " + newNoiseFlag);
            // Only TRACE records where to resume, so detours that chain into one another still
            // lead back to the original patrol spot.
            if (TraceType == "TRACE")
            {
                Debug.Log("LAST TRACE INDEX " + index);
                lastTraceIndex = index;
                lastTraceMovePos = transform.position;
            }

            if (newTargetPlayerFlag)
            {
                ChasePlayer();
            }
            else if (newNoiseFlag)
            {
                // Faces the sound, then waits 0.5s, or less if another flag arrives first.
                Debug.Log("TRACE : last sound size " + lastSoundSize);
                newNoiseFlag = false;
                TurnToDirection(SoundPos - transform.position);

                float currentTime = Time.time;
                yield return new WaitUntil(() => currentTime + 0.5f < Time.time
                || newNoiseFlag || newTargetPlayerFlag);

                Debug.Log("Noise End Flag // Player " + newTargetPlayerFlag + " // Noise " + newNoiseFlag);
                if (newTargetPlayerFlag)
                {
                    ChasePlayer();
                }
                else
                {
                    if (TraceType == "CHASE" && !isChasing)
                    {
                        // A CHASE route that was interrupted by noise after its first point
                        // resumes at the same index.
                        TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(route, index, "CHASE"));
                    }
                    else
                    {
                        // Investigates only when the sound reached sensitivity; with a sensitivity
                        // of 5, a power of 3 is ignored.
                        if (lastSoundSize >= sensitivity)
                        {
                            Debug.Log("Doubt Noise");
                            DoubtNoise();
                        }
                        else
                        {
                            Debug.Log("Small sensitivity");
                            // A quieter sound lets a DOUBT route continue; any other route walks
                            // back to lastTraceMovePos.
                            if (TraceType == "DOUBT")
                            {
                                Debug.Log("RE Doubt Noise");
                                TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(route, index, "DOUBT"));
                            }
                            else
                            {
                                Debug.Log("Trace Again " + lastTraceIndex);

                                List<Vector3> backRoute = new List<Vector3>();
                                backRoute.Insert(0, lastTraceMovePos);
                                TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(backRoute, 0, "GOBACKTRACE"));
                            }
                        }
                    }

                }
            }
        }
        else
        {
            // The route finished without interruption. GOBACKTRACE resumes the patrol at
            // lastTraceIndex, other detours head back, and TRACE repeats from 0 when isPatroling
            // is set or otherwise ends the trace unless a catch is under way.
            if (TraceType == "GOBACKTRACE")
            {
                TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(TraceRoute, lastTraceIndex, "TRACE"));
            }
            else
            {
                if (TraceType != "TRACE")
                {
                    Debug.Log("Trace Again " + lastTraceIndex);

                    List<Vector3> backRoute = new List<Vector3>();
                    backRoute.Insert(0, lastTraceMovePos);
                    TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(backRoute, 0, "GOBACKTRACE"));
                }
                else if (TraceType == "TRACE" && isPatroling)
                {
                    TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(TraceRoute, 0, "TRACE"));
                }
                else if (TraceType == "TRACE" && !isCatching)
                {
                    StartCoroutine(HideAndSeekManager.instance.EndTrace(this));
                }
            }

        }
    }

    /// <summary>
    /// Builds a route of the target's floored tile twice, followed by up to chaseRandNumber free
    /// tiles around it. TargetPlayer must be non-null here.
    /// </summary>
    void ChasePlayer()
    {
        newTargetPlayerFlag = false;
        goToPlayer.Clear();

        Vector3 goalPos = new Vector3(
            Mathf.FloorToInt(TargetPlayer.transform.position.x),
            Mathf.FloorToInt(TargetPlayer.transform.position.y),
            Mathf.FloorToInt(TargetPlayer.transform.position.z));
        goToPlayer.Add(goalPos);
        goToPlayer.Add(goalPos);
        goToPlayer.AddRange(RandPos(goalPos, chaseRandNumber));
        isTracing = false;
        isChasing = true;
        TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(goToPlayer, 0, "CHASE"));
    }

    /// <summary>
    /// Rounds SoundPos instead of flooring it, so (2.6, -0.4, 0) becomes (3, 0, 0). It then builds
    /// the route the same way ChasePlayer does.
    /// </summary>
    void DoubtNoise()
    {
        goToNoise.Clear();
        Vector3 noiseTile = new Vector3(Mathf.RoundToInt(SoundPos.x), Mathf.RoundToInt(SoundPos.y), Mathf.RoundToInt(SoundPos.z));
        goToNoise.Add(noiseTile);
        goToNoise.Add(noiseTile);
        goToNoise.AddRange(RandPos(noiseTile, doubtRandNumber));
        isTracing = false;
        isDoubting = true;
        TraceMoveCor = StartCoroutine(EnemyMoveCoroutine(goToNoise, 0, "DOUBT"));
    }

    /// <summary>
    /// Makes count draws; Random.Range(0, 16) with ints yields 0 to 15. Tiles blocked on lmBlock
    /// are dropped and repeats are allowed, so the list holds between 0 and count entries.
    /// </summary>
    List<Vector3> RandPos(Vector3 StartPos, int count)
    {
        List<Vector3> res = new List<Vector3>();
        for (int i = 0; i < count; i++)
        {
            Vector3 pos = StartPos + ranmdomPos[UnityEngine.Random.Range(0, 16)];
            if (CheckCollider(pos, lmBlock).collider == null)
            {
                res.Add(pos);
            }
        }
        return res;
    }

    /// <summary>
    /// Waits one frame and does nothing else.
    /// </summary>
    protected override IEnumerator WhenHalfMoveCor()
    {
        yield return null;
    }

    /// <summary>
    /// When not catching, and either tracing or on a plain patrol, checks the neighbouring tiles.
    /// Each FO object, or grass when the enemy is not in grass, makes the enemy face it and play
    /// Ransack, then wait 1s or until newPathFlag is set. Each such hit waits in turn.
    /// </summary>
    protected override IEnumerator WhenEndOfMoveCor()
    {
        if (!isCatching)
        {
            if (isTracing || !isChasing && !isDoubting)
            {
                List<RaycastHit> hits = CheckOnAllSides(transform.position, lmAll);
                foreach (var hit in hits)
                {
                    if (hit.collider.tag == "GRASS")
                    {
                        Debug.Log("a");
                    }
                    if (hit.collider.tag == "FO" || (!isInGrass && hit.collider.tag == "GRASS"))
                    {
                        FieldObject fo = hit.collider.GetComponent<FieldObject>();
                        TurnToDirection(fo.transform.position - transform.position);
                        Debug.Log("Ransack");
                        myAnimator.SetTrigger("Ransack");
                        float currentTime = Time.time;
                        yield return new WaitUntil(() => currentTime + 1f < Time.time || newPathFlag);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits one frame and does nothing else.
    /// </summary>
    protected override IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        yield return null;
    }

    /// <summary>
    /// Waits one frame and does nothing else.
    /// </summary>
    protected override IEnumerator WhenMoveBackCor()
    {
        yield return null;
    }
}
