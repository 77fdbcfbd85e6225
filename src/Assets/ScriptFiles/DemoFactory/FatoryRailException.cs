/*
 * Switches block colliders on rail towers according to how the towers are arranged. Start
 * registers this object on every tower in mrts. Each call to Exception first restores the
 * colliders it disabled last time. It then disables the blocks named by every exception whose
 * towers all sit at their expected transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class FatoryRailException : AdanRailExecption
{
    [Space(10)]
    public AdanMineRailTower[] mrts;

    /// <summary>
    /// For each entry, mrt, tr and direct are parallel arrays that must be the same length.
    /// </summary>
    public List<FactoryRailException> exceptions;

    public List<Collider> coll = new List<Collider>();

    [System.Serializable]
    public class FactoryRailException
    {
        public AdanMineRailTower[] mrt;
        public Transform[] tr;
        public Direction[] direct;
    }

    private void Start() {
        foreach(AdanMineRailTower mrt in mrts){
            mrt.adanRailExecption = this;
        }
    }

    public override void Exception(AdanMineRailTower _tower)
    {
        // Re-enables and forgets the previous set, so a layout that no longer matches frees its
        // blocks.
        if(coll.Count > 0){
            foreach(Collider cl in coll){
                cl.enabled = true;
            }
            coll.Clear();
        }

        foreach (FactoryRailException exception in exceptions){
            for(int i = 0 ; i < exception.mrt.Length ; i++){
                // Any tower away from its target ends the check. With two towers, tower 0 in place
                // and tower 1 not gives a break at i 1, and nothing is added.
                if(exception.mrt[i].transform.position != exception.tr[i].position)break;

                // Reaching the last index means every tower matched. The inner loop reuses i,
                // which leaves it at Length and ends the outer loop.
                if(i == exception.mrt.Length -1){
                    for(i = 0; i < exception.mrt.Length ; i++){
                        // Each tower adds the block on its direct side, and a direction outside
                        // these four adds nothing.
                        switch (exception.direct[i])
                        {
                            case Direction.left:
                                coll.Add(exception.mrt[i].leftBlock);
                                break;
                                        
                            case Direction.right:
                                coll.Add(exception.mrt[i].rightBlock);
                                break;

                            case Direction.up:
                                coll.Add(exception.mrt[i].upBlock);
                                break;

                            case Direction.down:
                                coll.Add(exception.mrt[i].downBlock);
                                break;
                        }
                    }
                }
            }
        }


        foreach(Collider cl in coll){
            cl.enabled = false;
        }
    }
}
