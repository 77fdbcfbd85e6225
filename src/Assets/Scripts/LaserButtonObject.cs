/*
 * Floor button that switches a set of lasers when a player or an "FO" object stands exactly on it.
 * Start polls once per physics step until the button is pressed. Press switches each assigned
 * laser, swaps the sprite and starts any linked rhythm game. A pressing player is held still
 * briefly, and then the linked interaction event runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserButtonObject : MonoBehaviour
{
    public LaserObject[]    Lasers;
    bool isPress = false;
    /// <summary>
    /// When set, Press calls UnconditionallyChangeRhytmeLaser on each laser instead of
    /// ChangeRhytmeLaser.
    /// </summary>
    public bool isUnconditionallyTurnOff;

    RaycastHit[] hits;
    LayerMask layerMask;

    public Sprite pressSpr;

    public InteractionObject myInteraction;
    public RhythmGame rhythmGame;

    IEnumerator Start()
    {
        hits = new RaycastHit[4];
        // Linecasts only hit colliders on the "PlayerBlock" and "Default" layers.
        layerMask |= 1 << LayerMask.NameToLayer("PlayerBlock");
        layerMask |= 1 << LayerMask.NameToLayer("Default");

        while (!isPress)
        {
            yield return new WaitForFixedUpdate();
            RaycastHit hit;
            // Casts from one unit along +z to the button itself, so anything sitting over the
            // button's position is hit.
            Physics.Linecast(transform.position + Vector3.forward, transform.position, out hit, layerMask);
            Debug.DrawLine(transform.position + Vector3.forward, transform.position, Color.cyan, 1.0f);
            if (hit.collider)
            {
                // Requires an exact position match, so an object merely near the button does not
                // press it.
                if (hit.collider.transform.position == transform.position)
                {
                    PlayerCharacter player = null;
                    if (hit.collider.tag == "Player")
                    {
                        player = hit.collider.GetComponentInParent<PlayerCharacter>();
                        if (player == null) continue;
                        // A flying player does not press the button, and polling continues.
                        if (player.isFlight) continue;
                    }
                    else if (hit.collider.tag != "FO") continue;

                    Press();

                    // For an "FO" object player stays null, so the loop ends through isPress set
                    // by Press rather than through break.
                    if (player)
                    {
                        player.stopFlag = true;
                        yield return new WaitForSeconds(0.25f);
                        player.stopFlag = false;

                        if (myInteraction)
                        {
                            StartCoroutine(myInteraction.EventOccur(false, player));
                        }
                        break;
                    }   
                }
            }
        }
    }

    public void Press()
    {
        // The sound plays only on the first press, but the lasers are switched again on every
        // call.
        if (!isPress)
        {
            SoundManager.instance.PlaySound("Turn off the laser", transform.position);
        }
        
        foreach (LaserObject cur in Lasers)
            if (cur)
            {
                if (isUnconditionallyTurnOff)
                    cur.UnconditionallyChangeRhytmeLaser();
                else
                    cur.ChangeRhytmeLaser();
            }
        GetComponent<SpriteRenderer>().sprite = pressSpr;
        if (rhythmGame)
        {
            rhythmGame.StartRhytmeStage();
            rhythmGame.isWait = false;
            rhythmGame.gameObject.SetActive(true);
        }
        // This also ends the polling loop in Start.
        isPress = true;
    }
}
