/*
 * Base behaviour for players, NPCs and enemies: it moves a character tile by tile on a grid, finds
 * paths, and probes nearby tiles with line casts. Start resolves the animator, sprites and
 * colliders, builds both layer masks and registers the object in GameManager's cache under its
 * name. GoToDestination asks FindShortestPath for a route and walks it one tile at a time through
 * MoveCoroutine. MoveCoroutine moves in counted sub-steps and calls virtual hooks that subclasses
 * override. mvResult, moveCanceled and newPathFlag carry a move's outcome back to the path walker
 * and to callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 플레이어, NPC, 적 캐릭터의 공통 부모 : 타일 이동, 길찾기, 방향, 레이 체크
public class CharacterObject : MonoBehaviour
{
    [Header("컴포넌트")]
    public Animator myAnimator;
    public SpriteRenderer mySpriteRenderer;
    public SpriteRenderer myShadowSpriteRenderer;
    public BoxCollider baseCollider;   // 이동 중에는 도착 타일을 차지함
    public BoxCollider blockCollider;  // 이동 중에는 출발 타일을 차지함
    public Collider rayHitCollider;
    public RuntimeAnimatorController[] eventAnimator;
    private RuntimeAnimatorController originAnimator;
    /// <summary>
    /// All colliders on this object and its children, captured once in Start after any added block
    /// collider. The ray helpers switch them off so casts do not hit the character itself.
    /// </summary>
    private Collider[] myColliders;
    private PlayerWalkSoundManager walkSoundManager;
    [System.NonSerialized] public SoundInfo walkSound;
    /// <summary>
    /// Passed to PlayerWalkSoundManager.WalkSound on each walking step and never reset, not even by
    /// Init.
    /// </summary>
    private int walkStepCount;

    [Header("레이어")]
    public LayerMask lmAll;      // 이동할 때 막히는 레이어
    public LayerMask lmFindPath; // 길찾기할 때 막히는 레이어

    [Header("이동")]
    public float speed = 0.0416666f; // 한 칸을 24번에 나눠서 이동
    public int LengthLongestPath = 30;
    public Vector3 moveDirect;
    public Vector2 WhenStartViewDirection;
    public int currentWalkCount; // 한 칸 = 24
    public int goalWalkCnt;
    public bool isWalk;
    public bool isArrival;
    public bool isPushing;
    public bool isOnIce;
    public bool isInGrass;
    public bool isPused;
    public bool isMoveBack;
    public bool isMoveBackByAttack;
    public bool stopFlag;
    public bool stopMoveFlagWhenStart;
    public bool applyRunFlag;
    public bool applySuperRunFlag;
    public bool im; // 화면 안에 있는지
    public PlayerCharacter pushedPlayer;
    public BoxObject pushedBox;
    private bool moveCanceled;

    [Header("길찾기")]
    public Coroutine gtdCor;
    public MoveError mvResult;
    public bool newPathFlag;
    public Vector3 nextPos;
    public List<Vector3> prevPath = new List<Vector3>(); // 최근에 떠난 타일 (0번이 가장 최근)
    public List<Vector3> CantMovePos = new List<Vector3>();
    private int prevPathMax = 10;
    /// <summary>
    /// Up, down, left, right: the BFS expands in this order and RandomDirectVector shuffles a copy
    /// of it.
    /// </summary>
    private static readonly Vector3[] fourDirect = new Vector3[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right };

    protected virtual IEnumerator Start()
    {
        if (!myAnimator)
            myAnimator = GetComponentInChildren<Animator>();
        // References are filled only when the inspector left them empty; the first SpriteRenderer
        // found becomes the body and the next different one the shadow.
        foreach (SpriteRenderer spr in GetComponentsInChildren<SpriteRenderer>())
        {
            if (!mySpriteRenderer)
                mySpriteRenderer = spr;
            else if (!myShadowSpriteRenderer && spr != mySpriteRenderer)
                myShadowSpriteRenderer = spr;
        }

        // GetComponents looks only at this object, so its first box is the base collider and a
        // second one the block collider; with a single box a unit trigger is added and kept off
        // until a move starts.
        BoxCollider[] boxes = GetComponents<BoxCollider>();
        if (!baseCollider && boxes.Length > 0)
            baseCollider = boxes[0];
        if (!blockCollider)
        {
            if (boxes.Length > 1)
            {
                blockCollider = boxes[1];
            }
            else
            {
                blockCollider = gameObject.AddComponent<BoxCollider>();
                blockCollider.size = Vector3.one;
                blockCollider.center = Vector3.zero;
                blockCollider.isTrigger = true;
            }
            blockCollider.enabled = false;
        }
        myColliders = GetComponentsInChildren<Collider>();
        // The ray-hit collider is the first collider found on a child object; with none, the base
        // collider is used.
        if (!rayHitCollider)
        {
            foreach (Collider col in myColliders)
            {
                if (col.gameObject != gameObject)
                {
                    rayHitCollider = col;
                    break;
                }
            }
            if (!rayHitCollider)
                rayHitCollider = baseCollider;
        }

        // Both masks are rebuilt here, so inspector values are replaced; lmFindPath leaves out
        // Door and Ice, which lmAll includes, so a searched path may run through door and ice
        // tiles.
        lmAll = 0;
        lmAll += (1 << LayerMask.NameToLayer("Default"));
        lmAll += (1 << LayerMask.NameToLayer("Block"));
        lmAll += (1 << LayerMask.NameToLayer("PlayerBlock"));
        lmAll += (1 << LayerMask.NameToLayer("Door"));
        lmAll += (1 << LayerMask.NameToLayer("Stair"));
        lmAll += (1 << LayerMask.NameToLayer("Ice"));
        lmAll += (1 << LayerMask.NameToLayer("InaccessibleBlockWhenFollow"));

        lmFindPath = 0;
        lmFindPath += (1 << LayerMask.NameToLayer("Block"));
        lmFindPath += (1 << LayerMask.NameToLayer("PlayerBlock"));
        lmFindPath += (1 << LayerMask.NameToLayer("Stair"));
        lmFindPath += (1 << LayerMask.NameToLayer("InaccessibleBlockWhenFollow"));
        if (!(this is PlayerCharacter)) // 플레이어는 Start에서 Default를 직접 넣음
            lmFindPath += (1 << LayerMask.NameToLayer("Default"));

        if (WhenStartViewDirection != Vector2.zero)
            TurnToDirection(WhenStartViewDirection);

        walkSoundManager = FindObjectOfType<PlayerWalkSoundManager>();
        // Registered by object name, so a later character with the same name overwrites this
        // entry.
        GameManager.instance.CharacterCache[name] = this;
        yield break;
    }

    public virtual void Init()
    {
        Init(true);
    }

    /// <summary>
    /// Stops every coroutine on this behaviour, including a running move or path walk, and returns
    /// flags, collider centres and path memory to the idle state; rebindFlag also rebinds the
    /// animator.
    /// </summary>
    public virtual void Init(bool rebindFlag)
    {
        StopAllCoroutines();
        if (rebindFlag)
            myAnimator.Rebind();
        myAnimator.SetBool("Walk", false);
        gtdCor = null;
        isWalk = false;
        isArrival = true;
        isPushing = false;
        isPused = false;
        isMoveBack = false;
        isMoveBackByAttack = false;
        stopFlag = false;
        stopMoveFlagWhenStart = false;
        newPathFlag = false;
        applyRunFlag = false;
        applySuperRunFlag = false;
        currentWalkCount = 0;
        goalWalkCnt = 0;
        baseCollider.center = Vector3.zero;
        blockCollider.center = Vector3.zero;
        blockCollider.enabled = false;
        CantMovePos.Clear();
        prevPath.Clear();
    }

    protected virtual void LateUpdate()
    {
        // Without a main camera im keeps its last value; otherwise it is true when the position
        // falls inside the 0..1 viewport square on both axes.
        if (Camera.main)
        {
            Vector3 view = Camera.main.WorldToViewportPoint(transform.position);
            im = view.x >= 0 && view.x <= 1 && view.y >= 0 && view.y <= 1;
        }
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
        // The cache indexer returns null for an unknown name, so removal happens only while the
        // entry still points here, leaving a same-named replacement registered.
        if (GameManager.instance && GameManager.instance.CharacterCache[name] == this)
            GameManager.instance.CharacterCache.Remove(name);
    }

    // 캐릭터 정보(이름, 목소리)
    public string GetName()
    {
        // The display name is looked up by this object's name, falling back to the object name;
        // GetVoiceType falls back to an empty string.
        if (GameManager.instance.CharacterInfos.ContainsKey(name))
            return GameManager.instance.CharacterInfos[name].name;
        return name;
    }

    public string GetVoiceType()
    {
        if (GameManager.instance.CharacterInfos.ContainsKey(name))
            return GameManager.instance.CharacterInfos[name].voice;
        return "";
    }

    #region 방향
    // 가장 큰 축 방향으로 바로 돌아봄
    public void TurnToDirection(Vector3 direct)
    {
        // A vector with no x or y part keeps the last facing; ties go to the x axis, e.g. (1,1)
        // faces right and (-2,3) faces up.
        if (direct.x == 0 && direct.y == 0)
            return;
        if (Mathf.Abs(direct.x) >= Mathf.Abs(direct.y))
        {
            myAnimator.SetFloat("DirX", direct.x > 0 ? 1 : -1);
            myAnimator.SetFloat("DirY", 0);
        }
        else
        {
            myAnimator.SetFloat("DirX", 0);
            myAnimator.SetFloat("DirY", direct.y > 0 ? 1 : -1);
        }
    }

    public Vector3 GetCurretDirect()
    {
        // Facing is read back from the animator, so it reflects the last TurnToDirection or
        // controller swap.
        return new Vector3(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
    }

    public Vector3 GetMoveDirect()
    {
        return moveDirect;
    }

    public float GetSpeed()
    {
        // Super run takes precedence over run: with the default speed a sub-step is 0.125 super
        // running, 0.0833332 running.
        if (applySuperRunFlag)
            return speed * 3;
        if (applyRunFlag)
            return speed * 2;
        return speed;
    }

    // 네 방향을 섞어서 돌려줌
    public Vector3[] RandomDirectVector()
    {
        // Fisher-Yates shuffle on a clone so the shared static array keeps its order; the integer
        // Random.Range excludes its upper bound, so j runs from 0 to i.
        Vector3[] directs = (Vector3[])fourDirect.Clone();
        for (int i = directs.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            Vector3 tmp = directs[i];
            directs[i] = directs[j];
            directs[j] = tmp;
        }
        return directs;
    }
    #endregion

    #region 애니메이션
    // 이벤트용 애니메이터로 바꿈 (WhenEndEventAnimationFunc 에서 되돌림)
    public IEnumerator WhenActEventAnimationFunc(RuntimeAnimatorController ac = null)
    {
        // With no controller passed the first event animator is used; if neither exists nothing
        // changes.
        if (!ac && eventAnimator != null && eventAnimator.Length > 0)
            ac = eventAnimator[0];
        if (ac)
        {
            // The original is saved only on the first swap, so nested swaps still restore the
            // controller used before any event.
            if (!originAnimator)
                originAnimator = myAnimator.runtimeAnimatorController;
            ChangeAnimator(ac);
        }
        yield return null;
    }

    public void WhenEndEventAnimationFunc()
    {
        if (originAnimator)
        {
            ChangeAnimator(originAnimator);
            originAnimator = null;
        }
    }

    private void ChangeAnimator(RuntimeAnimatorController ac)
    {
        // Facing is read before and written after the swap so the character keeps looking the same
        // way under the new controller.
        Vector3 direct = GetCurretDirect();
        myAnimator.runtimeAnimatorController = ac;
        myAnimator.SetFloat("DirX", direct.x);
        myAnimator.SetFloat("DirY", direct.y);
    }

    public IEnumerator CharacterAnimatorSetTrigger(string trigger)
    {
        bool hasTrigger = false;
        // Only the current controller's parameters are searched; if the trigger is missing there,
        // the event animator is swapped in first and the trigger is set on it.
        foreach (AnimatorControllerParameter param in myAnimator.parameters)
        {
            if (param.name == trigger && param.type == AnimatorControllerParameterType.Trigger)
                hasTrigger = true;
        }
        if (!hasTrigger)
            yield return StartCoroutine(WhenActEventAnimationFunc());
        myAnimator.SetTrigger(trigger);
        yield return null;
    }
    #endregion

    #region 이동
    // direct 만큼 (여러 칸, 계단이면 높이 포함) 이동. 한 칸에 24 카운트, 속도만큼 카운트가 올라감
    public IEnumerator MoveCoroutine(bool isWalkStep, Vector3 direct)
    {
        // Length is the largest single axis, so a move such as (1,0,1) counts as one tile and a
        // two-tile ice slide as two.
        float length = Mathf.Max(Mathf.Abs(direct.x), Mathf.Max(Mathf.Abs(direct.y), Mathf.Abs(direct.z)));
        // A zero vector returns before any flag is reset, so moveCanceled keeps its previous
        // value.
        if (length == 0)
            yield break;

        isMoveBack = false;
        isMoveBackByAttack = false;
        moveCanceled = false;
        pushedPlayer = null;
        pushedBox = null;
        yield return StartCoroutine(WhenStartOfMoveCor(direct));
        // Anything that sets stopMoveFlagWhenStart during the start hook cancels the move before
        // it begins; the flag is consumed and moveCanceled tells GoToDestination to stop.
        if (stopMoveFlagWhenStart)
        {
            stopMoveFlagWhenStart = false;
            moveCanceled = true;
            yield break;
        }

        float _speed = GetSpeed();
        // At the default speed addCnt is round(0.9999984)=1, so a 24-count tile takes 24
        // sub-steps; running adds 2 per sub-step over 12, super running 3 over 8, each covering
        // one tile.
        int addCnt = Mathf.Max(1, Mathf.RoundToInt(_speed * 24));
        Vector3 startPos = transform.position;
        Vector3 step = direct / length * _speed;
        goalWalkCnt = Mathf.RoundToInt(length * 24);
        currentWalkCount = 0;
        isArrival = length <= 1; // 미끄러지는 중에는 도착 전
        isWalk = true;

        TurnToDirection(direct);
        myAnimator.SetBool("Walk", true);
        myAnimator.SetBool("Run", applyRunFlag);
        myAnimator.SetBool("Push", isPushing);

        // Start tiles go to the front and the list is trimmed to prevPathMax (10), dropping the
        // oldest.
        prevPath.Insert(0, startPos);
        if (prevPath.Count > prevPathMax)
            prevPath.RemoveAt(prevPath.Count - 1);

        // Only player characters on walking steps ask for a footstep sound, for the destination
        // tile.
        if (isWalkStep && walkSoundManager && this is PlayerCharacter)
            walkSound = walkSoundManager.WalkSound(startPos + direct, this, walkStepCount++);

        // 출발 타일은 blockCollider, 도착 타일은 baseCollider 가 차지
        blockCollider.center = Vector3.zero;
        blockCollider.enabled = true;
        baseCollider.center = direct;

        bool half = false;
        while (currentWalkCount < goalWalkCnt)
        {
            // Each sub-step waits about 1/72 s, so a walked tile takes roughly a third of a
            // second.
            yield return new WaitForSeconds(0.0138887f);

            // When either flag is set mid-move, the character rewinds with the same step size to
            // its start tile, then snaps to startPos to drop float drift.
            if (isMoveBack || isMoveBackByAttack)
            {
                isMoveBack = false;
                isMoveBackByAttack = false;
                while (currentWalkCount > 0)
                {
                    yield return new WaitForSeconds(0.0138887f);
                    transform.position -= step;
                    currentWalkCount -= addCnt;
                }
                transform.position = startPos;
                // The start tile was recorded at the beginning of this move, so it is taken out
                // again because the character never left it.
                prevPath.Remove(startPos);
                EndOfMove();
                moveCanceled = true; // 길찾기는 떠난 타일에서 멈춤
                yield return StartCoroutine(WhenMoveBackCor());
                yield break;
            }

            transform.position += step;
            // Collider centres are local offsets, so each sub-step subtracts step to keep them
            // fixed in world space: the start tile stays blocked and the destination held until
            // arrival.
            baseCollider.center -= step;
            blockCollider.center -= step;
            currentWalkCount += addCnt;
            // Tile hooks and grass or sound tiles are notified on every sub-step, not once per
            // tile.
            CheckTileWhenMove(direct, _speed);
            CheckGrassAndSoundTile(direct);

            // The half-way hook runs once, at the first sub-step reaching half the goal: sub-step
            // 12 of 24 walking, 6 of 12 running.
            if (!half && currentWalkCount * 2 >= goalWalkCnt)
            {
                half = true;
                yield return StartCoroutine(WhenHalfMoveCor());
            }
        }

        // Snapping to whole units removes drift from repeated float steps; CheckTileWhenArrive
        // then runs before WhenEndOfMoveCor.
        transform.position = Constants.RoundVector3(transform.position);
        EndOfMove();

        CheckTileWhenArrive(direct);
        yield return StartCoroutine(WhenEndOfMoveCor());
    }

    // 밟고 지나가는 풀숲(HideTile)과 소리 타일(SoundTile)에 한 걸음마다 알림
    private void CheckGrassAndSoundTile(Vector3 direct)
    {
        // The ray starts one unit along +z and looks back two units, catching HideTile and
        // SoundTile colliders at the character's current spot.
        foreach (RaycastHit tile in Physics.RaycastAll(transform.position + Vector3.forward, Vector3.back, 2f, (1 << LayerMask.NameToLayer("HideTile")) | (1 << LayerMask.NameToLayer("SoundTile"))))
        {
            if (tile.collider.GetComponent<GrassTile>())
                tile.collider.GetComponent<GrassTile>().Hide(rayHitCollider.gameObject, direct);
            if (tile.collider.GetComponent<SoundTile>())
                tile.collider.GetComponent<SoundTile>().Sound(gameObject, direct);
        }
    }

    /// <summary>
    /// Returns both colliders to the character's own tile, turns the block collider off and marks
    /// arrival; used by both finished and rewound moves.
    /// </summary>
    private void EndOfMove()
    {
        baseCollider.center = Vector3.zero;
        blockCollider.center = Vector3.zero;
        blockCollider.enabled = false;
        currentWalkCount = 0;
        goalWalkCnt = 0;
        isPushing = false;
        isArrival = true;
        isWalk = false;
    }

    // 얼음 위에서 다른 캐릭터에게 밀릴 때
    public IEnumerator PushedCoroutine(bool isWalkStep, Vector3 direct)
    {
        isPused = true;
        yield return StartCoroutine(MoveCoroutine(isWalkStep, direct));
        isPused = false;
    }

    // 길을 찾아서 목적지까지 걸어감. 결과는 mvResult
    // isGuide : 이벤트로 움직이는 경우 (이벤트 중에도 움직이고, newPathFlag 로 멈추지 않음)
    public IEnumerator GoToDestination(Vector3 destination, bool isGuide = false)
    {
        // newPath is sampled after the wait and newPathFlag cleared, so any later setting belongs
        // to the next destination.
        yield return null;
        bool newPath = !isGuide && newPathFlag; // 기다리는 동안 새 목적지가 들어왔음
        newPathFlag = false;
        mvResult = MoveError.SUCCESS;
        // Both ends are rounded to tiles so equality checks and dictionary keys line up with grid
        // positions.
        destination = Constants.RoundVector3(destination);
        Vector3 pos = Constants.RoundVector3(transform.position);

        if (destination.z != pos.z)
        {
            // A different height is refused outright because the search moves only in x and y.
            mvResult = MoveError.DEFFENTHEIGHT;
        }
        else if (Mathf.Abs(destination.x - pos.x) + Mathf.Abs(destination.y - pos.y) > LengthLongestPath)
        {
            // Manhattan distance over LengthLongestPath fails early: from (0,0) a goal at (20,11)
            // is 31 away, over the default 30.
            mvResult = MoveError.FAR;
        }
        else if (CantMovePos.Contains(destination))
        {
            newPathFlag = newPath; // 못 가는 타일 대신 새 목적지로 가도록 넘겨줌
            mvResult = newPath ? MoveError.SUCCESS : MoveError.DONTUSE;
        }
        else
        {
            List<Vector3> path = FindShortestPath(pos, destination, LengthLongestPath);
            if (path == null)
            {
                // No route exists within LengthLongestPath steps.
                mvResult = MoveError.NOPATH;
            }
            else
            {
                foreach (Vector3 next in path)
                {
                    // Unless guided, the walk pauses before each tile while an event runs, calling
                    // WhenEventDoNotMove every frame.
                    while (!isGuide && GameManager.instance.GetEVTFlag())
                    {
                        WhenEventDoNotMove();
                        yield return null;
                    }

                    // The position is grid-rounded after each finished move, so direct is a unit
                    // step toward next.
                    Vector3 direct = next - transform.position;
                    moveDirect = direct;
                    // The tile ahead is checked again at walk time, since the scene may have
                    // changed after the search.
                    RaycastHit hit = CheckCollider(transform.position, direct, lmFindPath);
                    if (hit.collider)
                    {
                        // 계단이면 계단 방향으로 올라가고/내려감
                        StairObject stair = hit.collider.tag == "STAIR" ? hit.collider.GetComponent<StairObject>() : null;
                        Vector3 stairMove = Vector3.zero;
                        if (stair)
                        {
                            Collider coll;
                            stairMove = stair.AttempMove(this, direct, out coll);
                        }
                        // A stair is climbed with a move that carries its height change; after any
                        // hit the walk ends, leaving mvResult SUCCESS after a stair and BLOCK
                        // otherwise.
                        if (stairMove != Vector3.zero)
                        {
                            yield return StartCoroutine(MoveCoroutine(false, stairMove));
                        }
                        else
                        {
                            // 캐릭터는 비켜날 수 있으니 다시 시도, 그 외에는 못 가는 타일로 기억
                            if (!hit.collider.GetComponentInParent<CharacterObject>())
                                CantMovePos.Add(next);
                            mvResult = MoveError.BLOCK;
                        }
                        break;
                    }

                    yield return StartCoroutine(MoveCoroutine(true, direct));
                    // Stops after a rewound or refused move, or, for a non-guide walk, when a new
                    // destination has arrived; newPathFlag stays set for the next GoToDestination.
                    if (moveCanceled || (!isGuide && newPathFlag))
                        break;
                }
            }
        }

        // gtdCor is cleared on every outcome, so a null value means no walk is running.
        isWalk = false;
        myAnimator.SetBool("Walk", false);
        gtdCor = null;
    }

    // 4방향 BFS. 목적지 타일은 막혀 있어도 도착 가능(계단, 캐릭터). 못 가면 null
    public List<Vector3> FindShortestPath(Vector3 startPos, Vector3 endPos, int maxLength = 30)
    {
        Vector3 start = Constants.RoundVector3(startPos);
        Vector3 end = Constants.RoundVector3(endPos);
        // Different heights never connect, as the search steps only in x and y.
        if (start.z != end.z)
            return null;

        Dictionary<Vector3, Vector3> prev = new Dictionary<Vector3, Vector3>();
        Dictionary<Vector3, int> dist = new Dictionary<Vector3, int>();
        Queue<Vector3> queue = new Queue<Vector3>();
        dist.Add(start, 0);
        queue.Enqueue(start);

        // Own colliders are switched off once around the whole search instead of per ray.
        bool[] states = DisableMyColliders();
        // The search stops once the goal is labelled; when start equals end it is labelled already
        // and an empty path, not null, is returned.
        while (queue.Count > 0 && !dist.ContainsKey(end))
        {
            Vector3 now = queue.Dequeue();
            // Tiles at maxLength are not expanded, so no returned path is longer than maxLength
            // steps.
            if (dist[now] >= maxLength)
                continue;
            foreach (Vector3 dir in fourDirect)
            {
                Vector3 next = now + dir;
                if (dist.ContainsKey(next))
                    continue;
                // The goal is never rejected, so a character or stair standing there stays
                // reachable; other tiles are rejected if listed in CantMovePos or if the line to
                // them hits lmFindPath.
                if (next != end && (CantMovePos.Contains(next) || CheckColliderForFindPath(now, dir, lmFindPath).collider))
                    continue;
                dist.Add(next, dist[now] + 1);
                prev.Add(next, now);
                queue.Enqueue(next);
            }
        }
        RestoreMyColliders(states);

        if (!dist.ContainsKey(end))
            return null;
        List<Vector3> path = new List<Vector3>();
        // Walking prev back from the goal yields the path without the start and ending at the
        // goal, e.g. (0,0) to (2,0) on open floor gives (1,0), (2,0).
        for (Vector3 p = end; p != start; p = prev[p])
            path.Insert(0, p);
        return path;
    }

    public int FindShortestPathCount(Vector3 startPos, Vector3 endPos)
    {
        List<Vector3> path = FindShortestPath(startPos, endPos, LengthLongestPath);
        // No path is reported as int.MaxValue; the character's own tile counts 0.
        return path == null ? int.MaxValue : path.Count;
    }
    #endregion

    #region 이동 중에 불리는 함수들
    /// <summary>
    /// These hooks do nothing here; MoveCoroutine waits for each coroutine hook, so an override
    /// that yields delays the move at that point.
    /// </summary>
    protected virtual IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        yield break;
    }

    protected virtual IEnumerator WhenHalfMoveCor()
    {
        yield break;
    }

    protected virtual IEnumerator WhenEndOfMoveCor()
    {
        yield break;
    }

    protected virtual IEnumerator WhenMoveBackCor()
    {
        yield break;
    }

    protected virtual void CheckTileWhenMove(Vector3 direct, float _speed)
    {
    }

    protected virtual void CheckTileWhenArrive(Vector3 direct)
    {
    }

    // 이벤트 때문에 길찾기 이동을 기다리는 동안 불림
    protected virtual void WhenEventDoNotMove()
    {
    }
    #endregion

    #region 레이 체크 (내 콜라이더는 빼고)
    /// <summary>
    /// Each collider's prior state is saved, so colliders already off stay off after
    /// RestoreMyColliders; the two calls are paired around every cast.
    /// </summary>
    private bool[] DisableMyColliders()
    {
        bool[] states = new bool[myColliders.Length];
        for (int i = 0; i < myColliders.Length; i++)
        {
            states[i] = myColliders[i].enabled;
            myColliders[i].enabled = false;
        }
        return states;
    }

    private void RestoreMyColliders(bool[] states)
    {
        for (int i = 0; i < myColliders.Length; i++)
            myColliders[i].enabled = states[i];
    }

    public RaycastHit CheckCollider(Vector3 basePos, Vector3 addDirect, LayerMask layerMask)
    {
        return CheckColliderFromTo(basePos, basePos + addDirect, layerMask);
    }

    // 그 타일 위에 있는 것
    public RaycastHit CheckCollider(Vector3 pos, LayerMask layerMask)
    {
        // The line runs from one unit along +z down to pos, finding colliders lying on that tile.
        return CheckColliderFromTo(pos + Vector3.forward, pos, layerMask);
    }

    /// <summary>
    /// Own colliders are off only for this single Linecast; a miss returns a hit whose collider is
    /// null.
    /// </summary>
    public RaycastHit CheckColliderFromTo(Vector3 from, Vector3 to, LayerMask layerMask)
    {
        bool[] states = DisableMyColliders();
        RaycastHit hit;
        Physics.Linecast(from, to, out hit, layerMask);
        RestoreMyColliders(states);
        return hit;
    }

    public RaycastHit CheckColliderByRayCast(Vector3 pos, Vector3 direct, LayerMask layerMask)
    {
        // Without a distance the ray is unlimited.
        return CheckColliderByRayCast(pos, direct, Mathf.Infinity, layerMask);
    }

    public RaycastHit CheckColliderByRayCast(Vector3 pos, Vector3 direct, float distance, LayerMask layerMask)
    {
        bool[] states = DisableMyColliders();
        RaycastHit hit;
        Physics.Raycast(pos, direct, out hit, distance, layerMask);
        RestoreMyColliders(states);
        return hit;
    }

    // 상하좌우에 걸리는 것들
    public List<RaycastHit> CheckOnAllSides(Vector3 pos, LayerMask layerMask, float distance = 1f)
    {
        // Only sides with a hit are returned, in up, down, left, right order; distance scales each
        // probe, e.g. 2 checks two tiles out on each side.
        List<RaycastHit> hits = new List<RaycastHit>();
        foreach (Vector3 dir in fourDirect)
        {
            RaycastHit hit = CheckCollider(pos, dir * distance, layerMask);
            if (hit.collider)
                hits.Add(hit);
        }
        return hits;
    }

    protected RaycastHit CheckColliderForFindPath(Vector3 basePos, Vector3 direct, LayerMask layerMask)
    {
        RaycastHit hit;
        // Unlike the other helpers this does not hide the character's own colliders;
        // FindShortestPath does that around its whole search.
        Physics.Linecast(basePos, basePos + direct, out hit, layerMask);
        return hit;
    }
    #endregion
}
