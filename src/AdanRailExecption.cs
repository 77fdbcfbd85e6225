/*
 * Handles pairs of rail towers whose blockers need special treatment at particular spots. Start
 * registers itself with both towers, which call Exception after each move. When both towers sit on
 * the positions of one entry, one blocker per tower is disabled and remembered. Otherwise the
 * remembered blockers on the tower that did not move are re-enabled, and the list is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdanRailExecption : MonoBehaviour
{

    [Header("예외 처리를 위함")]
    [SerializeField] AdanMineRailTower tower1;
    [Header("예외 처리를 위함")]
    [SerializeField] AdanMineRailTower tower2;
    /// <summary>
    /// Entries are checked in order, and only the first one matching both towers is applied.
    /// </summary>
    [SerializeField] List<mineRailExecption> mineRailExecptions;
    [SerializeField] List<Collider> prevCollider;

    private void Start()
    {
        tower1.adanRailExecption = this;
        tower2.adanRailExecption = this;
    }

    public virtual void Exception(AdanMineRailTower _tower)
    {
        bool isContain = false;
        foreach (var exception in mineRailExecptions)
        {
            // Unity's Vector3 equality tolerates tiny float differences, so towers snapped to
            // their cells match the marker transforms.
            if (tower1.transform.position == exception.tr1.position
                                  && tower2.transform.position == exception.tr2.position)
            {
                // Only a single direction matches a case; a combined or empty flag value disables
                // nothing on that tower.
                switch (exception.tower1Box)
                {
                    case Direction.left:
                        prevCollider.Add(tower1.leftBlock);
                        tower1.leftBlock.enabled = false;
                        break;
                    case Direction.right:
                        prevCollider.Add(tower1.rightBlock);
                        tower1.rightBlock.enabled = false;
                        break;
                    case Direction.up:
                        prevCollider.Add(tower1.upBlock);
                        tower1.upBlock.enabled = false;
                        break;
                    case Direction.down:
                        prevCollider.Add(tower1.downBlock);
                        tower1.downBlock.enabled = false;
                        break;
                }
                switch (exception.tower2Box)
                {
                    case Direction.left:
                        prevCollider.Add(tower2.leftBlock);
                        tower2.leftBlock.enabled = false;
                        break;
                    case Direction.right:
                        prevCollider.Add(tower2.rightBlock);
                        tower2.rightBlock.enabled = false;
                        break;
                    case Direction.up:
                        prevCollider.Add(tower2.upBlock);
                        tower2.upBlock.enabled = false;
                        break;
                    case Direction.down:
                        prevCollider.Add(tower2.downBlock);
                        tower2.downBlock.enabled = false;
                        break;
                }
                isContain = true;
                break;
            }
        }
        if(isContain==false)
        {
            // The moving tower already re-enabled all four of its blockers in AttemptPush, so only
            // colliders whose transform's parent is the other tower are restored here.
            foreach (var collider in prevCollider)
            {

                if (_tower == tower1 && collider.transform.parent == tower2.transform)
                {
                    collider.enabled = true;
                }
                if (_tower == tower2 && collider.transform.parent == tower1.transform)
                {
                    collider.enabled = true;
                }
            }
            // The list is cleared whether or not each entry was re-enabled.
            prevCollider.Clear();
        }
    }

    [Serializable]
    public class mineRailExecption
    {
        public Transform tr1;
        public Transform tr2;
        public Direction tower1Box;
        public Direction tower2Box;
    }

}
