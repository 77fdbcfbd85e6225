/*
 * Sets up and starts the hallway run. Start places one random, not yet used pattern at each slot
 * and flips it half the time. It then waits for loading to finish, saves a checkpoint, plays the
 * intro interaction, waits StartTime seconds and makes the NPC follow the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HallwayRunManager : MonoBehaviour
{
    public static HallwayRunManager instance;
    public HallwayNpc npc;
    public PlayerCharacter myPlayer;
    [System.Serializable]
    public class HallWayRandomPattern
    {
        public Transform patternPos;
        public GameObject[] patterns;
    }
    public HallWayRandomPattern[] pattern;
    public InteractionObject interaction;
    public string playerName = "Baradu";
    public int StartTime = 5;
    /// <summary>
    /// Keeps the first instance and destroys the GameObject of any later one.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    IEnumerator Start()
    {
        List<GameObject> usedPattern = new List<GameObject>();
        for (int i = 0; i < pattern.Length; i++)
        {
            int patternIndex = Random.Range(0, pattern[i].patterns.Length);
            // A duplicate pick repeats the same slot with i--. If the slots have fewer distinct
            // patterns than there are slots, this loop never ends.
            if (!usedPattern.Contains(pattern[i].patterns[patternIndex]))
            {
                usedPattern.Add(pattern[i].patterns[patternIndex]);
                pattern[i].patterns[patternIndex].transform.position = pattern[i].patternPos.position;
                // Random.Range(0, 2) returns 0 or 1, so a flip happens half the time.
                if (Random.Range(0, 2) == 1)
                {
                    pattern[i].patterns[patternIndex].transform.localScale = new Vector3(-1, 1, 1);
                }

            }
            else
            {
                i--;
            }
        }

        yield return new WaitUntil(() => !GameManager.instance.isLoadingScene);
        yield return new WaitUntil(() => !SaveManager.instance.isLoaded);
        SaveManager.instance.SaveCheckPointByEventHandler();
        if (interaction)
        {
            yield return StartCoroutine(interaction.EventOccur(false, PlayControllManager.instance.currentPlayer));
        }
        yield return new WaitForSeconds(StartTime);
        SetFollowTarget();
    }

    /// <summary>
    /// Caches the player by playerName on first use. HallwayRunStart can call this before Start
    /// does, and a second call sets the same target again.
    /// </summary>
    public void SetFollowTarget()
    {
        //NPC Follow Target
        if (myPlayer == null)
            myPlayer = GameManager.instance.CharacterCache[playerName] as PlayerCharacter;

        npc.SetFollowTarget(myPlayer.gameObject);
    }

    public void CollapseBox(Vector3 pos)
    {
        // Only a box collapsing within 2 units of the NPC sets its move-back flag.
        if (Vector3.Distance(pos, npc.transform.position) < 2f)
        {
            npc.isMoveBackByAttack = true;
        }
    }
}
