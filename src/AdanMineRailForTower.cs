/*
 * Marks a rail cell a mine tower can move onto. Start records the Block-layer collider at the
 * standing cell, one unit up and one toward negative z. CloseBlock, called by the tower during a
 * push, disables those colliders and the tower blockers named by the isOut flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdanMineRailForTower : MonoBehaviour
{
    public List<Collider> blocks;
    public bool isOutLeft;
    public bool isOutRight;
    public bool isOutUp;
    public bool isOutDown;
    void Start()
    {
        Vector3 standingSpacePos = new Vector3(0, 1, -1);
        RaycastHit hit;
        Physics.Linecast(transform.position+standingSpacePos+Vector3.back, transform.position+standingSpacePos
            ,out hit, 1 << LayerMask.NameToLayer("Block"));
        Debug.DrawLine(transform.position + standingSpacePos+Vector3.back, transform.position+standingSpacePos
            , Color.blue, 10f);
        if (hit.collider)
        {
            blocks.Add(hit.collider);
        }
    }


    public List<Collider> CloseBlock(AdanMineRailTower adanMineRailTower)
    {
        foreach (var block in blocks)
        {
            Debug.Log(block);
            block.enabled = false;
        }

        if(isOutLeft)adanMineRailTower.leftBlock.enabled = false;
        if(isOutRight)adanMineRailTower.rightBlock.enabled = false;
        if(isOutUp)adanMineRailTower.upBlock.enabled = false;
        if(isOutDown)adanMineRailTower.downBlock.enabled = false;
        // The same list object is returned, so the tower's prevCollider shares these entries.
        return blocks;
    }
}
