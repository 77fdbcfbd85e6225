using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 얼음 타일 : 얼음 위에서 움직이면 얼음이 끝나거나 막힐 때까지 미끄러진다
public class IceTile : MonoBehaviour
{
    protected Animator ani;

    protected virtual void Start()
    {
        ani = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// 미끄러져서 멈추는 위치를 리턴. 한칸도 못 움직이면 Vector3.zero
    /// 벽 앞, 얼음이 아닌 바닥, 물(빠짐)에서 멈추고 얼음 위의 상자나 캐릭터는 밀어낸다(마지막에 밀린 것이 멈추는 위치까지 감)
    /// </summary>
    public Vector3 AttemptMove(PlayerCharacter character, Vector3 direct)
    {
        LayerMask iceLm = 1 << LayerMask.NameToLayer("Ice");
        LayerMask waterLm = 1 << LayerMask.NameToLayer("Water");
        LayerMask blockLm = character.playerMoveCheckLM & ~(iceLm | waterLm);

        Vector3 pos = character.transform.position;
        Collider pushed = null;
        WaterTile water = null;
        bool endOnIce = false;
        while (true)
        {
            RaycastHit hit;
            Physics.Linecast(pos, pos + direct, out hit, blockLm);
            if (hit.collider != null)
            {
                if (!character.checkIceFlag || !IsOnIce(hit.collider))
                {
                    break;
                }
                pushed = hit.collider;
            }
            pos += direct;

            Physics.Linecast(pos + Vector3.forward, pos, out hit, iceLm);
            IceTile ice = hit.collider ? hit.collider.GetComponent<IceTile>() : null;
            if (ice && ice.enabled)
            {
                endOnIce = true;
                continue;
            }
            endOnIce = false;

            Physics.Linecast(pos + Vector3.forward, pos, out hit, waterLm);
            water = hit.collider ? hit.collider.GetComponent<WaterTile>() : null;
            if (water && !water.enabled)
            {
                water = null;
            }
            break;
        }

        if (pos == character.transform.position)
        {
            return Vector3.zero;
        }

        character.isOnIce = true;
        // 끝까지 가는 캐릭터 (밀린 상자는 스스로 물과 얼음을 체크함)
        PlayerCharacter endCharacter = pushed ? pushed.GetComponentInParent<PlayerCharacter>() : character;
        if (endCharacter && water)
        {
            water.Fall(endCharacter.gameObject, direct);
        }
        else if (endCharacter && !endOnIce)
        {
            StartCoroutine(OffTheIce(endCharacter, pos));
        }
        return pos;
    }

    // 얼음 위에 서있는 상자나 캐릭터는 부딪혀서 밀리므로 막지 않는다
    bool IsOnIce(Collider coll)
    {
        BoxObject box = coll.GetComponentInParent<BoxObject>();
        if (box)
        {
            return box.isOnIce;
        }
        PlayerCharacter player = coll.GetComponentInParent<PlayerCharacter>();
        if (player)
        {
            return player.isOnIce;
        }
        return false;
    }

    // 얼음 밖에서 멈추면 얼음 상태 해제
    IEnumerator OffTheIce(PlayerCharacter character, Vector3 pos)
    {
        yield return new WaitUntil(() => character == null || character.transform.position == pos);
        if (character)
        {
            character.isOnIce = false;
        }
    }
}
