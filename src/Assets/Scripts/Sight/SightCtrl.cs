/*
 * Drives an enemy NPC's view cone and its Light2D. Awake caches the parent EnemyTestCharacter and
 * builds the layer masks. Each FixedUpdate, a follow target turns both toward it and ends the
 * step. Otherwise, once isFind is set, the cone stays put. Without either, the cone turns to one
 * of four animator directions, DrawView refreshes the boundary vectors, and FindVisibleTargets
 * looks for players. That search keeps PlayerBlock colliders at the same z whose angle lies within
 * the cone. CheckRaycast then confirms line of sight and makes the closest seen player the follow
 * target.
 */
using System.Collections.Generic;
using UnityEngine;

public class SightCtrl : MonoBehaviour //시야 스크립트
{
    public float ViewAngle = 0; // 시야각
    public float ViewDistance = 0; // 시야 거리
    private LayerMask TargetMask = 0; // 타겟을 찾기 위해 체크할 레이어
    /// <summary>
    /// Used for flying players, so only Block and PlayerBlock can hide them, while VisualBlock and
    /// PlayerInaccessibleBlock cannot.
    /// </summary>
    private LayerMask CheckFlightPlayerMask;
    private LayerMask ObstacleMask = 0; // 장애물을 찾기 위해 체크할 레이어
    private Transform _transform;
    private EnemyTestCharacter myNpc;

    public GameObject Light2D;
    public float viewMoveSpeed;
    public float lightMoveSpeed = 1;

    /// <summary>
    /// Written by DrawView and read by FindVisibleTargets, so DrawView must run first in each step.
    /// </summary>
    private Vector3 leftBoundary = Vector3.zero;
    private Vector3 rightBoundary = Vector3.zero;

    private List<Collider> targets = new List<Collider>();

    public bool isFind = false;

    private void Awake()
    {
        _transform = GetComponent<Transform>();

        myNpc = GetComponentInParent<EnemyTestCharacter>();

        ObstacleMask |= 1 << LayerMask.NameToLayer("Block");
        ObstacleMask |= 1 << LayerMask.NameToLayer("PlayerBlock");
        ObstacleMask |= 1 << LayerMask.NameToLayer("VisualBlock");
        ObstacleMask |= 1 << LayerMask.NameToLayer("PlayerInaccessibleBlock");

        TargetMask = (1 << LayerMask.NameToLayer("PlayerBlock")); //Player레이어를 true로
        CheckFlightPlayerMask |= 1 << LayerMask.NameToLayer("PlayerBlock");
        CheckFlightPlayerMask |= 1 << LayerMask.NameToLayer("Block");
    }

