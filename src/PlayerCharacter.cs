/*
 * Drives one member of a party that moves on a grid. The member whose MyPlayerNumber matches the
 * manager's PlayerNumber reads keyboard and joystick input in Update; any other member starts a
 * follow coroutine that walks toward targets handed to it. Face buttons start one-shot coroutines
 * that tell a short press from a long one and then merge, split, talk or run abilities. Direction
 * input starts PlayerMoveCoroutine, which turns in place first and then steps cell by cell,
 * handling ice, stairs, pushable objects, grass, doors and other players. After each step the
 * member in control passes a target to the next member through LeadCor and SetNextPos, and the
 * manager's ChangePlayer event resets all of this on every switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharacter : CharacterObject
{
    /// <summary>
    /// Handle of the running PlayerMoveCoroutine. Update starts a new one only while this and
    /// followCor are both null, so the coroutine clears it as its last step.
    /// </summary>
    public Coroutine moveCor;
    /// <summary>
    /// Handle of FallowCoroutine, which Update starts for a member that is not in control; the
    /// coroutine sets it back to null once it leaves its loop.
    /// </summary>
    public Coroutine followCor;
    /// <summary>
    /// Handles of the four button coroutines. A non-null handle makes Update ignore further presses
    /// of that button, and ChangePlayer stops and clears all four on a switch.
    /// </summary>
    public Coroutine pressACor;
    public Coroutine pressBCor;
    public Coroutine pressXCor;
    public Coroutine pressYCor;
    /// <summary>
    /// Kept so ChangePlayer can stop the staggered pointer animation when this member loses
    /// control.
    /// </summary>
    public Coroutine mergeEffCor;
    /// <summary>
    /// Compared with PlayControllManager.instance.PlayerNumber throughout: equal means this member
    /// reads input, any other value means it follows.
    /// </summary>
    public int MyPlayerNumber = 0;

    /// <summary>
    /// Added to 0.1 s to give the pause that PlayerMoveCoroutine spends, instead of stepping, on
    /// the first input after this member is selected; with the default it waits 0.2 s.
    /// </summary>
    public float whenChangePlayerWaitTime = 0.1f;
    /// <summary>
    /// Seconds a face button must stay held for its coroutine to take the long-press branch.
    /// </summary>
    public float longPressBtnTime = 1f;
    /// <summary>
    /// Idle seconds before PointCor sets isPoint, which Update forwards to the pointer animator's
    /// Point bool.
    /// </summary>
    public float pointTime = 3;
    /// <summary>
    /// Extra wait before a turn in place, added only when both raw keyboard axes are at most 0.5.
    /// </summary>
    public float turnWaitTime = 0.0138887f; // N프레임에 1프레임

    /// <summary>
    /// Set while SpecialAbility1 or SpecialAbility2 runs; Update drops all input and
    /// PlayerMoveCoroutine pauses its loop until both are false.
    /// </summary>
    public bool isAbility1 = false;
    public bool isAbility2 = false;
    /// <summary>
    /// Set when a frame in control reads no direction; Update then clears the walk and push
    /// animation once currentWalkCount is zero.
    /// </summary>
    public bool MovedInputFlag = false;
    /// <summary>
    /// While true Update ignores all input. PressA sets it when a talk starts and clears it 0.25 s
    /// later; Init and ChangePlayer also clear it.
    /// </summary>
    public bool talkFlag = false;
    /// <summary>
    /// True while this member is the selected one; it makes the next PlayerMoveCoroutine wait
    /// instead of stepping and ends FallowCoroutine's wait and walk.
    /// </summary>
    public bool selectMeFlag = false;
    public bool isIntoWater = false;
    public bool isOnWater = false;
    public bool isFloatOnWater = false;
    public bool isFlight = false;
    /// <summary>
    /// Clips that, while playing on the first animator layer, set tumbleFlag and so block all input
    /// in Update.
    /// </summary>
    public List<AnimationClip> UncontrolledAnimations = new List<AnimationClip>();
    /// <summary>
    /// Targets FallowCoroutine walks in order. Each new target from SetNextPos resets it to one
    /// entry, and stair centres may be inserted ahead of a target.
    /// </summary>
    public List<Vector3> followPath = new List<Vector3>();
    /// <summary>
    /// Animator of the pointer over this member, driven by the Select, Changed, MergeOther and
    /// Merged triggers and the Point bool.
    /// </summary>
    public Animator PointAC;
    /// <summary>
    /// Time of the last input or reset; PointCor measures idle time against it.
    /// </summary>
    public float currentPointTime;
    public bool tumbleFlag;
    
    /// <summary>
    /// Joystick axes; when either is non-zero they replace the keyboard values in CrossKey.
    /// </summary>
    [SerializeField] protected Vector2 LeftStick;
    /// <summary>
    /// Direction read this frame, rounded to -1, 0 or 1 per axis at the end of GetInputMove.
    /// </summary>
    [SerializeField] protected Vector2 CrossKey;
    /// <summary>
    /// Current direction input, copied from CrossKey each frame by Update. PlayerMoveCoroutine
    /// reads it live and may zero one axis of a diagonal.
    /// </summary>
    [SerializeField] protected Vector2 pressRudder;
    /// <summary>
    /// Last single-axis input, used to decide which axis of a diagonal wins; it is not updated
    /// while the input stays diagonal.
    /// </summary>
    [SerializeField] protected Vector2 prevPressRudder;
    public Rigidbody rb;

    /// <summary>
    /// Mask for movement probes: lmAll minus the InaccessibleBlockWhenFollow and Item layers, built
    /// in Start.
    /// </summary>
    public LayerMask playerMoveCheckLM;
    [SerializeField] private Transform respawnTR;
    /// <summary>
    /// Layers the A-button probe looks for in front of the member; Start adds Default, Block,
    /// PlayerBlock and Door to the inspector value.
    /// </summary>
    [SerializeField] private LayerMask lmPressA;
    [SerializeField] bool haveKey;
    [SerializeField] bool haveBossKey;
    /// <summary>
    /// True while the Run button has driven running, so only a release after such a press stops the
    /// run.
    /// </summary>
    private bool pressRunKey = false;
    /// <summary>
    /// Set when a run stops; PlayerMoveCoroutine then restarts its consecutive-step count from
    /// zero.
    /// </summary>
    private bool runStopFlag = false;

    /// <summary>
    /// Member that last handed this one a target through SetNextPos; FallowCoroutine ends when that
    /// member is in this one's group.
    /// </summary>
    private PlayerCharacter prevCaller = null;
    /// <summary>
    /// Pointer idle state, set by PointCor after pointTime of inactivity and cleared by controlled.
    /// </summary>
    private bool isPoint;
    /// <summary>
    /// When true, CheckTileWhenMove looks for players and boxes on ice to push during a step;
    /// otherwise it does nothing.
    /// </summary>
    [HideInInspector]
    public bool checkIceFlag;
    /// <summary>
    /// Ice and Water layers, filled in Start.
    /// </summary>
    private LayerMask checkIceTile;

    // 게임 매니저가 이 함수를 호출해서 플레이어의 초기위치(startTR)를 지정
    public void SetRespawnTR(Transform _respawnTR)
    {
        // Stored point that the parameterless Respawn moves to.
        respawnTR = _respawnTR;
    }

    // 게임 매니저 : 플레이어에 Respawn 시켜주는 함수
    public void Respawn()
    {
        // With no point assigned, the object named StartTR is looked up once and kept for later
        // respawns.
        if(respawnTR == null)
        {
            respawnTR = GameObject.Find("StartTR").transform;
        }
        this.transform.position = respawnTR.position; // 로컬포지션이 0이 아니면 좀 그럼.
        Init();
    }
    /// <summary>
    /// Places the character at an explicit point and resets it the same way as the parameterless
    /// overload.
    /// </summary>
    public void Respawn(Vector3 pos)
    {
        this.transform.position = pos; // 로컬포지션이 0이 아니면 좀 그럼.
        Init();
    }

    // 한번 쫙 훑고 갑니다
    public override void Init()
    {
        // Resets with rebinding enabled.
        Init(true);
    }
    public override void Init(bool rebindFlag)
    {
        base.Init(rebindFlag);
        // A stopped coroutine leaves its handle set, and Update only starts movement, following or
        // button coroutines when their handle is null. Without nulling the handles after
        // StopAllCoroutines, input and following would stay dead.
        StopAllCoroutines();
        followCor = null;
        moveCor = null;
        pressACor = null;
        pressBCor = null;
        pressXCor = null;
        pressYCor = null;
        isFlight = false;
        talkFlag = false;
        prevCaller = null;
        followPath.Clear();
    }

    /// <summary>
    /// Subscribes to the manager's switch event; OnDisable removes the same handler, so a disabled
    /// member no longer reacts to switches.
    /// </summary>
    void OnEnable()
    {
        PlayControllManager.ChangePlayer += ChangePlayer;
    }

    /// <summary>
    /// Waits for the base setup, then sets tags, layer masks, the Rigidbody and the starting ice
    /// state. ChangePlayer is called once, so pointer, icons and selection match whoever is in
    /// control at start.
    /// </summary>
    protected override IEnumerator Start()
    {
        // 키코드 셋
        yield return StartCoroutine(base.Start());
        // DontDestroyOnLoad only applies to root objects, so the character is detached from its
        // parent first and then survives scene loads.
        this.transform.parent = null;
        DontDestroyOnLoad(gameObject);
        ChangePlayer(); // 시작할떄 한번 실행
        // A member in control at start also gets selectMeFlag, so its first direction input only
        // waits instead of stepping.
        if (PlayControllManager.instance.PlayerNumber == MyPlayerNumber) selectMeFlag = true;

        // 이동 체크할 때는 벽을 체크한다
        this.tag = "Player";
        rayHitCollider.tag = "Player";
        // lmAll gains the blocking and item layers; lmFindPath also treats Default as blocking.
        lmAll += (1 << LayerMask.NameToLayer("PlayerInaccessibleBlock"));
        lmAll += (1 << LayerMask.NameToLayer("Item"));
        lmFindPath += (1 << LayerMask.NameToLayer("PlayerInaccessibleBlock"));
        lmFindPath += (1 << LayerMask.NameToLayer("Default"));

        // Movement probes start from lmAll but ignore follow-only blocks and items, so the member
        // in control can step onto an item cell.
        playerMoveCheckLM = lmAll;
        playerMoveCheckLM -= (1 << LayerMask.NameToLayer("InaccessibleBlockWhenFollow"));
        playerMoveCheckLM -= (1 << LayerMask.NameToLayer("Item"));

        // 플레이어의 진행방향에 뭐 있는지 체크할때
        lmPressA += (1 << LayerMask.NameToLayer("Default"));
        lmPressA += (1 << LayerMask.NameToLayer("Block"));
        lmPressA += (1 << LayerMask.NameToLayer("PlayerBlock"));
        lmPressA += (1 << LayerMask.NameToLayer("Door"));

        // 무브먼트 체크할때는 레이어 & 플레이어 방향
        // 레이캐스트에 안걸리면 이동이 가능한걸로 체크
        rb = GetComponent<Rigidbody>();
        // Added when missing and made kinematic, so the body moves only through its transform and
        // physics never pushes it.
        if (!rb)
        {
            rb = gameObject.AddComponent<Rigidbody>();
        }
        rb.isKinematic = true;

        // Probes this member's own cell from one unit along +z back toward it. A collider centred
        // exactly here, tagged ICE and carrying an IceTile, means the member starts on ice.
        if(CheckCollider(transform.position + Vector3.forward, Vector3.back, lmAll).collider != null && CheckCollider(transform.position + Vector3.forward, Vector3.back, lmAll).collider.transform.position == transform.position)
        {
            if (CheckCollider(transform.position + Vector3.forward, Vector3.back, lmAll).collider.tag == "ICE")
            {
                if(CheckCollider(transform.position + Vector3.forward, Vector3.back, lmAll).collider.GetComponent<IceTile>())
                {
                    isOnIce = true;
                }
            }
        }

        Debug.Log("Player " + this.name + " Set");
        // Passes the inspector key values through the setters so the key UI matches them.
        SetKey(haveKey);
        SetBossKey(haveBossKey);

        checkIceTile += (1 << LayerMask.NameToLayer("Ice"));
        checkIceTile += (1 << LayerMask.NameToLayer("Water"));
    }

    /// <summary>
    /// Leaving the game hands control on. In a group with others, a leader's replacement is
    /// NextPlayer, looked up while this member still belongs to the party, and a non-leader returns
    /// control to its leader. A member alone gives control to the manager's first player. The
    /// ability icons are hidden last.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        PlayControllManager.ChangePlayer -= ChangePlayer;

        #region 플레이어 교체
        if (PlayControllManager.instance.GetMyGroup(this).Count > 1)
        {
            PlayerCharacter newLeader = PlayControllManager.instance.GetMyGroupLeader(this);
            if (newLeader == this)
            {
                PlayerCharacter newUnit = PlayControllManager.instance.NextPlayer(this);
                PlayControllManager.instance.GetOutOfParty(this);
                PlayControllManager.instance.SelectPlayer(newUnit);
            }
            else
            {

                PlayControllManager.instance.GetOutOfParty(this);
                PlayControllManager.instance.SelectPlayer(newLeader);
            }
        }
        else
        {
            PlayControllManager.instance.GetOutOfParty(this);
            PlayControllManager.instance.SelectPlayer(PlayControllManager.instance.GetFirstPlayer());
        }
        #endregion

        if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1)
            PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(false);
        if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2)
            PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(false);
    }
    #region 입력체크
    protected override void LateUpdate()
    {
        base.LateUpdate();
    }
    /// <summary>
    /// Fills CrossKey from the keyboard axes, lets a deflected joystick override them, and updates
    /// the run flags. Keyboard running depends on the Run button, stick running on how far the
    /// stick is pushed.
    /// </summary>
    protected void GetInputMove()
    {
        CrossKey.x = Input.GetAxisRaw("Horizontal"); // 버튼으로 붙인 움직임
        CrossKey.y = Input.GetAxisRaw("Vertical");
        LeftStick.x = Input.GetAxisRaw("Horizontal Joy"); // 조이스틱으로 붙인 움직임
        LeftStick.y = Input.GetAxisRaw("Vertical Joy");
        // A버튼/ X버튼/ Y버튼/ B버튼 void Update로 이동

        if (LeftStick.x != 0 || LeftStick.y != 0)
        {
            // Any stick deflection wins over the keyboard, and in that case the Run button is not
            // read this frame.
            CrossKey.x = LeftStick.x;
            CrossKey.y = LeftStick.y;

            // A push past 0.9 on either axis runs, so (0.95, 0.2) runs and (0.7, 0.7) walks;
            // pushing an object never runs.
            if ((Mathf.Abs(LeftStick.x) > 0.9f || Mathf.Abs(LeftStick.y) > 0.9f) && !this.isPushing)
            {
                this.applyRunFlag = true;
            }
            else
            {
                this.applyRunFlag = false;
            }
        }
        else if (Input.GetButton("Run") && !isPushing)
        {
            pressRunKey = true;
            this.applyRunFlag = true;
            runStopFlag = false;
        }
        else if(Input.GetButtonUp("Run") && pressRunKey == true)
        {
            Debug.Log("Stop Run");
            // The release counts only after a held Run press, and runStopFlag makes the auto-run
            // step count start over.
            pressRunKey = false;
            this.applyRunFlag = false;
            runStopFlag = true;
        }
        else if (applyRunFlag && CrossKey == Vector2.zero)
        {
            // Running with no direction at all also stops the run.
            Debug.Log("Stop Move");
            pressRunKey = false;
            this.applyRunFlag = false;
            runStopFlag = true;
        }
        // Cleared on every input read, so a value left from following is dropped as soon as this
        // member reads input.
        applySuperRunFlag = false;
        // Rounding turns analogue values into grid steps: 0.6 becomes 1, -0.7 becomes -1 and 0.4
        // becomes 0, so pressRudder holds -1, 0 or 1 per axis.
        CrossKey.x = Mathf.Abs(CrossKey.x) > 0 ? Mathf.Round(CrossKey.x) : 0; // float형 cross키를 반올림해 int형 바꿔줌 Pressrudder에 넣을떄 오류를 없앰
        CrossKey.y = Mathf.Abs(CrossKey.y) > 0 ? Mathf.Round(CrossKey.y) : 0;
    }

    /// <summary>
    /// Runs each frame in a fixed order: UI and pointer, the tumble check, the blocking flags, the
    /// idle animation reset, and then either input for the member in control or starting the follow
    /// coroutine for any other member.
    /// </summary>
    protected void Update()
    {
        if (GameManager.instance.isOpenUI)
            return;

        if (PointAC)
            PointAC.SetBool("Point", isPoint);
        if (myAnimator)
        {
            // tumbleFlag is recomputed each frame from the clip playing on layer 0 and stays
            // unchanged when no clip is reported.
            var animationClipInfo = myAnimator.GetCurrentAnimatorClipInfo(0);
            if (animationClipInfo.Length > 0)
            {
                if (UncontrolledAnimations.Contains(animationClipInfo[0].clip))
                {
                    tumbleFlag = true;
                }
                else
                {
                    tumbleFlag = false;
                }
            }
        }

        if (tumbleFlag)
            return;
        // 내가 플레이어일때
        // 어빌리티 사용중이면 어떠한 키 입력도 Return
        if (isAbility1 || isAbility2 || stopFlag || talkFlag)
            return;

        // Clears walking only after a frame without input and once currentWalkCount is back to
        // zero, so a step in progress keeps its animation.
        if (myAnimator && MovedInputFlag && currentWalkCount == 0)
        {
            MovedInputFlag = false;
            myAnimator.SetBool("Walk", false);
            myAnimator.SetBool("Push", false);
            isWalk = false;
        }

        // Buttons are checked in the order A, B, X, Y, and only the first held one counts. While
        // any of them is held, direction input is not read, even when that button's coroutine is
        // already running.
        if (PlayControllManager.instance.PlayerNumber == MyPlayerNumber && !GameManager.instance.GetCRTLBlockFlag() && !GameManager.instance.GetEVTFlag())
        {
            if (Input.GetButton("A Button"))
            {
                if(pressACor == null)
                {
                    controlled();
                    // Returning skips the rest of this frame; the coroutine itself polls the
                    // button to detect a long press.
                    pressACor = StartCoroutine(PressA());
                    return;
                }
            }
            else if(Input.GetButton("B Button"))
            {
                if (pressBCor == null)
                {
                    controlled();
                    pressBCor = StartCoroutine(PressB());
                    return;
                }
            }
            else if(Input.GetButton("X Button"))
            {
                if (pressXCor == null)
                {
                    controlled();
                    pressXCor = StartCoroutine(PressX());
                    return;
                }
            }
            else if(Input.GetButton("Y Button"))
            {
                if (pressYCor == null)
                {
                    controlled();
                    pressYCor = StartCoroutine(PressY());
                    return;
                }
            }
            else if(!GameManager.instance.GetCRTLBlockFlag())
            {
                // Direction is read every frame even while moveCor runs, so PlayerMoveCoroutine
                // sees the live pressRudder and stops once it becomes zero.
                GetInputMove();
                pressRudder.Set(CrossKey.x, CrossKey.y);
                if (pressRudder != Vector2.zero)
                {
                    MovedInputFlag = false;
                    controlled();
                    // Input opposite to the facing stored in the animator's DirX and DirY, such as
                    // (-1, 0) while facing (1, 0), marks a backward move.
                    if(myAnimator && pressRudder == new Vector2(-myAnimator.GetFloat("DirX"), - myAnimator.GetFloat("DirY")))
                    {
                        isMoveBack = true;
                    }
                    // A follow already in progress blocks a new player move until it ends.
                    if (followCor == null && moveCor == null)
                    {
                        moveCor = StartCoroutine(PlayerMoveCoroutine());
                        return;
                    }

                }
                else
                {
                    MovedInputFlag = true;
                }
            }
        }
        else if(moveCor == null && followCor == null)
        {
            followCor = StartCoroutine(FallowCoroutine());
        }
    }

    #endregion

    #region A,X,Y,B 입력
    /// <summary>
    /// Waits while A is held, up to longPressBtnTime, then acts on what lies half a cell ahead in
    /// the facing direction. In a dungeon another player is merged into this one's team; an NPC or
    /// field object is talked to. With the default 1 s, a press at t = 10 released near 10.4 leaves
    /// currentTime near 10.4 and counts as short; holding to 11.0 ends the wait and counts as long.
    /// </summary>
    private IEnumerator PressA()
    {
        float startTime = Time.time;
        float currentTime = Time.time;
        Debug.Log("Press A");
        // 버튼을 1초 이상 누르고 있으면
        yield return new WaitWhile(() =>
        {
            if (Input.GetButton("A Button"))
            {
                currentTime = Time.time;
                if (currentTime < startTime + longPressBtnTime)
                    return true;
                else return false;
            }
            else
                return false;
        });

        Vector3 direct = GetCurretDirect();
        RaycastHit hit = CheckCollider(transform.position, direct * 0.5f, lmPressA);

        if (hit.collider != null)
        {
            // Any step in progress is stopped, and its walk and push animation cleared, before the
            // interaction.
            if(moveCor != null)
            {
                StopCoroutine(moveCor);
                myAnimator.SetBool("Push", false);
                myAnimator.SetBool("Walk", false);
                moveCor = null;
            }

            Debug.Log("Hit Obj " + hit.collider.name);
            if (hit.collider.tag == "Player")
            {
                PlayerCharacter otherPlayer = hit.collider.GetComponentInParent<PlayerCharacter>();
                if (otherPlayer)
                {
                    // The other player turns toward this one for both short and long presses.
                    otherPlayer.TurnToDirection(this.transform.position - otherPlayer.transform.position);
                    if (currentTime >= startTime + longPressBtnTime)
                    {
                        Debug.Log("Press long A");
                        if (GameManager.instance.isDungeon)
                        {
                            // Nothing merges when this member already leads the other's group.
                            if (PlayControllManager.instance.GetMyGroupLeader(otherPlayer) != this)
                            {
                                PlayControllManager.instance.CombineTeam(this, otherPlayer);
                                mergeEffCor = StartCoroutine(MergeEffect());
                            }
                        }
                        // After a long press the coroutine waits for release, so a held A does not
                        // start PressA again.
                        yield return new WaitWhile(() =>
                        {
                            return Input.GetButton("A Button");
                        }); // A버튼 누를 때 반복
                    }
                    else
                    {
                        Debug.Log("Press A");
                        if (GameManager.instance.isDungeon && PlayControllManager.instance.GetMyGroupLeader(otherPlayer) != this)
                        {
                            PlayControllManager.instance.CombineTeam(this, otherPlayer);
                            mergeEffCor = StartCoroutine(MergeEffect());
                        }
                    }
                }
            }

            else
            {
                Debug.Log("this is not player " + hit.collider.name);

                if (hit.collider.tag == "NPC")
                {
                    // Waits one physics step and talks only if the facing is still the one probed,
                    // so a turn during that step cancels the talk.
                    yield return new WaitForFixedUpdate();

                    if (direct == GetCurretDirect())
                    {
                        talkFlag = true;
                        NonPlayerCharacter npc = hit.collider.GetComponentInParent<NonPlayerCharacter>();
                        npc.TurnToDirection(this.transform.position - npc.transform.position);
                        npc.AttempTalk(this);
                    }
                }
                else if (hit.collider.tag == "FO")
                {
                    FieldObject FO = hit.collider.GetComponent<FieldObject>();
                    // AttemptTalk must accept before Talk runs, with the same facing check after
                    // one physics step.
                    if (FO && FO.AttemptTalk(this))
                    {
                        yield return new WaitForFixedUpdate();

                        if (direct == GetCurretDirect())
                        {
                            talkFlag = true;
                            Debug.Log("TALK TTTTTT");
                            FO.Talk(this);
                        }
                    }
                    FO = null;
                }
                else if(hit.collider.tag == "STAIR")
                {
                    StairObject stair = hit.collider.GetComponent<StairObject>();
                    hit = CheckCollider(transform.position + stair.GetMoveDirect() + Vector3.forward, Vector3.back, lmAll);

                    
                    Debug.Log(transform.position + stair.GetMoveDirect());
                    yield return null;
                }
            }
        }

        // After a talk, talkFlag keeps Update ignoring input for another 0.25 s before it is
        // cleared.
        if (talkFlag)
        {
            yield return new WaitForSeconds(0.25f);
            talkFlag = false;
        }
        // Clearing the handle lets Update start PressA on the next press.
        pressACor = null;
    }

    /// <summary>
    /// Plays MergeOther on this pointer, then Merged on each other group member's pointer 0.25 s
    /// apart; the chain stops if control moves away from this member.
    /// </summary>
    private IEnumerator MergeEffect()
    {
        PointAC.SetTrigger("MergeOther");

        foreach (PlayerCharacter p in PlayControllManager.instance.GetMyGroup(this))
        {
            if (p != this)
            {
                yield return new WaitForSeconds(0.25f);
                if (PlayControllManager.instance.PlayerNumber != MyPlayerNumber) break;
                p.PointAC.SetTrigger("Merged");
            }

        }
        mergeEffCor = null;
    }

    /// <summary>
    /// Same press timing as PressA. Inside a dungeon a long press dismantles this member's team and
    /// a short press takes it out of its group; outside a dungeon nothing changes, apart from a
    /// long press waiting for release.
    /// </summary>
    private IEnumerator PressB()
    {
        float startTime = Time.time;
        float currentTime = Time.time;
        Debug.Log("Press B!");
        yield return new WaitWhile(() =>
        {
            if (Input.GetButton("B Button"))
            {
                currentTime = Time.time;
                if (currentTime < startTime + longPressBtnTime)
                    return true;
                else return false;
            }
            else
                return false;
        });

        if (currentTime >= startTime + longPressBtnTime)
        {
            Debug.Log("Press long B");
            if (GameManager.instance.isDungeon)
            {
                PlayControllManager.instance.DismantleTeam(this);
            }
            yield return new WaitWhile(() =>
            {
                return Input.GetButton("B Button");
            }); // B버튼 누를 떄 반복
        }
        else
        {
            Debug.Log("Press B");
            if (GameManager.instance.isDungeon)
            {
                PlayControllManager.instance.GetOutOfGroup(this);
            }
        }

        pressBCor = null;
    }

    /// <summary>
    /// Same press timing as PressA, but both lengths run SpecialAbility1 with isAbility1 set for
    /// its duration; a long press also waits for release, so holding X does not run it again.
    /// </summary>
    private IEnumerator PressX()
    {
        float startTime = Time.time;
        float currentTime = Time.time;


        yield return new WaitWhile(() =>
        {
            if (Input.GetButton("X Button"))
            {
                currentTime = Time.time;
                if (currentTime < startTime + longPressBtnTime)
                    return true;
                else return false;
            }
            else
                return false;
        });

        // X버튼으로 특정 어빌리티 사용 ( RUN / BACK OFF 등등)
        if (currentTime >= startTime + longPressBtnTime)
        {
            Debug.Log("Press long X");
            isAbility1 = true;
            yield return StartCoroutine(SpecialAbility1());
            isAbility1 = false;
            yield return new WaitWhile(() =>
            {
                return Input.GetButton("X Button");
            }); // X버튼 누를 떄 반복
        }
        else
        {
            Debug.Log("Press X");
            isAbility1 = true;
            yield return StartCoroutine(SpecialAbility1());
            isAbility1 = false;
        }

        pressXCor = null;
    }

    /// <summary>
    /// Y counterpart of PressX, running SpecialAbility2 under isAbility2.
    /// </summary>
    private IEnumerator PressY()
    {
        float startTime = Time.time;
        float currentTime = Time.time;

        yield return new WaitWhile(() =>
        {
            if (Input.GetButton("Y Button"))
            {
                currentTime = Time.time;
                if (currentTime < startTime + longPressBtnTime)
                    return true;
                else return false;
            }
            else
                return false;
        });

        // Y버튼으로 특정 어빌리티 사용 ( RUN / BACK OFF 등등)
        if (currentTime >= startTime + longPressBtnTime)
        {
            Debug.Log("Press long Y");
            isAbility2 = true;
            yield return StartCoroutine(SpecialAbility2());
            isAbility2 = false;
            yield return new WaitWhile(() =>
            {
                return Input.GetButton("Y Button");
            }); // Y버튼 누를 떄 반복
        }
        else
        {
            Debug.Log("Press Y");
            isAbility2 = true;
            yield return StartCoroutine(SpecialAbility2());
            isAbility2 = false;
        }

        pressYCor = null;
    }

    /// <summary>
    /// The default abilities fire the Act1 or Act2 trigger and keep their ability flag set for one
    /// second; derived characters can override them.
    /// </summary>
    protected virtual IEnumerator SpecialAbility1()
    {
        myAnimator.SetTrigger("Act1");
        yield return new WaitForSeconds(1);
    }

    protected virtual IEnumerator SpecialAbility2()
    {
        myAnimator.SetTrigger("Act2");
        yield return new WaitForSeconds(1);
    }
    #endregion

    #region 내가 플레이어일때 움직임과 관련된 코루틴 (MoveCoroutine에서 활용)

    // 내가 플레이어일때만 작동
    private IEnumerator PlayerMoveCoroutine()
    {
        // Right after selection the first call only waits and clears selectMeFlag, so a direction
        // already held during a switch does not step. Update starts the next call once moveCor is
        // cleared.
        if(selectMeFlag)
        {
            yield return new WaitForSeconds(whenChangePlayerWaitTime + 0.1f);
            selectMeFlag = false;
        }
        else
        {
            int moveCnt = 0; // 연속으로 동일한 방향으로 움직인 횟수 (누른 횟수유지 상관없이 이동 횟수만 필요) 자동 달리기 상황에 사용
            // Steps repeat while a direction is held, this member stays in control and control is
            // not blocked. Ice slides, refused slides and turns end the loop with break.
            while (pressRudder != Vector2.zero && PlayControllManager.instance.PlayerNumber == MyPlayerNumber && !GameManager.instance.GetCRTLBlockFlag())
            {
                // An ability started during a step pauses the loop until both ability flags are
                // off.
                if (isAbility1 || isAbility2)
                {
                    yield return new WaitUntil(() =>
                    {
                        return !isAbility1 && !isAbility2;
                    });
                }
                // moveCnt counts consecutive passes. With AutoRun at 3, the fourth pass in a row
                // turns on running, and a run stop starts the count over.
                moveCnt++;
                if(runStopFlag)
                {
                    runStopFlag = false;
                    moveCnt = 0;
                }
                if (moveCnt > PlayControllManager.instance.AutoRun) // 일정 횟수 이상 연속으로 누를 경우 달리기로 전환
                {
                    applyRunFlag = true;
                }

                // 대각선 입력을 했을 때 어색함이 없어짐 오른쪽 혹은 위를 쿨타임 없이 바로 늘림
                if (pressRudder.x != 0 && pressRudder.y != 0) // 대각선일 때 오른쪽, 위쪽 한정 예외처리
                {
                    // For a diagonal the newly added axis wins. Holding up, so prevPressRudder is
                    // (0, 1), then adding right gives (1, 1) and diff (-1, 0), so y is zeroed and
                    // the step goes right. From (1, 0), adding up zeroes x instead. From a zero
                    // previous input, x is kept.
                    Vector2 diff = prevPressRudder - pressRudder;
                    if (diff.x != 0)
                    {
                        pressRudder.y = 0;
                    }
                    else if (diff.y != 0)
                    {
                        pressRudder.x = 0;
                    }

                    moveDirect = pressRudder;
                }
                else
                {
                    prevPressRudder = pressRudder;
                    moveDirect = pressRudder;
                }
                // GetCurretDirect is the current facing. A step happens only when moveDirect
                // agrees with it on a non-zero axis; otherwise the else branch turns in place.
                // Facing (1, 0), input (1, 0) steps and input (0, 1) turns.
                Vector3 direct = GetCurretDirect();
                bool CheckMoveDirection = true;
                // 방향이 같을 경우에만 움직일 수 있기 때문에 이동과 관련된 레이캐스트를 호출
                if (moveDirect.x != 0 && moveDirect.x == direct.x || moveDirect.y != 0 && moveDirect.y == direct.y)
                {
                    // First probe: a collider on this member's own cell, reached from one unit
                    // along +z back toward it. Ice, doors and flight over obstacles are handled
                    // here, before the forward probe.
                    RaycastHit hit = CheckCollider(transform.position + Vector3.forward, Vector3.back, playerMoveCheckLM);
                    if (hit.collider != null) // 무브 방향에 블럭이라는 레이어가 존재한다면
                    {
                        yield return null;

                        #region 미는 플레이어랑 서로 블럭에 껴있을 때 처리
                        Debug.Log("Hit Somethig " + hit.collider.name + "/ " + hit.collider.transform.position + " / " + this.transform.position);
                        // Only a collider centred exactly on this cell takes this branch; anything
                        // else found here is left to the forward probe, except when flying.
                        if (hit.collider.transform.position == this.transform.position)
                        {
                            CheckMoveDirection = false;
                            if (hit.collider.tag == "ICE" && !isFlight)
                            {
                                IceTile iceTile = hit.collider.GetComponent<IceTile>();
                                if (iceTile)
                                {
                                    Debug.Log("ON ICE " + hit.collider.gameObject.name);
                                    // AttemptMove returns the target position of a slide, or the
                                    // zero vector when the slide cannot start.
                                    Vector3 tilePos = iceTile.AttemptMove(this, moveDirect);
                                    if (tilePos != Vector3.zero)
                                    {
                                        // This object's hash is added to CRTLBlockCallerCodeList
                                        // for the slide. Of the three outcomes below, only the one
                                        // without water removes it here.
                                        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
                                        Debug.Log("ICE move Point : " + (tilePos - transform.position));
                                        // A target equal to the current position means a slide of
                                        // zero cells, shown as a tumble instead of a move.
                                        if (tilePos - transform.position == Vector3.zero)
                                        {
                                            myAnimator.SetTrigger("Tumble");
                                            yield return new WaitForSeconds(1);

                                        }
                                        else
                                        {
                                            Debug.Log(tilePos - transform.position);
                                            yield return StartCoroutine(MoveCoroutine(false, tilePos - transform.position));
                                        }
                                        if (pushedPlayer && pushedPlayer.isIntoWater)
                                        {
                                            yield return new WaitForSeconds(0.5f);
                                            break;
                                        }
                                        else if (isIntoWater)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            yield return new WaitForSeconds(0.5f);
                                            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        if (isOnIce)
                                        {
                                            myAnimator.SetTrigger("Tumble");
                                            yield return new WaitForSeconds(1);
                                        }
                                        break;
                                    }
                                }
                            }
                            else if (hit.transform.position == this.transform.position && hit.collider.gameObject.layer == LayerMask.NameToLayer("Door"))
                            {
                                // A door on the member's own cell lets it leave only in the door's
                                // direction.
                                if (hit.collider.gameObject.GetComponent<DoorObject>().directOfDoor == (Vector2)GetMoveDirect())
                                {
                                    yield return StartCoroutine(MoveCoroutine(false, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                                }
                                else
                                {
                                    yield return null;
                                }
                            }
                            else
                            {
                                // Other colliders on the own cell do not block; the forward probe
                                // decides.
                                CheckMoveDirection = true;
                            }
                        }
                        else if (isFlight)
                        {
                            // When flying, this probe starts one unit along -z, so only colliders
                            // on that level stop the flight. A clear path moves the member, and
                            // the forward probe still runs afterwards.
                            hit = CheckCollider(transform.position + Vector3.back, moveDirect, playerMoveCheckLM);
                            if (hit.collider == null)
                                yield return StartCoroutine(MoveCoroutine(false, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                        }
                        #endregion
                    }

                    if (CheckMoveDirection)
                    {
                        // Second probe, along moveDirect from the current position. The tag of
                        // what it hits picks the branch, and an empty result is the plain step.
                        hit = CheckCollider(transform.position, moveDirect, playerMoveCheckLM);
                        if (hit.collider != null) // 무브 방향에 블럭이라는 레이어가 존재한다면
                        {
                            yield return null;

                            #region 밀기 관련 처리
                            if (hit.collider && hit.collider.tag == "FO") // 비탈길은 하늘 로프, 혹은 체인 비슷한건데. 과연 미는 개념이 맞을까? (미는 코루틴 삽입됨)
                            {
                                if (!isFlight)
                                {
                                    yield return null;
                                    if (hit.collider != null) // 무브 방향에 미는 오브젝트라는 레이어가 존재한다면
                                    {
                                        FieldObject FO = hit.collider.GetComponent<FieldObject>();
                                        // Vents are never pushed. Other enabled field objects must
                                        // accept AttemptPush and then Push before the member steps
                                        // after them; a door is not marked as pushing, and the
                                        // step waits its doorOpenTime instead.
                                        if(hit.collider.GetComponent<VentObject>() == null && FO.enabled && FO.AttemptPush(this)) // 벽 방향에 동일한 방향으로 다른 무언가를 밀 때
                                        {
                                            if (FO.Push(this))
                                            {
                                                if (!(FO is DoorObject))
                                                    isPushing = true;
                                                else
                                                    yield return new WaitForSeconds((FO as DoorObject).doorOpenTime);
                                                // Pushing always walks.
                                                applyRunFlag = false;
                                                yield return StartCoroutine(MoveCoroutine(false, moveDirect));
                                            }
                                        }
                                        else
                                        {
                                            yield return null;
                                        }
                                    }
                                }
                                else
                                {
                                    // Flying past a field object: with nothing on the -z level
                                    // ahead, an object on the Door layer is pushed without
                                    // stepping, and anything else is flown over.
                                    if (hit.collider != null) // 무브 방향에 미는 오브젝트라는 레이어가 존재한다면
                                    {
                                        FieldObject FO = hit.collider.GetComponent<FieldObject>();
                                        hit = CheckCollider(transform.position + Vector3.back, moveDirect, playerMoveCheckLM);

                                        if (hit.collider == null)
                                        {
                                            if (FO && FO.gameObject.layer == LayerMask.NameToLayer("Door"))
                                            {
                                                FO.Push(this);
                                                if (!(FO is DoorObject))
                                                    isPushing = true;
                                            }
                                            else
                                            {
                                                yield return StartCoroutine(MoveCoroutine(false, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                                            }

                                        }
                                    }
                                }
                            }
                            #endregion

                            #region 레포터 처리
                            else if (hit.collider && hit.collider.tag == "STAIR") // 비탈길은 레포터, 
                            {
                                StairObject stair = hit.collider.GetComponent<StairObject>();
                                Collider coll = null;
                                // AttempMove returns the displacement for the stairs, or zero with
                                // coll set to whatever blocks them.
                                Vector3 stairPos = stair.AttempMove(this, moveDirect, out coll);
                                if (stairPos != Vector3.zero)
                                {
                                    yield return StartCoroutine(MoveCoroutine(false, stairPos)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                                }
                                else if (coll != null && coll.tag == "Player")
                                {
                                    // A blocking player that this member leads is sent to the cell
                                    // behind this one (position minus facing) if it is idle, and
                                    // this member then moves by the stair's own direction.
                                    CharacterObject playerObj = GameManager.instance.CharacterCache[coll.name];
                                    if (playerObj && PlayControllManager.instance.GetMyGroupLeader(playerObj as PlayerCharacter) == this)
                                    {
                                        if (!playerObj.isWalk && playerObj.gtdCor == null)
                                        {
                                            playerObj.gtdCor = StartCoroutine(playerObj.GoToDestination(this.transform.position - GetCurretDirect(), false));
                                        }
                                        yield return StartCoroutine(MoveCoroutine(false, stair.GetMoveDirect()));
                                    }
                                }
                            }
                            #endregion

                            #region 풀숲 밀기처리
                            else if (hit.collider && hit.collider.tag == "GRASS")
                            {
                                if (!isFlight)
                                {
                                    GrassObject grass = hit.collider.GetComponent<GrassObject>();
                                    // Grass must accept the push before the member steps; flying
                                    // passes through without it.
                                    if (grass.AttemptPush(this))
                                    {
                                        Debug.Log(hit.collider.name);
                                        grass.Push(this);
                                        yield return StartCoroutine(MoveCoroutine(false, moveDirect));
                                    }
                                    else
                                    {
                                        yield return null;
                                    }
                                }
                                else
                                {
                                    yield return StartCoroutine(MoveCoroutine(false, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                                }
                            }
                            else if (hit.collider && hit.collider.tag == "NPC")
                            {
                                NonPlayerCharacter npc = hit.collider.GetComponent<NonPlayerCharacter>();
                                // A following NPC in the way is flagged as pushed by the player;
                                // this member does not step on this pass.
                                if (npc && npc.followCor != null)
                                {
                                    npc.PushByPlayer = true;
                                }
                            }
                            #endregion

                            #region 얼음타일이랑 충돌처리
                            else if (hit.collider && hit.collider.tag == "ICE")
                            {
                                if (!isFlight)
                                {
                                    IceTile iceTile = hit.collider.GetComponent<IceTile>();
                                    if (iceTile)
                                    {
                                        // Same slide handling as on the own cell, but a refused
                                        // slide plays Slip and each arrival plays Stop, with
                                        // pauses of 0.1 s.
                                        Vector3 tilePos = iceTile.AttemptMove(this, moveDirect);
                                        if (tilePos != Vector3.zero)
                                        {
                                            GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
                                            Debug.Log(transform.position - tilePos);
                                            yield return StartCoroutine(MoveCoroutine(false, tilePos - transform.position));
                                            if (pushedPlayer && pushedPlayer.isIntoWater)
                                            {
                                                myAnimator.SetTrigger("Stop");
                                                yield return new WaitForSeconds(0.1f);
                                                
                                                break;
                                            }
                                            else if(isIntoWater)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                myAnimator.SetTrigger("Stop");
                                                yield return new WaitForSeconds(0.1f);
                                                GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            myAnimator.SetTrigger("Slip");
                                            yield return new WaitForSeconds(0.1f);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        yield return StartCoroutine(MoveCoroutine(false, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                                    }
                                }
                            }
                            #endregion
                            #region 벽 너머가 깨지는 벽일 때 (내가 허공에 있는 비행상태)
                            else if (hit.collider && isFlight && hit.collider.tag == "BREAKABLE") // 비행중이면 부서질 수 있는 걸 체크하지 않음 이라는 전제 깔려있음
                            {
                                // When flying, a breakable wall ahead is crossed like open space.
                                yield return StartCoroutine(MoveCoroutine(false, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                            }
                            #endregion

                            // 플레이어끼리 부딪혔을 때 이 부분에 걸림. 다른 애가 밀리는 처리인데, 여태까지 이 부분에 걸리는 경우를 밀 떄밖에 없으므로 여따 둠

                            #region 플레이어끼리 부딪혔을 때
                            else if (hit.collider && hit.collider.tag == "Player")
                            {
                                // Another player ahead whom this member leads is sent to the cell
                                // behind (position minus move direction) if it is idle, and this
                                // member steps into its cell.
                                CharacterObject otherPlayerObj = GameManager.instance.CharacterCache[hit.collider.name];
                                if (otherPlayerObj && PlayControllManager.instance.GetMyGroupLeader(otherPlayerObj as PlayerCharacter) == this)
                                {
                                    Debug.Log("Other Overlaped Player ");
                                    if (otherPlayerObj.gtdCor == null)
                                    {
                                        otherPlayerObj.gtdCor = StartCoroutine(otherPlayerObj.GoToDestination(this.transform.position - GetMoveDirect(), false));
                                    }
                                    yield return StartCoroutine(MoveCoroutine(false, moveDirect));
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            // Nothing ahead: the only call here that passes true to MoveCoroutine.
                            yield return StartCoroutine(MoveCoroutine(true, moveDirect)); // 0.1초마다 해당 코루틴을 매번 호출, 범위(옛날 규격), 벽(new), 직진으로 이동 및 체크사항
                        }
                    }

                }
                else
                {
                    // Turning in place waits 0.025 s while walking and 0.0125 s while running,
                    // plus turnWaitTime when both keyboard axes are near zero. The loop then ends,
                    // and the next call finds the facing matching and steps.
                    myAnimator.SetBool("Walk", false);

                    if (!applyRunFlag)
                        yield return new WaitForSeconds(0.0125f);

                    yield return new WaitForSeconds(0.0125f);
                    if (Mathf.Abs(Input.GetAxisRaw("Horizontal")) <= 0.5f && Mathf.Abs(Input.GetAxisRaw("Vertical")) <= 0.5f)
                    {
                        yield return new WaitForSeconds(turnWaitTime); // 0.1초마다 체크, 이전에 누른 방향과 방향이 다르고, 대각선 입력이 없다고 판단된 후 방향설정
                    }

                    Debug.Log("TURN TTTTTT");
                    TurnToDirection(moveDirect);
                    if (walkSound != null && walkSound.audio.IsPlaying)
                    {
                        walkSound.audio.FadeOutSeconds = 0.2f;
                        walkSound.audio.Stop();
                    }
                    break;
                }
            }
        }
        // Whatever ended the loop, push and walk animation are cleared and the handle is released
        // for Update.
        myAnimator.SetBool("Push", false);
        myAnimator.SetBool("Walk", false);

        moveCor = null;
    }

    /// <summary>
    /// Hands the next member its target after each step: NextPlayer gets the first entry of
    /// prevPath, or the zero vector if prevPath is empty. Its run flags depend on its distance to
    /// that target: at 2.7 units it runs, at 4 it also super-runs if idle, and under 2 it copies
    /// this member's flags. Nothing happens while this member or the next one is on ice.
    /// </summary>
    public IEnumerator LeadCor()
    {
        if (isOnIce)
            yield break;

        PlayerCharacter next = PlayControllManager.instance.NextPlayer(this);
        Vector3 targetPos = Vector3.zero;
        int i = 0;
        if (next && !next.isOnIce)
        {
            if (i < prevPath.Count)
            {
                targetPos = prevPath[i++];
            }

            // Vector2.Distance drops z, so a member at another height is measured by x and y
            // alone.
            float distance = Vector2.Distance(targetPos, next.transform.position);
            if (distance >= 2f && distance < 3.5f)
            {
                next.applyRunFlag = true;
                if (!next.isWalk)
                    next.applySuperRunFlag = false;
            }
            else if (distance >= 3.5f)
            {
                next.applyRunFlag = true;
                if (!next.isWalk)
                    next.applySuperRunFlag = true;
            }
            else
            {
                next.applyRunFlag = this.applyRunFlag;
                if (!next.isWalk)
                    next.applySuperRunFlag = this.applySuperRunFlag;
            }
            // SetNextPos raises newPathFlag, which wakes the next member's FallowCoroutine.
            next.SetNextPos(targetPos, this);
        }
    }

    /// <summary>
    /// Stores the next target and who gave it; a null caller only stores, without raising
    /// newPathFlag.
    /// </summary>
    public void SetNextPos(Vector3 next, PlayerCharacter caller)
    {
        nextPos = next;
        prevCaller = caller;
        if (caller != null)
        {
            newPathFlag = true;
        }
    }

    // 플레이어가 아닐 때 따라가기 옛 버전
    private IEnumerator FallowCoroutine()
    {
        // Loop for a member not in control. It waits for newPathFlag, rebuilds followPath from
        // nextPos and walks it with GoToDestination, retrying blocked legs each frame and routing
        // through a stair when the target lies at another height. It exits when this member takes
        // control, when selectMeFlag is set, or when the last caller is in its group, and Update
        // starts it again while the member is still not in control.
        yield return null;
        while (true)
        {
            if (PlayControllManager.instance.PlayerNumber != MyPlayerNumber) // 플레이어 나의 차례가 아님
            {
                // A caller that shares this member's group ends the loop, leaving Update to start
                // a fresh one.
                if (prevCaller != null && PlayControllManager.instance.GetMyGroup(this).Contains(prevCaller))
                {
                    prevCaller = null;
                    break;
                }
                else
                {
                    if (!newPathFlag)
                    {
                        yield return new WaitUntil(() =>
                        {
                            return newPathFlag || selectMeFlag;
                        });
                    }
                    // 새 인풋 값이 성립했음.
                    if(selectMeFlag) // 그 사이에 파티에 합류가 되었을 때
                    {
                        break;
                    }
                    else
                    {
                        // The flag is consumed before walking, so a new target given during the
                        // walk sets it again and cuts the walk off after the current leg.
                        newPathFlag = false; // 일단 넣어놨으니까
                        // 길찾기 리셋함
                        followPath.Clear();
                        followPath.Add(nextPos);
                        CantMovePos.Clear();

                        for (int i = 0; i < followPath.Count && !selectMeFlag; i++)
                        {
                            // A GoToDestination already running, such as one started by
                            // CheckOverlapPlayer, keeps the same index for the next frame.
                            if (gtdCor == null)
                            {
                                yield return gtdCor = StartCoroutine(GoToDestination(followPath[i], false));
                                // mvResult is the outcome of that leg. SUCCESS or FAR moves on to
                                // the next target; BLOCK and DONTUSE retry the same index a frame
                                // later, because continue still runs the loop's i++ after i--.
                                switch (mvResult)
                                {
                                    case MoveError.SUCCESS:
                                        break;
                                    case MoveError.FAR:
                                        break;
                                    case MoveError.BLOCK:
                                        myAnimator.SetBool("Walk", false);
                                        i--;
                                        yield return null;
                                        Debug.Log(gameObject.name + " cant go ");
                                        continue;
                                    case MoveError.DONTUSE:
                                        myAnimator.SetBool("Walk", false);
                                        i--;
                                        yield return null;
                                        continue;
                                    // Target at a different height: the candidate stairs are those
                                    // whose collider centre shares this member's z and that lie
                                    // within 10 units of both the target and the member.
                                    case MoveError.DEFFENTHEIGHT:
                                        yield return null;
                                        StairObject[] stairs = FindObjectsOfType<StairObject>();
                                        StairObject goodStair = null;
                                        var stairScores = new Dictionary<StairObject, int>();
                                        float lowestScore = int.MaxValue;
                                        foreach (StairObject st in stairs)
                                        {
                                            var col = st.GetComponent<BoxCollider>();
                                            if (col)
                                            {
                                                var stairPos = st.transform.position + col.center;
                                                if (this.transform.position.z == stairPos.z && Vector3.Distance(st.transform.position, followPath[i]) <= 10f && Vector3.Distance(st.transform.position, this.transform.position) <= 10f)
                                                {
                                                    // The target is truncated toward zero on x and y, so
                                                    // (2.7, -1.3, 0) becomes (2, -1, 0), to key the
                                                    // stair's info table.
                                                    Vector3 reCalcPos = new Vector3((int)followPath[i].x, (int)followPath[i].y, followPath[i].z);
                                                    if (st.info.ContainsKey(reCalcPos))
                                                    {
                                                        // The score is the stair's info value plus the
                                                        // length of a path to its centre. With no path, a
                                                        // stair within 2 units gets one extra point and a
                                                        // farther one is dropped. A stair valued 3 with a
                                                        // 5-step path scores 8 and loses to one valued 2
                                                        // lying 1.5 units away, which scores 3.
                                                        stairScores.Add(st, st.info[reCalcPos]);
                                                        CantMovePos.Clear();
                                                        List<Vector3> path = FindShortestPath(this.transform.position, stairPos, LengthLongestPath);
                                                        if (path != null)
                                                        {
                                                            stairScores[st] += path.Count;
                                                        }
                                                        else
                                                        {
                                                            if(Vector2.Distance(this.transform.position, stairPos) <= 2)
                                                            {
                                                                stairScores[st] += 1;
                                                            }
                                                            else
                                                            {
                                                                stairScores.Remove(st);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        foreach (var stairScore in stairScores)
                                        {
                                            if (stairScore.Value < lowestScore)
                                            {
                                                goodStair = stairScore.Key;
                                                lowestScore = stairScore.Value;
                                            }
                                        }
                                        // The winning stair centre is inserted before the current
                                        // target unless it is already in the path, and i--
                                        // followed by the loop's i++ lands on it next. Without a
                                        // winner the target is skipped.
                                        if (goodStair != null && !followPath.Contains(goodStair.transform.position + goodStair.GetComponent<BoxCollider>().center))
                                        {
                                            Debug.Log("ADD " + goodStair + " :: " + (goodStair.transform.position + goodStair.GetComponent<BoxCollider>().center));
                                            followPath.Insert(i, goodStair.transform.position + goodStair.GetComponent<BoxCollider>().center);
                                            i--;
                                        }
                                        break;
                                }
                                // A new target arriving during the leg abandons this path, and the
                                // outer loop rebuilds it.
                                if (newPathFlag)
                                    break;
                                baseCollider.enabled = true;
                            }
                            else
                            {
                                i--;
                                yield return null;
                            }
                        }
                    }
                }
            }
            else
            {
                break;
            }
        }
        followCor = null;
    }
    #endregion

    #region 플레이어 교체
    /// <summary>
    /// Handler for every switch. It stops the button coroutines, then either resets this member to
    /// follower state or makes it the selected member, with pointer, ability icons and
    /// currentPlayer set.
    /// </summary>
    private void ChangePlayer()
    {
        if (pressACor != null)
            StopCoroutine(pressACor);
        if (pressBCor != null)
            StopCoroutine(pressBCor);
        if (pressXCor != null)
            StopCoroutine(pressXCor);
        if (pressYCor != null)
            StopCoroutine(pressYCor);

        pressACor = null;
        pressBCor = null;
        pressXCor = null;
        pressYCor = null;
        talkFlag = false;

        CantMovePos.Clear();
        if (PlayControllManager.instance.PlayerNumber != MyPlayerNumber) // 아무일 없을 때
        {
            if (PlayControllManager.instance.firendObjInfo.ContainsKey(this.name))
            {
                // Only the member that was selected plays Changed and stops its merge animation.
                if (PointAC && selectMeFlag)
                {
                    if(mergeEffCor != null)
                    {
                        StopCoroutine(mergeEffCor);
                        mergeEffCor = null;
                    }
                    PointAC.SetTrigger("Changed");
                }
                if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1)
                    PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(false);
                if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2)
                    PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(false);
                // prevPressRudder is cleared so the next diagonal starts fresh, and newPathFlag is
                // cleared so FallowCoroutine waits for a target given after the switch.
                prevPressRudder = Vector2.zero;
                newPathFlag = false;
                selectMeFlag = false;
            }
            WhenChangeOtherPlayer();
        }
        else // 플레이어 바꼈을 때
        {
            if (PointAC)
            {
                // Select plays only when this member was not already selected.
                if (!selectMeFlag)
                    PointAC.SetTrigger("Select");
                currentPointTime = Time.time;
                StartCoroutine(PointCor());
            }
            // selectMeFlag makes the first PlayerMoveCoroutine after selection only wait.
            selectMeFlag = true;
            newPathFlag = true;
            if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1)
                PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(true);
            // For BaramilCharacter the second icon replaces the first while flying.
            if (this is BaramilCharacter)
            {
                if (isFlight)
                {
                    if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1)
                        PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(false);
                    if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2)
                        PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(true);
                }
                else
                {
                    if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1)
                        PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(true);
                    if (PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2)
                        PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(false);
                }
            }
            PlayControllManager.instance.currentPlayer = this;
            isAbility1 = false; isAbility2 = false;
        }
    }

    /// <summary>
    /// Hook run when another member takes control; empty here so derived characters can fill it.
    /// </summary>
    protected virtual void WhenChangeOtherPlayer()
    {

    }
    /// <summary>
    /// Any input restarts the idle timer and hides the pointer.
    /// </summary>
    private void controlled()
    {
        currentPointTime = Time.time;
        isPoint = false;
    }
    /// <summary>
    /// Polls every 0.1 s while this member is in control. Moving, a control block or an event
    /// resets the timer, and idle time over pointTime shows the pointer. With the default 3 s and
    /// last input at t = 20, the pointer shows at the first poll after t = 23 and the timer
    /// restarts.
    /// </summary>
    private IEnumerator PointCor()
    {
        while (PlayControllManager.instance.PlayerNumber == MyPlayerNumber)
        {
            yield return new WaitForSeconds(0.1f);
            if (PlayControllManager.instance.PlayerNumber != MyPlayerNumber || moveCor != null || GameManager.instance.GetCRTLBlockFlag() || GameManager.instance.GetEVTFlag())
            {
                controlled();
            }
            else if (Time.time > currentPointTime + pointTime)
            {
                currentPointTime = Time.time;
                isPoint = true;
            }
        }
    }

    #endregion

    #region 움직임 중에 나오는 함수들
    /// <summary>
    /// No extra work at the start of a step.
    /// </summary>
    protected override IEnumerator WhenStartOfMoveCor(Vector3 direct)
    {
        yield break;
    }
    /// <summary>
    /// At the end of each step the base collider is recentred and the blocking collider is turned
    /// off. A player left on this cell is then moved aside, and the next member is given its
    /// target.
    /// </summary>
    protected override IEnumerator WhenEndOfMoveCor()
    {
        baseCollider.center = Vector3.zero;
        blockCollider.enabled = false;
        StartCoroutine(CheckOverlapPlayer());
        StartCoroutine(LeadCor());
        yield break;
    }

    /// <summary>
    /// While running, the same recentring already happens halfway through the step.
    /// </summary>
    protected override IEnumerator WhenHalfMoveCor()
    {
        if (applyRunFlag)
        {
            baseCollider.center = Vector3.zero;
            blockCollider.enabled = false;
        }
        yield break;
    }
    /// <summary>
    /// A backward step only checks for an overlapping player.
    /// </summary>
    protected override IEnumerator WhenMoveBackCor()
    {
        StartCoroutine(CheckOverlapPlayer());
        yield break;
    }

    // 바뀌고있는 플레이어가 남겨진 플레이어들한테 다가갈것임.
    private IEnumerator CheckOverlapPlayer()
    {
        // A player whose collider sits exactly on this cell is sent to the cell behind (position
        // minus move direction), if it is not already walking somewhere. The exact position check
        // ignores players that are only passing through.
        Debug.Log("Check Overlap Player");
        RaycastHit hit = CheckCollider(this.transform.position + Vector3.forward, Vector3.back, playerMoveCheckLM);
        if (hit.collider && hit.collider.tag == "Player" && hit.collider.transform.position == transform.position) // 지나가는 중인 플레이어는 빼고
        {
            CharacterObject playerObj = GameManager.instance.CharacterCache[hit.collider.name];
            if (playerObj)
            {
                Debug.LogError(hit.collider + " Hit!!! ");
                if (playerObj.gtdCor == null)
                {
                    playerObj.gtdCor = StartCoroutine(playerObj.GoToDestination(this.transform.position - GetMoveDirect(), true));
                }
            }
        }
        yield break;
    }
    #endregion

    #region 교육용 코드
    /// <summary>
    /// Calls Hit once for each step from i up to zero, so only a negative argument has an effect:
    /// -3 gives three calls, and 0 or a positive value gives none.
    /// </summary>
    public void BeAttack(int i)
    {
        for (; i < 0; i++)
            PlayControllManager.instance.Hit();
    }

    /// <summary>
    /// Stores the flag and mirrors it on this member's key UI; Start calls it once with the
    /// inspector value.
    /// </summary>
    public void SetKey(bool set)
    {
        haveKey = set;
        PlayControllManager.instance.SetKeyUI(this, set);
    }

    /// <summary>
    /// Boss key counterpart of SetKey.
    /// </summary>
    public void SetBossKey(bool set)
    {
        haveBossKey = set;
        PlayControllManager.instance.SetBossKeyUI(this, set);
    }

    public bool GetKey()
    {
        return haveKey;
    }

    public bool GetBossKey()
    {
        return haveBossKey;
    }
    #endregion

    #region 객체 밀기
    // 캐릭터객체가 움직이는 도중에 벽/객체 충돌체크
    protected override void CheckTileWhenMove(Vector3 direct, float _speed)
    {
        // During a step with checkIceFlag set, the first player or box on ice found ahead is
        // pushed. The base collider is shifted back by the facing, and once that shift rounds to a
        // full unit the pushed object is sent on for the distance still to go. currentWalkCount
        // jumps by 24.
        if (checkIceFlag)
        {
            RaycastHit hit = CheckCollider(this.transform.position + Vector3.forward, Vector3.back, checkIceTile);

            #region 얼음판끼리 밀기 처리
            // pushedPlayer stays set after the first contact, so this probe stops once a player
            // has been pushed.
            if (pushedPlayer == null)
            {
                if (isOnIce)
                {
                    // The probe reaches 0.5 along the facing while on ice and 0.25 otherwise, on
                    // the PlayerBlock layer only.
                    hit = CheckCollider(this.transform.position, new Vector3(myAnimator.GetFloat("DirX") * 0.5f, myAnimator.GetFloat("DirY") * 0.5f), 1 << LayerMask.NameToLayer("PlayerBlock"));
                }
                else
                {
                    hit = CheckCollider(this.transform.position, new Vector3(myAnimator.GetFloat("DirX") * 0.25f, myAnimator.GetFloat("DirY") * 0.25f), 1 << LayerMask.NameToLayer("PlayerBlock"));
                }
                if (hit.collider != null)
                {
                    PlayerCharacter p = hit.collider.GetComponentInParent<PlayerCharacter>();
                    if (p && p.isOnIce)
                    {
                        baseCollider.center -= new Vector3(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
                        if (Mathf.Abs(Mathf.Round(baseCollider.center.x)) >= 1 || Mathf.Abs(Mathf.Round(baseCollider.center.y)) >= 1)
                        {
                            // The remaining distance is ceil(goalWalkCnt / 24 - currentWalkCount /
                            // 24 - 1), scaled along the facing. With goalWalkCnt 96 and
                            // currentWalkCount 30 it is ceil(4 - 1.25 - 1) = 2.
                            Vector3 toDirect = GetCurretDirect() * Mathf.Ceil((float)goalWalkCnt / 24 - (float)currentWalkCount / 24 - 1);
                            StartCoroutine(p.PushedCoroutine(isPused, toDirect));
                        }
                        currentWalkCount += 24;
                        pushedPlayer = p;
                    }
                }
            }

            // A box is pushed only when both the box and this member are on ice; the probe uses
            // half the facing on the Default layer.
            if (pushedBox == null)
            {
                hit = CheckCollider(this.transform.position, new Vector3(myAnimator.GetFloat("DirX") / 2f, myAnimator.GetFloat("DirY") / 2f), 1 << LayerMask.NameToLayer("Default"));
                if (hit.collider != null)
                {
                    BoxObject box = hit.collider.GetComponentInParent<BoxObject>();
                    if (box && box.isOnIce && isOnIce)
                    {
                        baseCollider.center -= new Vector3(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
                        if (Mathf.Abs(Mathf.Round(baseCollider.center.x)) >= 1 || Mathf.Abs(Mathf.Round(baseCollider.center.y)) >= 1)
                        {
                            // Same remaining distance as for players, applied per axis by the sign
                            // of the collider centre offset: -1, 0 or 1.
                            StartCoroutine(box.MoveCoroutine(this, new Vector3((baseCollider.center.x == 0 ? 0 : (baseCollider.center.x > 0 ? 1 : -1)) * Mathf.Ceil((float)goalWalkCnt / 24 - (float)currentWalkCount / 24 - 1), (baseCollider.center.y == 0 ? 0 : (baseCollider.center.y > 0 ? 1 : -1)) * Mathf.Ceil((float)goalWalkCnt / 24 - (float)currentWalkCount / 24 - 1)), _speed));
                        }
                        pushedBox = box;
                        currentWalkCount += 24;
                    }
                }
            }
            #endregion
        }
    }
    /// <summary>
    /// Nothing is checked on arrival.
    /// </summary>
    protected override void CheckTileWhenArrive(Vector3 direct)
    {
    }
    #endregion

    #region 풀숲과 겹쳤을 때
    /// <summary>
    /// Tells whether this member can step aside in direction. A free cell gives true, a BoxObject
    /// answers through its AttemptPush, and any other collider gives false.
    /// </summary>
    public bool AttempAvoid(Vector3 direction)
    {
        RaycastHit hit = CheckCollider(transform.position, direction, lmAll);
        if (hit.collider)
        {
            var box = hit.collider.GetComponent<BoxObject>();
            if (box)
            {
                return box.AttemptPush(direction);
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Steps aside: a pushable box in the way is pushed first, then the member turns, plays Avoid
    /// and moves by direction. The final SetBool call also clears isWalk through its assignment.
    /// </summary>
    public IEnumerator AvoidCor(Vector3 direction)
    {
        RaycastHit hit = CheckCollider(transform.position, direction, lmAll);
        if (hit.collider)
        {
            var box = hit.collider.GetComponent<BoxObject>();
            if (box && box.AttemptPush(direction))
            {
                box.Push(this, direction);
            }
        }
        TurnToDirection(direction);
        myAnimator.SetTrigger("Avoid");
        yield return StartCoroutine(MoveCoroutine(false, direction));
        myAnimator.SetBool("Walk", isWalk = false);
    }
    #endregion
}
