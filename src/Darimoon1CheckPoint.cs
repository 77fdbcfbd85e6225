/*
 * After the base tile event finishes, it presses every linked laser button and destroys the listed
 * key objects. It then runs the key box's key pickup for the current player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Darimoon1CheckPoint : TileInterction
{
    public LaserButtonObject[] laserBtns;
    public GameObject[] keys;
    public KeyBoxObject keyBox;

    protected override IEnumerator Event(CharacterObject currPlayer)
    {
        yield return StartCoroutine(base.Event(currPlayer));
        foreach (var item in laserBtns)
        {
            item.Press();
        }

        foreach (var item in keys)
        {
            Destroy(item);
        }
        // KeyBoxObject.GetKey clears ordinary keys from all players and gives this one the boss
        // key, without checking the box's locks.
        StartCoroutine(keyBox.GetKey(currPlayer as PlayerCharacter));
    }
}