    private void FixedUpdate()
    {
        if(myNpc == null || myNpc.myAnimator == null)
        {
            return;
        }

        var followTarget = myNpc.GetFollowTarget();

        if (followTarget)
        {
            Vector3 moveDir = followTarget.transform.position - transform.position;

            // Converts the x-axis angle to this cone's z rotation. For example, a target straight
            // below gives −90, then 270, then 540, which equals 180, the same as the down case.
            float rotationZ = Mathf.Atan2(moveDir.y, moveDir.x) * Mathf.Rad2Deg;
            if (rotationZ < 0)
            {
                rotationZ = rotationZ + 360;
            }

            rotationZ += 270;

            // Each step moves a speed × deltaTime fraction of the remaining rotation, so the turn
            // eases out. Inside FixedUpdate, deltaTime is the fixed step.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, rotationZ), viewMoveSpeed * Time.deltaTime);
            Light2D.transform.rotation = Quaternion.Lerp(Light2D.transform.rotation, Quaternion.Euler(0, 0, rotationZ), lightMoveSpeed * Time.deltaTime);

            return;
        }

        // With isFind set and no follow target, the cone neither turns nor searches, and nothing
        // here resets the flag.
        if (isFind)
            return;

        var blend = new Vector3(myNpc.myAnimator.GetFloat("DirX"), myNpc.myAnimator.GetFloat("DirY"));

        // Only the four cardinal blend values match. A diagonal or zero blend returns early and
        // skips the search for that step.
        if (blend == Vector3.down)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 180), viewMoveSpeed * Time.deltaTime);
            Light2D.transform.rotation = Quaternion.Lerp(Light2D.transform.rotation, Quaternion.Euler(0, 0, 180), lightMoveSpeed * Time.deltaTime);
        }
        else if (blend == Vector3.left)
        {
            // Left and right give the cone and the light mirrored angles. DirFromAngle reads the
            // cone's z clockwise from up, so 270 means left, while the light is given the other
            // angle.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 90 + 180), viewMoveSpeed * Time.deltaTime);
            Light2D.transform.rotation = Quaternion.Lerp(Light2D.transform.rotation, Quaternion.Euler(0, 0, 90), lightMoveSpeed * Time.deltaTime);
        }
        else if (blend == Vector3.right)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 90), viewMoveSpeed * Time.deltaTime);
            Light2D.transform.rotation = Quaternion.Lerp(Light2D.transform.rotation, Quaternion.Euler(0, 0, 270), lightMoveSpeed * Time.deltaTime);
        }
        else if (blend == Vector3.up)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 0), viewMoveSpeed * Time.deltaTime);
            Light2D.transform.rotation = Quaternion.Lerp(Light2D.transform.rotation, Quaternion.Euler(0, 0, 0), lightMoveSpeed * Time.deltaTime);
        }
        else
        {
            return;
        }

        DrawView(); //시야각 그림
        FindVisibleTargets(); //타겟을 향해서 
    }

    //각도 생성기
    public Vector3 DirFromAngle(float angleInDegrees)
    {
        // (sin, cos) puts 0 degrees on +y, with positive angles turning toward +x. For example,
        // with z at 0 and ViewAngle 90, −45 gives (−0.707, 0.707).
        angleInDegrees += transform.eulerAngles.z;
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), Mathf.Cos(angleInDegrees * Mathf.Deg2Rad), 0);
    }

    public void DrawView()
    {
        leftBoundary = DirFromAngle(-ViewAngle * 0.5f);
        rightBoundary = DirFromAngle(ViewAngle * 0.5f);
        Debug.DrawLine(_transform.position, _transform.position + (leftBoundary * ViewDistance), Color.blue);
        Debug.DrawLine(_transform.position, _transform.position + (rightBoundary * ViewDistance), Color.blue);
    }

    public void FindVisibleTargets()
    {
        // The NPC's own colliders are switched off so they can neither be found nor block rays,
        // and they are switched back on after the loop.
        myNpc.baseCollider.enabled = false;
        myNpc.blockCollider.enabled = false;
        myNpc.rayHitCollider.enabled = false;

        targets.Clear();

        targets.AddRange(Physics.OverlapSphere(_transform.position, ViewDistance, TargetMask));
        // Iterating backwards lets RemoveAt drop colliders at another z without skipping the next
        // entry.
        for (int t = targets.Count - 1; t >= 0; t--)
        {
            if (targets[t].transform.position.z != transform.position.z)
                targets.RemoveAt(t);
        }

        for (int i = 0; i < targets.Count; i++) //리스트 안에 있는 타겟 i만큼 실행
        {
            Transform target = targets[i].transform; //target을 배열 안에 있는 타겟 i의 위치로 설정
            Vector3 direction = target.transform.position - myNpc.transform.position; //target과 Npc 사이의 방향 벡터(target과 Npc 사이의 거리)
            Vector3 left = leftBoundary * ViewDistance;

            // The cone spans ViewAngle clockwise from the left edge's x-axis angle. With z at 90
            // and ViewAngle 90, the left edge is at 45 and the other end is at −45, which becomes
            // 315. That span wraps, so the else test accepts angles ≥ 315 or ≤ 45.
            float RotationZ = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            float BoundaryRotationZ = Mathf.Atan2(left.y, left.x) * Mathf.Rad2Deg;
            float angleDiffZ = BoundaryRotationZ - ViewAngle;

            if (RotationZ < 0)
            {
                RotationZ = RotationZ + 360;
            }

            if (BoundaryRotationZ < 0)
            {
                BoundaryRotationZ = BoundaryRotationZ + 360;
            }

            if (angleDiffZ < 0)
            {
                angleDiffZ = angleDiffZ + 360;
            }

            if (BoundaryRotationZ - ViewAngle > 0)
            {
                if (RotationZ >= angleDiffZ && RotationZ <= BoundaryRotationZ)
                {
                    CheckRaycast(target);
                }
            } else
            {
                if (RotationZ >= angleDiffZ || RotationZ <= BoundaryRotationZ)
                {
                    CheckRaycast(target);
                }
            }
        }

        myNpc.baseCollider.enabled = true;
        myNpc.blockCollider.enabled = true;
        myNpc.rayHitCollider.enabled = true;
    }

    private void CheckRaycast(Transform target) //레이캐스트 설정
    {
        if (Vector2.Distance(target.position, transform.position) > ViewDistance)
            return;

        Vector3 direction = target.position - _transform.position; //target과 Npc 사이의 방향 벡터(target과 Npc 사이의 거리)
        float distToTarget = Vector3.Distance(_transform.position, target.position); //타겟과 Npc 사이의 거리 (피타고라스 ?)

        RaycastHit[] hits = new RaycastHit[0];
        PlayerCharacter character = target.GetComponentInParent<PlayerCharacter>();

        // A collider without a PlayerCharacter leaves hits empty, so it is never seen.
        if (character && !character.isFlight)
        {
            hits = Physics.RaycastAll(_transform.position, direction, distToTarget, ObstacleMask);
        } else if (character && character.isFlight)
        {
            hits = Physics.RaycastAll(_transform.position, direction, distToTarget, CheckFlightPlayerMask);
        }
        // RaycastAll gives no ordering, so hits are sorted to make hits[0] the nearest.
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance)); // 가까운 순서로

        // The target's PlayerBlock collider is in both masks, so a Player-tagged first hit means
        // no obstacle lies nearer.
        if (hits.Length >= 1 && hits[0].collider.tag == "Player") //레이캐스트가 성공했을 때, 만약 레이캐스트의 첫번째 선의 tag가 Player면
        {
            Debug.DrawLine(_transform.position, target.position, Color.red, 1); //선을 그림

            // Switches only when there is no current target or this one is nearer. A farther
            // player never replaces the one being followed.
            if (myNpc.GetFollowTarget() == null || (myNpc.GetFollowTarget() != null && Vector3.Distance(target.position, transform.position) < Vector3.Distance(myNpc.GetFollowTarget().transform.position, transform.position)))
            {
                myNpc.SetFollowTarget(target.gameObject);

                isFind = true;

            }
        }
    }
}
