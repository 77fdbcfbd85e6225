/*
 * Keeps a door closed until every linked tile reports isPress, or until OpenForce sets isOpen, and
 * then plays the open animation. A coroutine started from Start checks the tiles once per physics
 * step. Only the pressed-tiles path runs OpenInteraction's event coroutine to the end. After
 * opening, it sets every tile to pressed and door-open, so each tile shows its pressed sprite and
 * stops updating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdanDungeonDoor : FieldObject
{
    public AdanDungeonTile[] tiles;
    public bool isOpen;
    public InteractionObject OpenInteraction;
    protected override void Start()
    {
        base.Start();
        StartCoroutine(CheckOpend());   
    }

    IEnumerator CheckOpend()
    {
        ani.SetBool("Open",false);
        while(true)
        {
            if(isOpen)
            {
                ani.SetBool("Open",true);
                break;
            }
            else
            {
                yield return new WaitForFixedUpdate();
                // With an empty tiles array this stays true, so the door opens on the first
                // physics step.
                bool allPressed = true;
                foreach (AdanDungeonTile p in tiles)
                {
                    if(p.isPress == false) 
                    {
                        allPressed = false;
                        break;  
                    }
                }
                if(!allPressed)
                    continue;
                isOpen = true;
                ani.SetBool("Open",true);
                if(OpenInteraction)
                {
                    yield return StartCoroutine(OpenInteraction.EventOccur());
                }
                    
                break;
            }
        }
        foreach(AdanDungeonTile f in tiles)
        {
            f.isDoorOpen = true;         
            f.isPress = true;         
        }   
    }

    public void OpenForce()
    {
        isOpen = true;   
    }
}
