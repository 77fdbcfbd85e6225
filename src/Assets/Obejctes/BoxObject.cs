/*
 * A pushable grid box. A push attempt raycasts the cell ahead and may get a redirected step from a
 * stair, stored in GoUpStairVec. The push then plays a sound and runs MoveCoroutine, which slides
 * the box one cell in small sub-steps, probes ice, water and sound tiles beneath it, and sets the
 * incline flags that Update forwards to the Animator. Breaking or falling into water ends in an
 * animation event that starts Init. Init respawns the box at its start cell, moves any character
 * standing there to a free neighbour, and then restores movement. The attempt must precede the
 * move, since GoUpStairVec carries the stair result between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxObject : FieldObject
{
    /// <summary>
    /// Recorded once in Start and used by Init as the respawn cell and as the cell checked for
    /// characters to displace.
    /// </summary>
    Vector3 StartPos;

    [HideInInspector] public bool isOnIce;
    [HideInInspector] public bool isIntoWater;

    public string pushSound;
    
    public bool prevLeftInclined = false;
    public bool prevRightInclined = false;

    /// <summary>
    /// The four cells around StartPos, filled in Start. Init tries them in this order (up, down,
    /// left, right) as places to send a character found on the respawn cell.
    /// </summary>
    List<Vector3> movePosition = new List<Vector3>();

    /// <summary>
    /// A sub-step counter threshold for MoveCoroutine. With speed 0.05, walkCount is 20, so stair
    /// probing runs only on iterations whose count has passed 15.
    /// </summary>
    int checkStairDistance = 15;

    /// <summary>
    /// Set by AttemptPush when the cell ahead holds a stair that accepts the move. A nonzero value
    /// replaces the push direction in the next MoveCoroutine, which clears it at once.
    /// </summary>
    Vector3 GoUpStairVec = new Vector3();
    protected override void Start()
    {
        StartPos = transform.position;
        //이동 포지션 저장
        movePosition.Add(StartPos + Vector3.up);
        movePosition.Add(StartPos + Vector3.down);
        movePosition.Add(StartPos + Vector3.left);
        movePosition.Add(StartPos + Vector3.right);

        type = ItemType.Box;//상자는 타입을 box로함
        base.Start();

        //이동 가능한 경우 이동 블록용 콜라이더가 없으면 생성
        if(MoveCapability && blockCollider == null)
        {
            // A one-unit trigger, disabled while idle. MoveCoroutine enables it and keeps it on
            // the cell being left while the box slides.
            blockCollider = gameObject.AddComponent<BoxCollider>(); //스탠바이상태에 콜라이더 생성
            blockCollider.size = Vector3.one;
            blockCollider.center = Vector3.zero;
            blockCollider.enabled = false;
            blockCollider.isTrigger = true;
        }
        mySpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        if(mySpriteRenderer)
        {
            isLeftInclined = false;
            isRightInclined = false;
        }

        // A box already flagged as in water at start is taken out of play. The component is
        // disabled so Update stops, the base collider is turned off, and the layer is set to
        // Ignore Raycast so the raycast checks skip it. The fall animation is then played.
        if(isIntoWater)
        {
            this.enabled = false;
            baseCollider.enabled = false;
            this.enabled = false;
            gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            if (ani)
            {
                ani.SetTrigger("Fall Water");
            }
        }

        
    }

    public override bool AttemptPush(CharacterObject character)
    {
        if(character == null)
            return false;
   
        // Recorded before the check, so it holds the last character that tried to push, even when
        // the push is refused.
        lastPushChar = character;
        if (AttemptPush(character.GetMoveDirect()))
        {
            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Refuses when the box cannot move or is already in use or moving. Returns true when nothing
    /// on moveLm lies ahead. It also returns true when the hit is a StairObject whose AttempMove
    /// gives a nonzero vector, kept in GoUpStairVec for the coming move. Any other hit returns
    /// false.
    /// </summary>
    public virtual bool AttemptPush(Vector3 moveDirect)
    {
        if (MoveCapability)
        {

            if (isUsing || isPushing) return false;

            if (MoveCapability)
            {
                RaycastHit hit = CheckCollider(transform.position, moveDirect, moveLm);
                if (hit.collider == null)
                {
                    return true;
                }

                StairObject stair = hit.collider.GetComponent<StairObject>();
                if (stair != null)
                {
                    GoUpStairVec = stair.AttempMove(this, moveDirect);
                    if (GoUpStairVec != Vector3.zero)
                    {
                        return true;
                    }
                    return false;
                }
            }

        }
        return false;
    }


    public override bool Push(PlayerCharacter character)
    {
        // Plays the push sound only when the box can move, then defers to the base push; an
        // immovable box returns false silently.
        if (MoveCapability)
        {
            SoundManager.instance.PlaySound(pushSound, transform.position);
            base.Push(character);
            return true;
        }
        return false;
    }
    public virtual void Push(PlayerCharacter character, Vector3 pushDirect)
    {
        if (MoveCapability)
        {
            SoundManager.instance.PlaySound(pushSound, transform.position);
            if (MoveCapability)
            {
                // The character is used for its speed here, so this overload needs a non-null
                // character.
                StartCoroutine(MoveCoroutine(character, pushDirect, character.GetSpeed()));
            }
            return;
        }
    }

    /// <summary>
    /// 3d용 이동코루틴 - 기물 이동처리시 직선으로만 이동 가능하게 처리함
    /// </summary>
    /// <param name="_char">미는 캐릭터</param>
    /// <param name="direct">민 방향</param>
    /// <param name="speed">이동 속도</param>
    /// <returns></returns>
    public override IEnumerator MoveCoroutine(CharacterObject _char, Vector3 direct, float speed)
    {
        // The previous direction is kept so the incline block below can decide whether to wait
        // before clearing isNextinclined.
        Vector3 prevMoveDirect = lastMoveDirect;
        lastMoveDirect = direct;
        isPushing = true;
        if(GoUpStairVec != Vector3.zero)
        {
            direct = GoUpStairVec;
        }
        GoUpStairVec = Vector3.zero;

        // The target is fixed from the rounded direction before stepping, so the final placement
        // lands on an exact cell even if the sub-steps fall short. Example: direct (1,0,0.4) gives
        // dest one unit right.
        Vector3 dest = transform.position + new Vector3(Mathf.Round(direct.x), Mathf.Round(direct.y), Mathf.Round(direct.z));

        _speed = speed;

        float currentWalkCount = 1;
        // The truncated step count. Speed 0.1 gives 10; the loop starts at 1 and runs while the
        // count is below 10, so 9 steps of 0.1 are made and the final assignment to dest covers
        // the last 0.1. Speed 0.3 truncates to 3.
        int walkCount = (int)(1 / _speed);
        Debug.Log(walkCount);

        //이동시 내부로 이동하는 거 처리 방식
        blockCollider.center = Vector3.zero;
        // The block collider starts on the origin cell and the base collider on the destination.
        // The loop subtracts from both centres exactly what it moves the transform, so both stay
        // fixed in the world while the sprite slides.
        blockCollider.enabled = true;
        baseCollider.center = direct;

        //다음에 계단 경사 체크함.
        if (direct.z < 0)
        {
            // A negative z step sets isNextinclined after a short wait. A flat step clears it,
            // waiting longer only when the previous direction shares an x or y value. Any other
            // step clears it at once.
            yield return new WaitForSeconds(0.0555548f);
            isNextinclined = true;
        }
        else
        {
            if(direct.z == 0 && isNextinclined)
            {
                if(prevMoveDirect.x == direct.x || prevMoveDirect.y == direct.y)
                {
                    yield return new WaitForSeconds(0.1805531f);
                    isNextinclined = false;
                }
                else
                {
                    isNextinclined = false;
                }
            }
            else
            {
                isNextinclined = false;
            }
        }

        // The sign of x together with z picks the incline: z<0 with x>0 leans left and z<0 with
        // x<0 leans right, while z>0 mirrors this. Steps with no x part or no z part leave both
        // flags unchanged.
        if(direct.z < 0)
        {
            if (direct.x > 0)
            {
                isLeftInclined = true;
                isRightInclined = false;
                if(ani)
                {
                    ani.SetBool("Move",true);
                }
            }
            else if (direct.x < 0)
            {
                isLeftInclined = false;
                isRightInclined = true;
                if (ani)
                {
                    ani.SetBool("Move", true);
                }
            }
            
        }
        else if(direct.z > 0)
        {
            if (direct.x > 0)
            {
                isLeftInclined = false;
                isRightInclined = true;
                if (ani)
                {
                    ani.SetBool("Move", true);
                }
            }
            else if (direct.x < 0)
            {
                isLeftInclined = true;
                isRightInclined = false;
                if (ani)
                {
                    ani.SetBool("Move", true);
                }
            }
        }

        

        // Each iteration waits a short fixed time, then advances one sub-step.
        while (currentWalkCount < walkCount)
        {
            yield return new WaitForSeconds(0.0138887f);

            blockCollider.center -= direct * _speed;
            baseCollider.center -= direct * _speed;
            transform.Translate(direct.x * _speed, direct.y * _speed, direct.z * _speed);
            currentWalkCount++;
            //한번 더 이동.
            if(direct.z > 0)
            {
                // Rising steps take a second sub-step per iteration, so they finish in about half
                // the iterations.
                blockCollider.center -= direct * _speed;
                baseCollider.center -= direct * _speed;
                transform.Translate(direct.x * _speed, direct.y * _speed, direct.z * _speed);
                currentWalkCount++;
            }

            // After the threshold, a stair directly ahead stops the Move animation. The incline is
            // then set from the x sign and whether the stair goes down.
            if (currentWalkCount > checkStairDistance)
            {
                RaycastHit hit = CheckCollider(transform.position, direct, 1 << LayerMask.NameToLayer("Stair"));
                if (hit.collider != null)
                {
                    StairObject stairHit = hit.collider.gameObject.GetComponent<StairObject>();
                    if (stairHit)
                    {
                        if (ani)
                        {
                            ani.SetBool("Move", false);
                        }
                        if (direct.x > 0)
                        {
                            if (!stairHit.isDown)
                            {
                                isLeftInclined = true;
                                isRightInclined = false;
                            }
                            else
                            {
                                isLeftInclined = false;
                                isRightInclined = true;
                            }
                        }
                        else if (direct.x < 0)
                        {
                            if (!stairHit.isDown)
                            {
                                isLeftInclined = false;
                                isRightInclined = true;
                            }
                            else
                            {
                                isLeftInclined = true;
                                isRightInclined = false;
                            }
                        }
                    }
                }


            }

            // When the pusher is a player on ice, two more sub-steps are added per iteration. The
            // forced follow-up move passes a null character and skips this.
            if (_char && _char is PlayerCharacter && (_char as PlayerCharacter).isOnIce)
            {
                blockCollider.center -= direct * _speed;
                baseCollider.center -= direct * _speed;
                transform.Translate(direct.x * _speed, direct.y * _speed, direct.z * _speed);
                currentWalkCount++;
                blockCollider.center -= direct * _speed;
                baseCollider.center -= direct * _speed;
                transform.Translate(direct.x * _speed, direct.y * _speed, direct.z * _speed);
                currentWalkCount++;
            }

            // Probes the Ice layer at the box cell from one unit along +z. An enabled tile marks
            // the box on ice and cracks a CrackIceTile. This runs every iteration, so Crack can be
            // called several times in one move.
            RaycastHit IceHit = CheckCollider(transform.position + Vector3.forward, Vector3.back, 1 << LayerMask.NameToLayer("Ice"));
            if (IceHit.collider != null)
            {
                IceTile ice = IceHit.collider.GetComponent<IceTile>();
                if (ice && ice.enabled)
                {
                    isIntoWater = false;
                    isOnIce = true;
                    Debug.Log("on the CrackIceTile " + IceHit.collider.gameObject.name);
                    if (ice is CrackIceTile)
                    {
                        (ice as CrackIceTile).Crack(gameObject, direct);
                    }

                }
            }
            else
            {
                isOnIce = false;
            }

            // Water is checked after ice, so a cell with both ends with isIntoWater set. Fall is
            // called on every iteration in which an enabled water tile is found.
            RaycastHit WaterHit = CheckCollider(transform.position + Vector3.forward, Vector3.back, 1 << LayerMask.NameToLayer("Water"));
            if (WaterHit.collider != null)
            {
                WaterTile water = WaterHit.collider.GetComponent<WaterTile>();
                if (water&&water.enabled)
                {
                    isOnIce = false;
                    isIntoWater = true;
                    Debug.Log("on the CrackIceTile " + WaterHit.collider.gameObject.name);
                    water.Fall(gameObject, direct);
                }
            }
            else
            {
                isIntoWater = false;
            }

            // A SoundTile under the box is sounded on every iteration it is detected.
            RaycastHit SoundHit = CheckCollider(transform.position + Vector3.forward, Vector3.back, 1 << LayerMask.NameToLayer("SoundTile"));
            if (SoundHit.collider != null && SoundHit.collider.GetComponent<SoundTile>())
            {
                SoundHit.collider.GetComponent<SoundTile>().Sound(gameObject, direct);
            }
        }

        //이동 블록용 콜라이더 센터로 되돌리기
        baseCollider.center = Vector3.zero;
        blockCollider.center = Vector3.zero;

        //최종 위치로 배치
        transform.position = dest;
        
        // Set when a diagonal rising step has been finished here, so the ordinary cleanup below is
        // skipped.
        bool ForceState = false;
        // After a rise with an x part, a free side cell chains a flat x move at double speed with
        // no pusher, and isPushing stays true through it. Example: (1,0,1) with the cell to the
        // right clear moves one more unit right. A blocked side cell ends the move, leaning toward
        // the stair instead.
        if (direct.z > 0 && direct.x != 0)
        {
            RaycastHit forceHit = CheckCollider(transform.position, new Vector3(direct.x, 0, 0), moveLm);
            if (forceHit.collider == null)
            {
                isNextinclined = false;
                ForceState = true;
                StartCoroutine(MoveCoroutine(null, new Vector3(direct.x, 0, 0), _speed * 2));
            }
            else
            {
                ForceState = true;
                isPushing = false;
                if (direct.x > 0)
                {
                    isLeftInclined = false;
                    isRightInclined = true;
                }
                else
                {
                    isLeftInclined = true;
                    isRightInclined = false;
                }
            }
        }
        // An ordinary end releases isPushing. If no stair lies half a step ahead, a flat move sets
        // the incline from stairs directly right or left; the left check runs second, so it wins
        // when both hit. A non-flat move clears both flags.
        if (ForceState == false)
        {
            isPushing = false;
            RaycastHit forceHit = CheckCollider(transform.position, direct /2, 1 << LayerMask.NameToLayer("Stair"));
            if (forceHit.collider == null)
            {
                if(direct.z == 0)
                {
                    isLeftInclined = false;
                    isRightInclined = false;
                    forceHit = CheckCollider(transform.position, Vector3.right, 1 << LayerMask.NameToLayer("Stair"));
                    if(forceHit.collider != null)
                    {
                        isLeftInclined = true;
                        isRightInclined = false;
                    }
                    forceHit = CheckCollider(transform.position, Vector3.left, 1 << LayerMask.NameToLayer("Stair"));
                    if (forceHit.collider != null)
                    {
                        isLeftInclined = false;
                        isRightInclined = true;
                    }

                }
                else
                {
                    isLeftInclined = false;
                    isRightInclined = false;
                }
            }
        }
        if (ani)
        {
            ani.SetBool("Move", false);
        }
        // Rounds every axis to integers to remove drift left by float sub-steps.
        transform.position = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
    }

    protected override void Update()
    {
        if (mySpriteRenderer&&MoveCapability)
        {
            // Higher z sorts further back; for example z 3 gives sorting order -3.
            mySpriteRenderer.sortingOrder = -Mathf.RoundToInt(transform.position.z);
        }
        if (ani)
        {
            // Arrival fires on the frame a flag changes from true to false. The flags are then
            // copied to the Animator and remembered for the next frame.
            if(prevLeftInclined != isLeftInclined)
            {
                if(prevLeftInclined&&!isLeftInclined)
                {
                    ani.SetTrigger("Arrival");
                }
            }
            if(prevRightInclined != isRightInclined)
            {
                if(prevRightInclined&&!isRightInclined)
                {
                    ani.SetTrigger("Arrival");
                }
            }
            ani.SetBool("LeftInclined", isLeftInclined);
            ani.SetBool("RightInclined", isRightInclined);

            prevLeftInclined = isLeftInclined;
            prevRightInclined = isRightInclined;
        }
        
    }
    /// <summary>
    /// Moves the sprite behind the scene, drops both colliders and starts the respawn. InitFlag
    /// keeps a second event from starting another.
    /// </summary>
    public void WhenBreakByAniEvent()
    {
        mySpriteRenderer.sortingLayerName = "Background";
        Debug.Log("Break");
        baseCollider.enabled = false;
        blockCollider.enabled = false;
        if(!InitFlag)
        {
            StartCoroutine(Init());
        }
    }

    public void WhenFallDownAniEvent()
    {
        Debug.Log("Fall Down");
        baseCollider.enabled = false;
        blockCollider.enabled = false;
        if(!InitFlag)
        {
            StartCoroutine(Init());
        }
    }

    bool InitFlag = false;
    /// <summary>
    /// Waits two seconds, then puts the box back at StartPos with MoveCapability off. For one
    /// second, every 0.1 s, it linecasts the start cell on PlayerBlock. Each character found there
    /// is handled once: it is stopped, placed on the cell, reset, tumbled, and walked to the first
    /// movePosition cell that is empty on moveLm or holds only itself.
    /// </summary>
    IEnumerator Init()
    {
        InitFlag = true;
        yield return new WaitForSeconds(2);
        transform.position = StartPos;
        mySpriteRenderer.sortingLayerName = "Default";
        mySpriteRenderer.enabled = false;
        MoveCapability = false;
        baseCollider.enabled = true;
        blockCollider.enabled = false;
        if(ani)
        {
            ani.SetTrigger("Respawn");
        }
        mySpriteRenderer.enabled = true;


        float enableTroughTime = Time.time;
        List<CharacterObject> players = new List<CharacterObject>();
        while(Time.time < (enableTroughTime + 1))
        {
            Physics.Linecast(StartPos + Vector3.forward, StartPos, out RaycastHit prevPlHit, 1 << LayerMask.NameToLayer("PlayerBlock"));
            Debug.DrawLine(StartPos + Vector3.forward, StartPos,Color.cyan,1.0f);
            if (prevPlHit.collider)
            {
                Debug.Log(prevPlHit.collider.transform.root.name + prevPlHit.collider);
                CharacterObject player = prevPlHit.collider.GetComponentInParent<CharacterObject>();
                if (player && !players.Contains(player))
                {
                    //이동처리
                    player.StopAllCoroutines();
                    player.transform.position = StartPos;
                    yield return new WaitForFixedUpdate();

                    //초기화 처리
                    (player as PlayerCharacter).Init();
                    players.Add(player);
                    player.myAnimator.SetTrigger("Tumble");
                    // Blocks input while the controlled player is being displaced. The same hash
                    // code is removed after the loop, once for each displaced character.
                    if (PlayControllManager.instance.currentPlayer == player)
                    {
                        GameManager.instance.CRTLBlockCallerCodeList.Add(this.GetHashCode());
                        
                    }

                    foreach (var check in movePosition)
                    {
                        Physics.Linecast(check + Vector3.forward, check, out RaycastHit hit, moveLm);
                        if (hit.collider == null || (hit.collider && player == hit.collider.GetComponentInParent<CharacterObject>()))
                        {
                            Debug.Log("Move Cha " + check);
                            StartCoroutine(player.GoToDestination(check));
                            break;
                        }
                    }
                }
            }
            
            yield return new WaitForSeconds(0.1f);
        }
        foreach(var player in players)
        {
            GameManager.instance.CRTLBlockCallerCodeList.Remove(this.GetHashCode());
        }
        // Resets the Animator before movement and every state flag are restored.
        ani.Rebind();
        //#2 - 이동처리 
        MoveCapability = true;
        baseCollider.enabled = true;
        blockCollider.enabled = false;

        isUsing = false;
        isPushing = false;
        isTalking = false;
        isLeftInclined = false;
        isRightInclined = false;
        lastPushChar = null;
        InitFlag = false;
        yield break;
    }

    public void CheckPlayer() 
    {

    }
}
