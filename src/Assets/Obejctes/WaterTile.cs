/*
 * Handles an object that ends a move on water. Fall starts SinkBox for a box, which fills the
 * tile, or SinkPlayer for a player character, which loses a heart and restarts; any other object
 * is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 물 타일 : 들어온 상자는 가라앉아 물을 메우고, 캐릭터는 빠져서 하트를 잃고 다시 시작
public class WaterTile : MonoBehaviour
{
    public void Fall(GameObject obj, Vector3 direct)
    {
        Debug.Log("Fall Water " + obj.name);
        BoxObject box = obj.GetComponent<BoxObject>();
        if (box)
        {
            // Disabled at once, so IceTile.AttemptMove's water check discards this tile while the
            // box is still moving onto it.
            enabled = false;
            StartCoroutine(SinkBox(box));
            return;
        }
        PlayerCharacter player = obj.GetComponent<PlayerCharacter>();
        if (player)
        {
            player.isIntoWater = true;
            StartCoroutine(SinkPlayer(player));
        }
    }

    IEnumerator SinkBox(BoxObject box)
    {
        yield return new WaitWhile(() => box.isPushing);

        // 상자가 물을 메워서 이후로는 지나갈 수 있다
        box.enabled = false;
        box.baseCollider.enabled = false;
        box.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        if (box.ani)
        {
            box.ani.SetTrigger("Fall Water");
        }
        foreach (Collider coll in GetComponents<Collider>())
        {
            coll.enabled = false;
        }
    }

    IEnumerator SinkPlayer(PlayerCharacter player)
    {
        // Waits for the player to reach the tile centre; Vector2 drops z, so only x and y are
        // compared against 0.01.
        yield return new WaitUntil(() => Vector2.Distance(player.transform.position, transform.position) < 0.01f);

        player.stopFlag = true;
        player.myAnimator.SetTrigger("Fall Water");
        yield return new WaitForSeconds(0.3f);
        PlayControllManager.instance.HitAndRestart(null);
    }
}
