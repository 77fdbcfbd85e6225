/*
 * Turns an ice tile into water after one crossing. Crack records the first crossing object, and
 * BreakCor waits for that object to leave before the tile becomes a WaterTile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 금간 얼음 : 위로 한번 지나가면 금이 가고, 지나간 물체가 벗어나면 깨져서 물이 된다
public class CrackIceTile : IceTile
{
    GameObject crackObj;

    public void Crack(GameObject obj, Vector3 direct)
    {
        // Only the first Crack counts; crackObj is never cleared, so later calls return here and
        // only one BreakCor runs.
        if (crackObj != null)
        {
            return;
        }
        crackObj = obj;
        Debug.Log("Crack " + name + " by " + obj.name);
        if (ani)
        {
            ani.SetTrigger("Crack");
        }
        StartCoroutine(BreakCor());
    }

    IEnumerator BreakCor()
    {
        yield return new WaitUntil(() => crackObj == null || Vector3.Distance(crackObj.transform.position, transform.position) >= 1f);

        Debug.Log("Break " + name);
        if (ani)
        {
            ani.SetTrigger("Break");
        }
        // With this component disabled, IceTile.AttemptMove no longer treats the tile as ice, and
        // the Water layer lets its water check find the WaterTile.
        enabled = false;
        gameObject.tag = "Untagged";
        gameObject.layer = LayerMask.NameToLayer("Water");
        WaterTile water = GetComponent<WaterTile>();
        if (water == null)
        {
            water = gameObject.AddComponent<WaterTile>();
        }
        water.enabled = true;
    }
}
