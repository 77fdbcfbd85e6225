/*
 * Damages the player while they stay inside this trigger. When a Player-tagged collider has
 * exactly this object's z position, it reports a boss hit to PlayControllManager and blocks
 * further hits until ResetAttack runs resetTime seconds later. With KnockBack set, it also resets
 * the player, drives them along KnockBackVec and disables itself; through OnDisable, that returns
 * this object to its Start position.
 */
using UnityEngine;

//플레이어가 해당 물체에 들어오면, Health에 데미지를 주는 스크립트
public class BossAttack : MonoBehaviour {

    public float resetTime = 1f;

    public bool isAttack;

    public bool KnockBack;

    public Vector3 KnockBackVec;
    public Vector3 StartPos;
    void Start()
    {
        StartPos = gameObject.transform.position;
    }
    void OnDisable()
    {
        gameObject.transform.position = StartPos;
        isAttack = false;
    }

    void OnTriggerStay(Collider other)
    {
        if( other.tag == "Player")
        {
            if (isAttack == true)
                return;
            //isAttack을 true로 해주면서 다중공격 방지.
            if (other.transform.position.z != transform.position.z)
                return;
            else
            {
                PlayerCharacter player = other.GetComponentInParent<PlayerCharacter>();
                if (player)
                {
                    if (KnockBack)
                    {
                        // Disabling runs OnDisable at once, which clears isAttack, so the flag is
                        // set again just below.
                        enabled = false;
                        player.StopAllCoroutines();
                        player.Init();
                        StartCoroutine(player.MoveCoroutine(true, KnockBackVec));
                    }
                    isAttack = true;

                    PlayControllManager.instance.HitByBoss();
                    Invoke("ResetAttack", resetTime);
                }
            }
        }
    }
    void ResetAttack()
    {
        isAttack = false;
    }
}
