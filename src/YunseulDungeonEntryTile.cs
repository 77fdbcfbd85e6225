/*
 * Starts a dungeon puzzle when the currently controlled player steps onto this trigger. The player
 * team is split, combining is blocked, a checkpoint is saved, the ice check is turned on for every
 * player and the Blocks1 colliders close the area. The matching exit tile later calls
 * SuccessPuzzle, which reverses the ice check and blocks and shuts this tile down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YunseulDungeonEntryTile : MonoBehaviour
{
    InteractionObject myInteraction;
    public bool endFlag;
    Collider myCollider;

    public Collider[] Blocks1;
    IEnumerator Start()
    {
        myCollider = GetComponent<Collider>();
        myCollider.enabled = false;
        // The trigger stays off until the end of the first frame, and Blocks1 starts open.
        yield return new WaitForEndOfFrame();
        myCollider.enabled = true;
        foreach (var item in Blocks1)
        {
            item.enabled = false;
        }
    }

    public void SuccessPuzzle()
    {
        foreach(var item in PlayControllManager.instance.GetAllPlayer())
        {
            item.checkIceFlag = false;
        }

        foreach (var item in Blocks1)
        {
            item.enabled = false;
        }
        myCollider.enabled = false;
        enabled = false;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Only Player-tagged colliders on the PlayerBlock layer count, and only the player whose
        // number matches PlayControllManager.PlayerNumber starts the dungeon.
        if (other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock") && other.gameObject.tag == "Player")
        {
            var plyaer = other.gameObject.GetComponentInParent<PlayerCharacter>();
            Debug.Log(plyaer);
            if (plyaer.MyPlayerNumber == PlayControllManager.instance.PlayerNumber)
            {
                Debug.Log(plyaer.MyPlayerNumber + " ++++++++++++++== " + PlayControllManager.instance.PlayerNumber);
                endFlag = true;
                // The trigger turns off after the first entry, so the setup runs once.
                myCollider.enabled = false;
                StartCoroutine(SettingCor());
            }
            else
            {
                Debug.Log(plyaer.MyPlayerNumber + " ==-=-=- " + PlayControllManager.instance.PlayerNumber);
            }
        }
    }

    IEnumerator SettingCor()
    {
        // Waits while SaveManager reports isLoaded, so the checkpoint is saved only after that
        // flag clears.
        yield return new WaitUntil(() => !SaveManager.instance.isLoaded);
        GameManager.instance.isDungeon = true;
        PlayControllManager.instance.DismantleAllTeam();
        PlayControllManager.instance.isDontCombine = true;
        SaveManager.instance.SaveCheckPoint();
        foreach (var item in PlayControllManager.instance.GetAllPlayer())
        {
            item.checkIceFlag = true;
        }
        foreach (var item in Blocks1)
        {
            item.enabled = true;
        }
    }
}
