/*
 * Moves a pushable block one cell at a time along a rail, carrying whatever stands on it. Start
 * adds four blocker colliders around the standing cell, opens the sides listed in
 * whenStartEnterDR, and then disables the Block collider beneath that cell. AttemptPush accepts a
 * push only toward a rail piece, swapping which blockers and floor colliders are off through the
 * piece's CloseBlock. MoveCoroutine then moves the tower and its rider, and lastly calls the
 * linked AdanRailExecption if one is set. isPushing is held for the whole move and refuses new
 * pushes until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;

public class AdanMineRailTower : FieldObject
{
    [HideInInspector]
    public List<Collider> prevCollider = new List<Collider>();
    [Header("처음에 들어 올 수 있는 방향")]
    public Direction whenStartEnterDR;
    [Header("움직이는 방향 // 상하 또는 좌우")]
    public bool isMoveDownUp;
    public bool moveAll;
    private LayerMask moveRailLM;

    [HideInInspector]
    public BoxCollider leftBlock;
    [HideInInspector]
    public BoxCollider rightBlock;
    [HideInInspector]
    public BoxCollider upBlock;
    [HideInInspector]
    public BoxCollider downBlock;

    private Vector3 standingSpacePos;

    [HideInInspector]
    public AdanRailExecption adanRailExecption;

    public Transform childTR;


    public string moveSound;

    protected override void Start()
    {
        MoveCapability = true;
        base.Start();
        standingSpacePos = new Vector3(0, 1, -1);
        RaycastHit hit;
        Physics.Linecast(transform.position + standingSpacePos + Vector3.back, transform.position + standingSpacePos, out hit, 1 << LayerMask.NameToLayer("Block"));
        Debug.DrawRay(transform.position + standingSpacePos + Vector3.back, Vector3.forward, Color.blue, 10f);
        if (hit.collider)
        {
            prevCollider.Add(hit.collider);
        }
        // Blockers surround the standing cell (0,1,-1): left and right at x ±1, down at y 0 and up
        // at y 2.
        leftBlock = childTR.gameObject.AddComponent<BoxCollider>();
        leftBlock.center = new Vector3(-1, 1, -1);

        rightBlock = childTR.gameObject.AddComponent<BoxCollider>();
        rightBlock.center = new Vector3(1, 1, -1);

        downBlock = childTR.gameObject.AddComponent<BoxCollider>();
        downBlock.center = new Vector3(0, 0, -1);

        upBlock = childTR.gameObject.AddComponent<BoxCollider>();
        upBlock.center = new Vector3(0, 2, -1);


        // Tested as flags, so one value can open several sides at the start.
        if (whenStartEnterDR.HasFlag(Direction.down))
        {
            downBlock.enabled = false;
        }
        if (whenStartEnterDR.HasFlag(Direction.left))
        {
            leftBlock.enabled = false;
        }
        if (whenStartEnterDR.HasFlag(Direction.right))
        {
            rightBlock.enabled = false;
        }
        if (whenStartEnterDR.HasFlag(Direction.up))
        {
            upBlock.enabled = false;
        }

        moveRailLM = 1 << LayerMask.NameToLayer("Ignore Raycast");
        StartCoroutine(TurnOffCollider());
    }

    IEnumerator TurnOffCollider()
    {
        // Waiting for a physics step lets the first frame's Start calls, including the rail
        // pieces' linecasts, see these colliders still enabled.
        yield return new WaitForFixedUpdate();
        foreach (var collider in prevCollider)
        {
            var prevBlock = collider.GetComponentInChildren<Collider>();
            if (prevBlock)
            {
                prevBlock.enabled = false;
            }
        }
    }

    public override bool AttemptPush(CharacterObject character)
    {
        if (character == null) return false;
        if(MoveCapability)
        {
            if (isUsing||isPushing) return false;
            if (character.transform.position.z == transform.position.z&&(MoveCapability))
            {
                // moveAll allows any direction; otherwise a down-up tower needs a nonzero y move
                // and a side tower a nonzero x move, so a (1,0) push on a down-up tower is
                // refused.
                if (moveAll || (isMoveDownUp && character.GetMoveDirect().y!=0)
                    || (!isMoveDownUp && character.GetMoveDirect().x != 0))
                {
                    // The next cell must be clear on moveLm and must hold a rail piece on the
                    // Ignore Raycast layer.
                    RaycastHit hit = CheckCollider(transform.position, character.GetMoveDirect(), moveLm);
                    if(hit.collider==null)
                    {
                        hit = CheckCollider(transform.position, character.GetMoveDirect(), moveRailLM);
                        if(hit.collider!=null)
                        {
                            AdanMineRailForTower adanMineRailForTower = hit.collider.GetComponent<AdanMineRailForTower>();
                            if (adanMineRailForTower)
                            {
                                Debug.Log(adanMineRailForTower);
                                // Everything the previous cell disabled is restored first, so only
                                // the new piece's choices stay off.
                                leftBlock.enabled = true;
                                rightBlock.enabled = true;
                                upBlock.enabled = true;
                                downBlock.enabled = true;

                                foreach (var collider in prevCollider)
                                {
                                    collider.enabled = true;
                                }
                                prevCollider = adanMineRailForTower.CloseBlock(this);

                                lastPushChar = character;
                                return true;
                            }
                        }
                    }
                }

            }
        }
        return false;
    }

    public override IEnumerator
        MoveCoroutine(CharacterObject _char, Vector3 direct, float speed)
    {

        SoundManager.instance.PlaySound(moveSound,transform.position);

        lastMoveDirect = direct;
        isPushing = true;
        var dest = transform.position +
            new Vector3(Mathf.Round(direct.x),Mathf.Round(direct.y),Mathf.Round(direct.z));
       
        _speed = speed;
        float currentWalkCount = 1;
        // With speed 0.25, walkCount is 4 and the loop runs for counts 1 to 3, moving 0.75 of a
        // cell; the snap to dest covers the rest.
        int walkCount = ((int)(1 / _speed));
        // blockCollider starts on the tower's cell and baseCollider one step ahead; shifting both
        // back by each step keeps them fixed in world space, so both cells stay occupied during
        // the move.
        blockCollider.center = Vector3.zero;
        blockCollider.enabled = true;
        baseCollider.center = direct;

        // The rider is found once, on the standing cell before moving, and is then carried by the
        // same step each frame; Player hits move their root transform.
        RaycastHit hit = CheckCollider(transform.position+standingSpacePos+Vector3.back,Vector3.forward,moveLm);

        while (currentWalkCount < walkCount)
        {

            yield return new WaitForSeconds(0.0138887f);
            blockCollider.center -= direct * _speed;
            baseCollider.center -= direct * _speed;
            transform.Translate(direct.x * _speed, direct.y * _speed, direct.z * _speed);





            if (hit.collider!=null)
            {
                if(hit.collider.tag=="Player"||hit.collider.tag=="FO")
                {
                    if(hit.collider.tag=="Player")
                    {
                        hit.collider.transform.root.transform.Translate(
                            direct.x * _speed, direct.y * _speed, direct.z * _speed);
                    }
                    else
                    {
                        hit.collider.transform.Translate(
                            direct.x * _speed, direct.y * _speed, direct.z * _speed);
                    }
                }
            }


            Debug.Log(transform.position + standingSpacePos + Vector3.back + "// "+transform.position + standingSpacePos+Vector3.back+Vector3.forward);

            currentWalkCount += 1;
        }
        baseCollider.center = Vector3.zero;
        blockCollider.center = Vector3.zero;


        transform.position = dest;



        // This probe looks at the new standing cell and snaps the rider to dest plus the standing
        // offset, rounded.
        hit = CheckCollider(transform.position + standingSpacePos + Vector3.back, Vector3.forward, moveLm);
        if (hit.collider != null)
        {
            if (hit.collider.tag == "Player" || hit.collider.tag == "FO")
            {
                if (hit.collider.tag == "Player")
                {
                    hit.collider.transform.root.transform.position =
                        Constants.RoundVector3(dest+standingSpacePos);
                }
                else
                {
                    hit.collider.transform.position= Constants.RoundVector3(dest + standingSpacePos);
                }
            }
        }

        isPushing = false;

        // Passing this tower lets the handler restore the other tower's blockers.
        if (adanRailExecption)
        {
            adanRailExecption.Exception(this);
        }

    }
}
