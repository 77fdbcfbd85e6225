/*
 * A door that moves the controlled player's group to a linked door. A push is accepted only from a
 * player walking into the door's facing side. EnterCor then blocks input, opens the door, fades
 * out, places the group at enterDoor, sets the camera, walks the player out, fades in, and leaves
 * enterDoor to close once nobody stands in front of it. Without enterDoor the door only plays its
 * animations and closes. isOpen and isPushing are read across both doors, so a door re-entered
 * from the other side is not closed during that entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorObject : FieldObject
{
    /// <summary>
    /// The side the door faces. A push is accepted only when the character moves opposite to it;
    /// for example facing (0,-1) accepts movement (0,1).
    /// </summary>
    public Vector2 directOfDoor;
    public Vector3[] avoidPos;
    [Tooltip("위치 이동일 경우 다음 문 오브젝트만 설정 // 씬을 넘어가는 경우 씬 이름을 지정하고, 같은 이름의 문 오브젝트를 그 씬에 넣어야 한다. ")]
    public DoorObject enterDoor;
    public bool isOpen;

    [Range(1f,5f)]
    public float doorOpenTime = 1f;
    [Range(1f, 5f)]
    public float charEnterTime = 1f;

    //카메라 타입을 위한 변수들
    public Transform myCameraPos;

    public LayerMask checkPlayerlayerMask;

    public PlayerCharacter lastIntoPlayer;

    Coroutine closeDoorCor;

    void Reset()//문은 기본적으로 이동 가능함.
    {
        MoveCapability = true;
    }
    private void Awake()
    {
        MoveCapability = true;
    }
    protected override void Start()
    {
        base.Start();
        baseCollider.isTrigger = true;
        ani = GetComponent<Animator>();
        // PlayerBlock is always added to whatever layers the inspector set, so CloseDoorCor sees
        // characters.
        checkPlayerlayerMask = checkPlayerlayerMask | (1 << LayerMask.NameToLayer("PlayerBlock"));
    }
    public override bool AttemptPush(CharacterObject character)
    {
        // Refuses while input is blocked, for non-players, for an immovable door, or while an
        // entry is already running.
        if(!GameManager.instance.GetCRTLBlockFlag() && character is PlayerCharacter && MoveCapability && !isPushing)
        {
            if(-character.GetMoveDirect() != (Vector3)directOfDoor)
            {
                return false;
            }

            // lastPushChar is recorded only for the local player's number, but any player's push
            // is accepted.
            if((character as PlayerCharacter).MyPlayerNumber == PlayControllManager.instance.PlayerNumber)
            {
                lastPushChar = character;
            }


            return true;
        }
        return false;
    }

    public override bool Push(PlayerCharacter character)
    {
        StartCoroutine(EnterCor());
        return true;
    }

    IEnumerator EnterCor()
    {
        isPushing = true;
        // The hash code keys the control block list; the same key is removed at the end, so input
        // stays blocked for the whole entry.
        GameManager.instance.CRTLBlockCallerCodeList.Add(this.GetHashCode());

        PlayerCharacter currentPlayer = PlayControllManager.instance.currentPlayer;

        if (ani&&!isOpen)
        {
            ani.SetTrigger("Open");
            yield return new WaitForSeconds(doorOpenTime);
        }
        isOpen = true;

        CameraManager.instance.FadeOut();
        yield return new WaitForSeconds(charEnterTime);

        if (enterDoor)
            PlayControllManager.instance.SetMyGroupPositionForDoor(currentPlayer, enterDoor.transform.position, -enterDoor.directOfDoor);

        yield return new WaitForFixedUpdate();
        if (enterDoor)
        {
            if (!enterDoor.isOpen)
            {//닫혀있는 경우 문을 연다.
                if (enterDoor.ani)
                {
                    enterDoor.ani.SetTrigger("Open");
                    yield return new WaitForSeconds(enterDoor.doorOpenTime);
                }
            }
        }
        else
        {
            if(ani)
            {
                ani.SetTrigger("Close");
            }
        }

        if(enterDoor && enterDoor.myCameraPos)
        {
            CameraManager.instance.SetCamTarget(enterDoor.myCameraPos.gameObject);
            CameraManager.instance.targetPos = enterDoor.myCameraPos.position;
        }
        else
        {
            CameraManager.instance.SetCamTarget(currentPlayer.gameObject);
            Camera.main.transform.position = new Vector3(currentPlayer.transform.position.x, currentPlayer.transform.position.y,-10);
        }



        //각 캐릭터 이동
        if (enterDoor)
            yield return currentPlayer.gtdCor = StartCoroutine(currentPlayer.GoToDestination(enterDoor.transform.position + (Vector3)enterDoor.directOfDoor * PlayControllManager.instance.GetMyGroup(currentPlayer).Count, true));

        // Reached only after the walk out has finished, because that coroutine was yielded on. Its
        // target lies one cell per group member beyond the target door: three members facing right
        // gives three units right.
        CameraManager.instance.FadeIn();
        yield return new WaitForSeconds(charEnterTime);
        //문 닫기

        if (enterDoor)
        {
            // Closing is handed to the target door, so it waits until the cells outside it are
            // clear.
            enterDoor.closeDoorCor = StartCoroutine(enterDoor.CloseDoorCor(currentPlayer));
        }
        else//이전 씬으로 다시 돌아가는 경우는 닫으면 됨.
        {
            CloseDoor();
        }

        GameManager.instance.CRTLBlockCallerCodeList.Remove(this.GetHashCode());
    }

    public override bool Push(EnemyCharacter character)
    {
        return base.Push(character);
    }

    public override bool Push(NonPlayerCharacter character)
    {
        return base.Push(character);
    }
    //문에 들어간 경우 routine - 다른 캐릭터들도 들어간 것으로 생각하고 체크해야한다.
    public IEnumerator CloseDoorCor(PlayerCharacter currentPlayer)
    {
        lastIntoPlayer = currentPlayer;
        isOpen = true;//문열린 상태로 시작한다.
        yield return new WaitForFixedUpdate();
        RaycastHit[] hit = Physics.RaycastAll(transform.position - (Vector3)directOfDoor,(Vector3)directOfDoor, 3, checkPlayerlayerMask);
        Debug.DrawRay(transform.position - (Vector3)directOfDoor, (Vector3)(directOfDoor *3), Color.red,2.0f);
        while (hit.Length != 0)
        {
            hit = Physics.RaycastAll(transform.position - (Vector3)directOfDoor, (Vector3)directOfDoor, 3, checkPlayerlayerMask);
            Debug.DrawRay(transform.position - (Vector3)directOfDoor, (Vector3)(directOfDoor * 3), Color.red, 2.0f);
            yield return new WaitForFixedUpdate();//true인 경우의 저 문에 들어갈 수 없음.//true인지 아닌지는 계속 체크해줌.
        }

        if(!isPushing)//다른 방에서 강제 진입으로 인해 문이 열리는 경우는 닫지 않음
        {
            CloseDoor();
            if(enterDoor&&enterDoor.isOpen)
            {
                enterDoor.CloseDoor();
            }
        }
        else if (enterDoor)//문이 닫히기 이전에 강제로 진입한 경우.
        {
            enterDoor.isOpen = false;
            enterDoor.lastIntoPlayer = null;
            enterDoor.isPushing = false;
        }

    }

    public void CloseDoor()
    {
        //문 닫기
        if (ani)
        {
            // Close is triggered only when there is no linked door or the linked one is already
            // closed, and then both animations close together.
            if(!enterDoor || (enterDoor && !enterDoor.isOpen))//현재문 또는 이동한 곳 문이 false pushing 문이 끝나면 진행할 수 있도록
            {
                ani.SetTrigger("Close");
                if (enterDoor && enterDoor.ani)
                {
                    enterDoor.ani.SetTrigger("Close");
                }
            }

        }
        // The flags are reset even when there is no Animator.
        isOpen = false;
        lastIntoPlayer = null;
        isPushing = false;
    }
}
