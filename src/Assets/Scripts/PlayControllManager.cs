/*
 * Keeps the party of player characters as an ordered list of groups, tracks which one is
 * controlled, and manages the shared hearts. LoadPlayer (or PCMSet, which builds one group from
 * formATeam) spawns the characters, numbers them from 1 in load order and selects one. Update and
 * NextPlayerCor turn number keys and L/R buttons into SelectPlayer calls by position across the
 * groups; SelectPlayer moves the chosen character to the front of its group and raises the static
 * ChangePlayer event. Most group edits end by starting frameMove, which redraws frames and flags
 * from the current order and then clears buttonDownNextPlayer, the flag that holds back further
 * selection input. The Hit family lowers Life, sets a short invincibility, and starts game over at
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayControllManager : MonoBehaviour
{
    public delegate void ChangePlayerFunction();
    /// <summary>
    /// Static, so handlers stay attached across instances; raised by SelectPlayer(int) and Change
    /// after the controlled character or frames change.
    /// </summary>
    public static event ChangePlayerFunction ChangePlayer;
    /// <summary>
    /// Set by the first Awake; a destroyed duplicate may hand its formATeam to it in OnDestroy.
    /// </summary>
    public static PlayControllManager instance;

    /// <summary>
    /// Looked up by character name for the prefab and the frame sprite; names that are not keys are
    /// skipped on load and on renumbering.
    /// </summary>
    public StringFriendObjDic firendObjInfo;

    /// <summary>
    /// MyPlayerNumber of the controlled character, not its position in group order; frameMove and
    /// NextPlayerCor compare against it.
    /// </summary>
    public int PlayerNumber = 0;
    /// <summary>
    /// Highest number handed out, -1 before any load; it is the wrap point of L/R cycling, grows in
    /// BringInAsTeam and shrinks in GetOutOfParty.
    /// </summary>
    public int LastNewPlayerNumber = -1;
    public bool KeepTeamInfoWhenDestroyed = false;
    /// <summary>
    /// Names PCMSet spawns in order, each one unit further along x.
    /// </summary>
    public string[] formATeam;

    public Transform StartTR;

    // System --------------------------
    // one group - one player 
    [SerializeField]
    public List<List<PlayerCharacter>> groups = new List<List<PlayerCharacter>>();

    /// <summary>
    /// Current hearts; at 0 Update ignores input and any hit starts GameOver, which refills to
    /// CurrMaxLife / 2 (for example 5 gives 2).
    /// </summary>
    [SerializeField]
    private int Life = 3;
    /// <summary>
    /// Unlocked heart slots; HeartUp raises it one at a time up to SystemMaxLife.
    /// </summary>
    [SerializeField]
    private int CurrMaxLife = 3;
    private int SystemMaxLife = 12;

    /// <summary>
    /// Only enabled or disabled at the end of LoadPlayer, for indices below Life.
    /// </summary>
    public List<Image> HeartImgs;
    /// <summary>
    /// One animator per heart slot; slot Life-1 is switched off by a hit and on by Hill, so the
    /// list must reach CurrMaxLife entries.
    /// </summary>
    public List<Animator> HeartAni;

    //frame
    public PartyFrame[] pf;
    /// <summary>
    /// Indexed with pf's indices in every loop here, so it needs at least pf.Length entries.
    /// </summary>
    public Image[] flag;

    public int AutoRun = 5;

    // Flag
    public bool buttonDownNextPlayer = false;
    /// <summary>
    /// When true, SelectPlayer leaves the camera target unchanged.
    /// </summary>
    public bool isHoldCamByDungeron = false;
    /// <summary>
    /// When true, BringInAsTeam and CombineTeam return without doing anything.
    /// </summary>
    public bool isDontCombine = false;
    /// <summary>
    /// GetOutOfParty uses it to carry PlayerNumber over to the character's new number after
    /// renumbering.
    /// </summary>
    public PlayerCharacter currentPlayer;
    /// <summary>
    /// Set by a hit that takes a heart and cleared by a later coroutine; while set, Hit, HitRespwan
    /// and HitAndRestart do nothing, but HitByBoss still counts.
    /// </summary>
    private bool isInvincibility = false;
    


    /// <summary>
    /// Runs on a duplicate that Awake destroyed; when KeepTeamInfoWhenDestroyed is set on that
    /// duplicate, its formATeam replaces the one on the surviving instance.
    /// </summary>
    private void OnDestroy()
    {
        if (instance && instance != this)
        {
            if (KeepTeamInfoWhenDestroyed)
            {
                instance.formATeam = formATeam;
            }
        }
    }

    public int GetLife()
    {
        return Life;
    }

    public int GetCurrMaxLife()
    {
        return CurrMaxLife;
    }

    /// <summary>
    /// Changes only the count; heart animators and images are brought in line by the next
    /// LoadPlayer or by hits and Hill.
    /// </summary>
    public void SetLife(int _Life)
    {
        Life = _Life;
    }

    public void SetCurrMaxLife(int _CurrMaxLife)
    {
        CurrMaxLife = _CurrMaxLife;
    }

    /// <summary>
    /// The first instance wins; a later copy destroys its whole GameObject, which triggers
    /// OnDestroy above.
    /// </summary>
    private void Awake()
    {
        if(instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Rebuilds the party from save data: each inner list becomes one group in the same order, and
    /// numbers run from 1 across all groups, so [[A,B],[C]] gives A=1, B=2, C=3 and
    /// LastNewPlayerNumber=3. playedCharNum is then selected as a position, which right after
    /// loading equals the number.
    /// </summary>
    public IEnumerator LoadPlayer(List<List<PlayerSaveData>> playerDatas, int playedCharNum)
    {
        // Heart Imgs

        for (int i = 0; i < HeartAni.Count; i++)
        {
            // Rebind returns each animator to its default state before the flags below are set;
            // slots at or past CurrMaxLife get nothing more.
            HeartAni[i].Rebind();
            if (i < CurrMaxLife)
            {

                // With Life 2 and CurrMaxLife 3, slots 0 and 1 show full, slot 2 shows an empty
                // unlocked heart.
                if (i < Life)
                {
                    HeartAni[i].SetBool("On", true);
                    HeartAni[i].SetTrigger("Use");
                }
                else
                {
                    // when key max up
                    HeartAni[i].SetBool("On", false);
                    HeartAni[i].SetTrigger("Use");
                }
            }
        }


        // Destroy all prevoius player
        PlayerCharacter[] allPlayers = FindObjectsOfType<PlayerCharacter>();
        // Every PlayerCharacter in the scene is destroyed, including any not tracked in groups;
        // Unity completes Destroy at the end of the frame.
        foreach(PlayerCharacter p in allPlayers)
        {
            Destroy(p.gameObject);
        }
        // Each frame gets the trigger named by its own index and loses its linker and flag;
        // frameMove later sets the triggers for the new order.
        for(int i = 0; i < pf.Length; i++)
        {
            pf[i].ani.SetTrigger(i.ToString());
            pf[i].LinkerObj.SetActive(false);

            flag[i].gameObject.SetActive(false);
        }


        // Clear
        if (groups.Count > 0)
        {
            foreach (List<PlayerCharacter> playerList in groups)
            {
                playerList.Clear();
            }
        }
        // Inner lists are emptied first, so any list a caller got from GetMyGroup becomes empty as
        // well.
        groups.Clear();

        // Load
        groups.Add(new List<PlayerCharacter>());

        // Next number to hand out; pf[number - 1] is used, so the party can hold at most pf.Length
        // characters.
        int number = 1;
        int groupCount = 0;

        foreach (List<PlayerSaveData> playerData in playerDatas)
        {
            foreach (PlayerSaveData playerInfo in playerData)
            {
                if (playerInfo != null)
                {
                    // Null entries and unknown names are skipped and take no number.
                    if (firendObjInfo.ContainsKey(playerInfo.name))
                    {
                        GameObject playerObject = Instantiate(firendObjInfo[playerInfo.name].prefab);
                        PlayerCharacter playerCharacter = playerObject.GetComponent<PlayerCharacter>();
                        playerObject.transform.position = new Vector3(playerInfo.position.x, playerInfo.position.y, playerInfo.position.z);
                        // Replaces the instance's default name (which ends in (Clone)), so later
                        // lookups by p.name in firendObjInfo and GetAllPlayerName see the plain
                        // name.
                        playerCharacter.name = playerInfo.name;
                        playerCharacter.WhenStartViewDirection = playerInfo.direction;

                        // frame set
                        pf[number - 1].gameObject.SetActive(true);
                        pf[number - 1].myImg.sprite = firendObjInfo[playerInfo.name].sprite;
                        playerCharacter.MyPlayerNumber = number++;
                        //group set
                        groups[groupCount].Add(playerCharacter);

                        Debug.LogError("Load  " + playerInfo.name + playerObject.transform.position);
                    }
                }
            }

            // A new list is opened after every save group, so the last one stays empty, as does
            // any group whose entries were all skipped; frameMove removes empty groups.
            groups.Add(new List<PlayerCharacter>());
            groupCount++;
        }

        // Equals the count of characters actually spawned.
        LastNewPlayerNumber = number -1;

        PlayerNumber = playedCharNum;
        SelectPlayer(playedCharNum);

        for (int i = 0; i < HeartImgs.Count; i++)
        {
            if (i < Life)
            {
                HeartImgs[i].enabled = true;
            }
            else
            {
                HeartImgs[i].enabled = false;
            }
        }

        // frameMove runs again one frame after the load.
        yield return null;


        StartCoroutine(frameMove());
    }

    /// <summary>
    /// Builds one save group from formATeam, placed at StartTR (or the origin) plus one unit of x
    /// per name, so three names land at +0, +1 and +2, then waits for LoadPlayer to finish with
    /// position 1 selected.
    /// </summary>
    public IEnumerator PCMSet()
    {
        List<List<PlayerSaveData>> playerDatas = new List<List<PlayerSaveData>>();

        playerDatas.Add(new List<PlayerSaveData>());

        // A scene object named StartTR replaces the assigned StartTR when found; otherwise the
        // assigned value is kept.
        GameObject startObj = GameObject.Find("StartTR");
        if (startObj)
        {
            Debug.Log("Find Start TR " + startObj);
            StartTR = startObj.transform;
        }
        else
            Debug.Log(" Not Find Start TR ");

        int i = 0;
        foreach(string playerName in formATeam)
        {
            Debug.Log("Form A Team : " + playerName);
            // i++ sits in both branches of the conditional but only one runs, so i grows by one
            // per name.
            playerDatas[0].Add(new PlayerSaveData(playerName,
                                        StartTR ? StartTR.position + new Vector3(i++, 0, 0) : new Vector3(i++, 0, 0) , 
                                        0, 
                                        Vector2.zero));
        }
        yield return StartCoroutine(LoadPlayer(playerDatas, 1));
    }

    // Update is called once per frame
    void Update()
    {
        // CRTL BLOCK
        if (GameManager.instance.GetCRTLBlockFlag() || GameManager.instance.isOpenUI)
        {
            return;
        }

        // Check Player Status
        if(Life == 0)
        {
            return;
        }
        else
        {
            // Select Player


            if (Input.GetButton("L Button") || Input.GetButton("R Button"))
            {
                // buttonDownNextPlayer keeps a second NextPlayerCor from starting; frameMove
                // clears it when the selection finishes.
                if (!buttonDownNextPlayer)
                {
                    buttonDownNextPlayer = true;
                    StartCoroutine(NextPlayerCor());
                }
            }

            if (buttonDownNextPlayer == false && !GameManager.instance.isOpenUI)
            {
                // Number keys select by position in group order, not by MyPlayerNumber; with
                // groups [[3,1],[2]] key 2 picks the character numbered 1.
                if (Input.GetKeyDown("1"))
                {
                    buttonDownNextPlayer = true;
                    SelectPlayer(1);
                    return;
                }
                if (Input.GetKeyDown("2"))
                {
                    buttonDownNextPlayer = true;
                    SelectPlayer(2);
                    return;
                }
                if (Input.GetKeyDown("3"))
                {
                    buttonDownNextPlayer = true;
                    SelectPlayer(3);
                    return;
                }
                if (Input.GetKeyDown("4"))
                {
                    buttonDownNextPlayer = true;
                    SelectPlayer(4);
                }
            }
        }
    }

    /// <summary>
    /// Converts PlayerNumber into its position in group order, steps it with L or R, repeats every
    /// 0.5 s while a button is held, previews the pending position with a flag, and on release
    /// selects that position.
    /// </summary>
    IEnumerator NextPlayerCor()
    {
        int selectPlayer = 1;
        bool findMyGroup = false;

        foreach (List<PlayerCharacter> players in groups)
        {
            foreach (PlayerCharacter player in players)
            {
                // break leaves only the inner loop, but findMyGroup stays true, so each later
                // group breaks at its first member without counting; if the number is not found,
                // selectPlayer ends at party size plus one.
                if (player.MyPlayerNumber == PlayerNumber) findMyGroup = true;

                if (findMyGroup) break;
                else selectPlayer++;
            }
        }

        Debug.Log(selectPlayer + " / " + LastNewPlayerNumber);
        // L wraps from 1 to the last number and R wraps from the last to 1; otherwise it steps by
        // one, e.g. last 4 at position 2 with R gives 3 % 5 = 3. L is tested first, so holding
        // both moves left.
        if (selectPlayer == 1 && Input.GetButton("L Button"))
        {
            selectPlayer = LastNewPlayerNumber;
        }
        else if (selectPlayer == LastNewPlayerNumber && Input.GetButton("R Button"))
        {
            selectPlayer = 1;
        }
        else if (Input.GetButton("L Button"))
        {
            selectPlayer = (selectPlayer - 1) % (LastNewPlayerNumber + 1);
        }
        else if(Input.GetButton("R Button"))
        {
            selectPlayer = (selectPlayer + 1) % (LastNewPlayerNumber + 1);
        }


        yield return new WaitForFixedUpdate();

        // The timer starts at the first step, so the first repeat comes 0.5 s later.
        float timer = Time.time;
        while (Input.GetButton("L Button") || Input.GetButton("R Button"))
        {
            if (timer + 0.5f <= Time.time)
            {
                timer = Time.time;
                if (selectPlayer == 1 && Input.GetButton("L Button"))
                {
                    selectPlayer = LastNewPlayerNumber;
                }
                else if (selectPlayer == LastNewPlayerNumber && Input.GetButton("R Button"))
                {
                    selectPlayer = 1;
                }
                else if (Input.GetButton("L Button"))
                {
                    selectPlayer = (selectPlayer - 1) % (LastNewPlayerNumber + 1);
                }
                else if (Input.GetButton("R Button"))
                {
                    selectPlayer = (selectPlayer + 1) % (LastNewPlayerNumber + 1);
                }
            }

            for (int i = 0; i < pf.Length; i++)
            {
                // Shows only the flag at the pending position as a preview.
                flag[i].gameObject.SetActive(selectPlayer - 1 == i ? true : false);
            }

            yield return null;
        }

        // find Number = PlayerNumber
        int number = 1;
        findMyGroup = false;

        foreach (List<PlayerCharacter> players in groups)
        {
            foreach (PlayerCharacter player in players)
            {
                // Walks positions again; the character at selectPlayer supplies the new
                // PlayerNumber and is selected by position. A position past the party size selects
                // nothing.
                if ((number == selectPlayer) && !findMyGroup)
                {
                    findMyGroup = true;
                    PlayerNumber = player.MyPlayerNumber;
                    SelectPlayer(number);
                }

                if (findMyGroup)
                    break;
                else
                    number++;
            }

            
        }

        // Also clears buttonDownNextPlayer when it ends, which lets L/R and number keys work
        // again.
        StartCoroutine(frameMove());
    }

    /// <summary>
    /// Hides all flags and linkers, drops empty groups, then walks groups in order: each
    /// character's frame gets the trigger named by its position, the flag at the controlled
    /// character's position is shown, and a linker shows for any character with one behind it.
    /// buttonDownNextPlayer is cleared 0.05 s later.
    /// </summary>
    IEnumerator frameMove()
    {
        int i = 1;

        foreach (Image f in flag)
        {
            f.gameObject.SetActive(false);
        }

        foreach (PartyFrame p in pf)
        {
            if (p.gameObject.activeSelf)
            {
                p.LinkerObj.SetActive(false);
            }
        }

        // Iterates backwards so RemoveAt does not shift indices that are still to be checked.
        for (int k = groups.Count - 1; k >= 0; k--)
        {
            if (groups[k].Count <= 0)
            {
                groups.RemoveAt(k);
            }
        }


        foreach (List<PlayerCharacter> players in groups)
        {
            foreach (PlayerCharacter player in players)
            {
                if (player.MyPlayerNumber == PlayerNumber)
                {
                    flag[i - 1].gameObject.SetActive(true);
                }

                // The frame is chosen by number but the trigger is the position: groups [[2,1]]
                // send "1" to pf[1] and "2" to pf[0].
                pf[player.MyPlayerNumber - 1].ani.SetTrigger((i++).ToString());

                if (NextPlayer(player) != null)
                    pf[player.MyPlayerNumber - 1].LinkerObj.SetActive(true);
            }
        }

        yield return new WaitForSeconds(0.05f);

        buttonDownNextPlayer = false;
    }

    /// <summary>
    /// Expects a numbered party member, since the entry is pf[MyPlayerNumber - 1]; the next two
    /// methods use the same indexing.
    /// </summary>
    public void SetKeyUI(PlayerCharacter player, bool set)
    {
        pf[player.MyPlayerNumber - 1].key.gameObject.SetActive(set);
    }

    public void SetBossKeyUI(PlayerCharacter player, bool set)
    {
        pf[player.MyPlayerNumber - 1].bossKey.gameObject.SetActive(set);
    }

    public void SetWaringUI(PlayerCharacter player, bool set)
    {
        pf[player.MyPlayerNumber - 1].waring.gameObject.SetActive(set);
    }

    /// <summary>
    /// Empties each group but keeps the lists; PlayerNumber and frames are left as they are until
    /// frameMove drops the empty lists.
    /// </summary>
    public void ClearAllGroups()
    {
        foreach(List<PlayerCharacter> group in groups)
        {
            group.Clear();
        }
    }
    /// <summary>
    /// Redraws frames and raises ChangePlayer without changing the selection.
    /// </summary>
    public void Change()
    {
        StartCoroutine(frameMove());
        ChangePlayer();
    }
    /// <summary>
    /// Concatenates all groups in their order into one group; the group order of characters is
    /// unchanged.
    /// </summary>
    public void MergeAll()
    {
        List<PlayerCharacter> grouped = new List<PlayerCharacter>();
        foreach (List<PlayerCharacter> group in groups)
        {
            grouped.AddRange(group);
        }

        groups.RemoveRange(0, groups.Count);
        groups.Add(grouped);

        StartCoroutine(frameMove());
    }

    /// <summary>
    /// Gives the same single group as MergeAll, built through GetAllPlayer.
    /// </summary>
    public void AlignmentMerge()
    {
        List<PlayerCharacter> grouped = GetAllPlayer();

        groups.RemoveRange(0, groups.Count);
        groups.Add(grouped);

        StartCoroutine(frameMove());
    }

    /// <summary>
    /// Merges everyone into one group with the controlled character moved to the front; groups
    /// [[2],[1,3]] with PlayerNumber 3 become [[3,2,1]]. If no character has PlayerNumber, the
    /// current first player stays first.
    /// </summary>
    public void AlignmentMergMaintainCurrentPlayer()
    {
        PlayerCharacter FirstPlayer = GetFirstPlayer();

        // find CurrnetPlayer
        foreach (List<PlayerCharacter> group in groups)
        {
            foreach (PlayerCharacter p in group)
            {
                if(PlayerNumber ==p.MyPlayerNumber)
                {
                    FirstPlayer = p;
                }
            }
        }

        List<PlayerCharacter> grouped = GetAllPlayer();
        groups.RemoveRange(0, groups.Count);


        grouped.Remove(FirstPlayer);
        grouped.Insert(0, FirstPlayer);

        foreach(PlayerCharacter p in grouped)
        {
            Debug.Log(p);
        }

        groups.Add(grouped);

        StartCoroutine(frameMove());
    }

    /// <summary>
    /// The character following player stops where it stands with its path cleared, and player's
    /// follow coroutine stops, even when player is alone. A grouped player then becomes a single
    /// group inserted just before its old group: [[1,2,3]] with 2 gives [[2],[1,3]].
    /// </summary>
    public void GetOutOfGroup(PlayerCharacter player) // player 는 뺼 캐
    {
        int groupNumber = 0;
        // originalFollow
        PlayerCharacter nextPlayer = NextPlayer(player);
        if (nextPlayer)
        {
            nextPlayer.SetNextPos(nextPlayer.transform.position, null);
            nextPlayer.followPath.Clear();
        }


        if (player.followCor != null)
        {
            StopCoroutine(player.followCor);
        }
        // Cleared after stopping so later checks see that no follow coroutine is running.
        player.followCor = null;

        foreach(List<PlayerCharacter> group in groups)
        {
            if(group.Contains(player))
            {
                if(group.Count <= 1)
                {
                    // you are alone
                    return;
                }

                // get out from your group, make new group
                group.Remove(player);
                List<PlayerCharacter> grouped = new List<PlayerCharacter>();
                grouped.Add(player);

                groups.Insert(groupNumber, grouped);
                StartCoroutine(frameMove());

                // Returns right after changing groups, since the foreach over groups cannot
                // continue once the list is modified.
                return;
            }
            groupNumber++;
        }

        // error
    }

    /// <summary>
    /// Removes a character from the party without destroying it: all frames are hidden, it leaves
    /// its group (which is dropped if it was alone), and the rest are renumbered from 1 in group
    /// order, so removing 2 from 1, 2, 3 makes 3 become 2.
    /// </summary>
    public void GetOutOfParty(PlayerCharacter player)
    {
        // The Unity boolean test also treats destroyed objects as missing.
        if(!player || player == null)
        {
            return;
        }
        // reset frame
        for (int i = 0; i < pf.Length; i++)
        {
            pf[i].gameObject.SetActive(false);
            // Frames without an animator are only hidden.
            if(pf[i].ani)
            {
                pf[i].ani.SetTrigger(i.ToString());
            }
            pf[i].LinkerObj.SetActive(false);
            flag[i].gameObject.SetActive(false);
        }

        List<PlayerCharacter> deleteGroup = null;

        // Delete Player
        foreach (List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                // Decremented only when the character was found in a group.
                LastNewPlayerNumber--;
                // remove group
                if(group.Count == 1)
                {
                    // The emptied group is recorded here and removed after the loop ends.
                    deleteGroup = group;
                }
                group.Remove(player);

                break;
            }
        }

        // remove 1 playeer group
        if (deleteGroup != null)
        {
            groups.Remove(deleteGroup);
        }


        // Reset
        int newNumber = 1;


        foreach (List<PlayerCharacter> group in groups)
        {
            foreach (PlayerCharacter p in group)
            {
                // Only names that are keys get a new number and a frame; any others keep their old
                // MyPlayerNumber.
                if (p != null && firendObjInfo.ContainsKey(p.name))
                {
                    Debug.Log("///////////////////// " + p);

                    // frame set
                    pf[newNumber - 1].gameObject.SetActive(true);
                    pf[newNumber - 1].myImg.sprite = firendObjInfo[p.name].sprite;
                    if (p == currentPlayer) PlayerNumber = newNumber;
                    p.MyPlayerNumber = newNumber++;

                }
            }
        }

        // set

        StartCoroutine(frameMove());
    }

    /// <summary>
    /// Splits player's group into single groups in place, keeping the order: [[A],[B,C,D],[E]] with
    /// B gives [[A],[B],[C],[D],[E]]. A player who is alone or in no group changes nothing and
    /// frames are not redrawn.
    /// </summary>
    public void DismantleTeam(PlayerCharacter player)
    {
        int groupNumber = 0;
        foreach (List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                if (group.Count <= 1)
                {
                    // you are alone
                    return;
                }

                // make new group
                foreach (PlayerCharacter p in group)
                {
                    List<PlayerCharacter> grouped = new List<PlayerCharacter>();
                    grouped.Add(p);

                    // Each insert goes before the old group, and the counter moves past it, so the
                    // singles keep their order.
                    groups.Insert(groupNumber++, grouped);
                }

                // delete grouop
                groups.Remove(group);

                StartCoroutine(frameMove());

                // Returns at once because groups was modified inside its own foreach.
                return;
            }
            groupNumber++;
        }

        // error
    }

    /// <summary>
    /// Merges everyone into one group and then splits it, leaving every character alone, in group
    /// order.
    /// </summary>
    public void DismantleAllTeam()
    {
        List<PlayerCharacter> grouped = GetAllPlayer();

        groups.RemoveRange(0, groups.Count);
        groups.Add(grouped);

        DismantleTeam(GetFirstPlayer());
    }

    public void BringInAsTeam(PlayerCharacter player, PlayerCharacter target) // Player의 그룹에 target을 추가
    {
        if (isDontCombine)
        {
            return;
        }

        // Both indices are searched in one pass; -1 means not in any group.
        int groupNumber = 0;
        int playerGroupIndex = -1;
        int targetGroupIndex = -1;

        foreach (List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                playerGroupIndex = groupNumber;
            }
            if (group.Contains(target))
            {
                targetGroupIndex = groupNumber;
            }
            groupNumber++;
        }

        if (playerGroupIndex != -1 && targetGroupIndex != -1)
        {
            if (playerGroupIndex != targetGroupIndex)
            {
                // target goes to the end of player's group; its old group is dropped if that
                // leaves it empty.
                groups[playerGroupIndex].Add(target);

                // Remove Targets
                groups[targetGroupIndex].Remove(target);

                if (groups[targetGroupIndex].Count == 0)
                {
                    groups.RemoveAt(targetGroupIndex);
                }
            }
        }
        else if(targetGroupIndex == -1 && target.MyPlayerNumber == 0)
        {
            groups[playerGroupIndex].Add(target);
            target.MyPlayerNumber = ++LastNewPlayerNumber;
            pf[target.MyPlayerNumber -1].gameObject.SetActive(true);
        }
        StartCoroutine(frameMove());
    }

    public void CombineTeam(PlayerCharacter player, PlayerCharacter target) // player의 그룹에 target그룹 합침
    {
        if (isDontCombine)
        {
            return;
        }

        int groupNumber = 0;
        int playerGroupIndex = -1;
        int targetGroupIndex = -1;

        foreach (List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                playerGroupIndex = groupNumber;
            }
            if (group.Contains(target))
            {
                targetGroupIndex = groupNumber;
            }
            groupNumber++;
        }

        if (playerGroupIndex != -1 && targetGroupIndex != -1)
        {
            // target is moved first and the rest of its group follows, so [P,Q] and [X,T,Y] with
            // target T give [P,Q,T,X,Y].
            if (playerGroupIndex != targetGroupIndex)
            {
                // same team
                groups[playerGroupIndex].Add(target);

                // Remove Targets
                groups[targetGroupIndex].Remove(target);

                // Merge Two Group
                groups[playerGroupIndex].AddRange(groups[targetGroupIndex]);

                // Remove Group
                groups.RemoveAt(targetGroupIndex);
            }
        }

        StartCoroutine(frameMove());
    }

    /// <summary>
    /// Returns the member right after player in its group, the one whose linker frameMove shows;
    /// null when player is last or in no group.
    /// </summary>
    public PlayerCharacter NextPlayer(PlayerCharacter player)
    {
        foreach(List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                int myPosition = group.IndexOf(player);

                if(group.Count > myPosition + 1)
                {
                    return group[myPosition + 1];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Turns a character into its 1-based position across GetAllPlayer and selects that position;
    /// null only clears the camera target.
    /// </summary>
    public void SelectPlayer(PlayerCharacter player)
    {
        if (player)
        {
            SelectPlayer(GetAllPlayer().IndexOf(player) + 1); // 번호 키처럼 그룹 안의 자리로 고른다
        }
        else
        {
            CameraManager.instance.SetCamTarget(null, false);
        }

        return;

    }

    /// <summary>
    /// number is a 1-based position across groups in order. Groups [[A,B],[C,D,E]] with 4: the
    /// running count passes 2 after the first group and reaches 5 in the second, so index 4 - 2 - 1
    /// = 1 picks D.
    /// </summary>
    public void SelectPlayer(int number)
    {
        int countThroughGroup = 0; 
        int countBeforeGroup = 0;

        foreach (List<PlayerCharacter> group in groups)
        {
            countThroughGroup += group.Count;

            if(countThroughGroup >= number)
            {
                if (group.Count > 0)
                {
                    PlayerCharacter player = group[number - countBeforeGroup - 1];

                    // Sort (First = Current Player)
                    // origin list is [] = { 1, 2, 3, 4}
                    // select 3rd number 
                    // [3][2][1][4]
                    // Not Sort [2][3][1][4] 
                    if (group.Count > 1)
                    {
                        // Same index the chosen character came from, so the two entries trade
                        // places.
                        int insertIndex = number - countBeforeGroup - 1;
                        PlayerCharacter temp = group[0];
                        group[0] = player;
                        group[insertIndex] = temp;
                    }


                    if(!isHoldCamByDungeron)
                        CameraManager.instance.SetCamTarget(player.gameObject, false);

                    PlayerNumber = player.MyPlayerNumber;

                    // PlayerNumber is set before ChangePlayer fires, so handlers see the new
                    // value.
                    ChangePlayer();

                    StartCoroutine(frameMove());

                    // select finished
                    return;
                }
            }
            countBeforeGroup = countThroughGroup;
        }
        // Reached when number is past the party size or the party is empty: nothing is selected
        // and input is released.
        buttonDownNextPlayer = false;
    }

    /// <summary>
    /// Null when there are no groups or the first group is empty.
    /// </summary>
    public PlayerCharacter GetFirstPlayer()
    {
        if(groups.Count > 0)
        {
            if (groups[0].Count > 0)
                return groups[0][0];
            else
                return null;
        }
        return null;
    }

    /// <summary>
    /// Lines everyone up from pos along direct in group order (pos, pos + direct, pos + 2*direct,
    /// with z set to 0), faces them opposite to direct, and clears coroutines, walking and path
    /// state.
    /// </summary>
    public void SetPalyersPosition(Vector2 pos, Vector2 direct)
    {
        int i = 0;
        foreach (List<PlayerCharacter> group in groups)
        {
            foreach (PlayerCharacter player in group)
            {
                player.StopAllCoroutines();

                player.transform.position = pos + (direct * i++);
                // Handles are nulled because StopAllCoroutines has just stopped them.
                player.moveCor = null;
                player.followCor = null;

                player.baseCollider.center = Vector3.zero;

                player.myAnimator.SetFloat("DirX", -direct.x);
                player.myAnimator.SetFloat("DirY", -direct.y);

                player.myAnimator.SetBool("Walk", false);

                player.CantMovePos.Clear();
                player.prevPath.Clear();
            }
        }
    }
    /// <summary>
    /// Like SetPalyersPosition, but each character lands on pos itself, and follow paths and the
    /// block collider are also reset.
    /// </summary>
    public void SetPalyersPositionForDoor(Vector2 pos, Vector2 direct)
    {
        int i = 0;
        foreach (List<PlayerCharacter> group in groups)
        {
            foreach (PlayerCharacter player in group)
            {
                player.StopAllCoroutines();

                player.transform.position = pos + (direct * (i++ <= 1 ? 0 : 0));
                player.moveCor = null;
                player.followCor = null;

                player.followPath.Clear();

                player.blockCollider.center = Vector3.zero;
                player.baseCollider.center = Vector3.zero;

                player.baseCollider.center = Vector3.zero;

                player.myAnimator.SetFloat("DirX", -direct.x);
                player.myAnimator.SetFloat("DirY", -direct.y);

                player.myAnimator.SetBool("Walk", false);

                player.CantMovePos.Clear();
                player.prevPath.Clear();
            }
        }
    }

    /// <summary>
    /// Resets only player's group; isStack puts every member on pos, otherwise they line up along
    /// direct. Ability flags and gtdCor are also reset. A player in no group gives an empty list,
    /// so nothing moves.
    /// </summary>
    public void SetMyGroupPositionForDoor(PlayerCharacter player ,Vector2 pos, Vector2 direct, bool isStack = false)
    {
        List<PlayerCharacter> players = GetMyGroup(player);

        int i = 0;
        foreach (PlayerCharacter p in players)
        {
            p.StopAllCoroutines();

            if (isStack)
                p.transform.position = pos + (direct * (i++ <= 1 ? 0 : 0));
            else
                p.transform.position = pos + (direct * (i++));
            p.moveCor = null;
            p.followCor = null;
            p.gtdCor = null;

            p.followPath.Clear();

            p.blockCollider.center = Vector3.zero;
            p.baseCollider.center = Vector3.zero;

            p.baseCollider.center = Vector3.zero;

            p.myAnimator.SetFloat("DirX", -direct.x);
            p.myAnimator.SetFloat("DirY", -direct.y);

            p.myAnimator.SetBool("Walk", false);

            p.CantMovePos.Clear();
            p.prevPath.Clear();

            p.isAbility1 = false;
            p.isAbility2 = false;
        }
    }

    /// <summary>
    /// Returns the live list from groups, so changes by the caller change the party; a player in no
    /// group gets a new empty list that is not stored.
    /// </summary>
    public List<PlayerCharacter> GetMyGroup(PlayerCharacter player)
    {
        foreach (List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                return group;
            }
        }

        return new List<PlayerCharacter>();
    }

    /// <summary>
    /// Index 0 of the group, which SelectPlayer fills with the character it selects.
    /// </summary>
    public PlayerCharacter GetMyGroupLeader(PlayerCharacter player)
    {
        foreach (List<PlayerCharacter> group in groups)
        {
            if (group.Contains(player))
            {
                return group[0];
            }
        }

        return null;
    }

    /// <summary>
    /// New flat list in group order; its 1-based positions are the ones SelectPlayer(int) and the
    /// number keys use.
    /// </summary>
    public List<PlayerCharacter> GetAllPlayer()
    {
        List<PlayerCharacter> grouped = new List<PlayerCharacter>();
        foreach (List<PlayerCharacter> group in groups)
        {
            grouped.AddRange(group);
        }
        return grouped;
    }

    public List<string> GetAllPlayerName()
    {
        List<PlayerCharacter> grouped = GetAllPlayer();
        List<string> stringList = new List<string>();

        foreach (PlayerCharacter player in grouped)
        {
            stringList.Add(player.name);
        }
        return stringList;
    }

    /// <summary>
    /// True when player's group holds the whole party; with an empty party and a player in no group
    /// both counts are 0, so it is also true.
    /// </summary>
    public bool CheckAllTogether(PlayerCharacter player)
    {
        if (GetMyGroup(player).Count != GetAllPlayer().Count)        
            return false;
        else 
            return true;
    }

    public bool GetInvincibility()
    {
        return isInvincibility;
    }


    /// <summary>
    /// Invincibility is kept until the restart has finished and the control block is lifted.
    /// </summary>
    IEnumerator Restart(string targetSceneName)
    {
        CameraManager.instance.FadeOut();
        yield return new WaitForSeconds(1f);

        GameManager.instance.ReStart(targetSceneName);
        yield return new WaitWhile(() => GameManager.instance.GetCRTLBlockFlag());
        isInvincibility = false;

    }

    IEnumerator GameOver()
    {
        CameraManager.instance.GameOver();
        yield return new WaitForSeconds(2f);

        yield return StartCoroutine(GameManager.instance.GameOver());

        // Integer division: 3 max hearts give 1, 12 give 6.
        Life = CurrMaxLife / 2;
        isInvincibility = false;
    }

    IEnumerator ResetInvincibility()
    {
        // Ordinary hits keep the player invincible for one second.
        yield return new WaitForSeconds(1f);
        isInvincibility = false;
    }

    /// <summary>
    /// Waits 0.5 s, respawns the character, and drops invincibility only after the control block
    /// lifts.
    /// </summary>
    IEnumerator Respawn(PlayerCharacter player)
    {
        yield return new WaitForSeconds(0.5f);

        player.Respawn();
        yield return new WaitWhile(() => GameManager.instance.GetCRTLBlockFlag());
        isInvincibility = false;

    }

    public void HitAndRestart(string targetSceneName)
    {
        if (!isInvincibility)
        {
            // Takes the top heart when it has an animator: Life 3 turns off slot 2 and leaves Life
            // 2; at Life 0 nothing is taken.
            if (Life - 1 >= 0 && Life - 1 < HeartAni.Count)
            {
                isInvincibility = true;
                HeartAni[Life - 1].SetBool("On", false);
                Life--;
            }

            if (Life == 0)
            {
                StartCoroutine(GameOver());
            }
            else
            {
                StartCoroutine(Restart(targetSceneName));
            }
        }
    }

    /// <summary>
    /// Does not check isInvincibility, so every boss hit costs a heart; returns false when it ends
    /// the game.
    /// </summary>
    public bool HitByBoss()
    {
        if (Life - 1 >= 0 && Life - 1 < HeartAni.Count)
        {
            isInvincibility = true;
            HeartAni[Life - 1].SetBool("On", false);
            Life--;
        }

        if (Life == 0)
        {
            StartCoroutine(GameOver());
            return false;
        }
        StartCoroutine(ResetInvincibility());
        return true;
    }

    /// <summary>
    /// True when a heart was taken and life remains; false while invincible or when life reaches 0.
    /// </summary>
    public bool Hit()
    {
        if (!isInvincibility)
        {
            if (Life - 1 >= 0 && Life - 1 < HeartAni.Count)
            {
                isInvincibility = true;
                HeartAni[Life - 1].SetBool("On", false);
                Life--;
            }

            if (Life == 0)
            {
                StartCoroutine(GameOver());

                return false;
            }
            StartCoroutine(ResetInvincibility());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Like Hit, but the character respawns instead of the timed invincibility reset.
    /// </summary>
    public bool HitRespwan(PlayerCharacter player)
    {
        if (!isInvincibility)
        {
            if (Life - 1 >= 0 && Life - 1 < HeartAni.Count)
            {
                isInvincibility = true;
                HeartAni[Life - 1].SetBool("On", false);
                Life--;
            }

            if (Life == 0)
            {
                StartCoroutine(GameOver());

                return false;
            }

            StartCoroutine(Respawn(player));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills the next unlocked slot, up to CurrMaxLife; returns false when already full.
    /// </summary>
    public bool Hill()
    {
        if (Life < CurrMaxLife)
        {
            Life++;
            HeartAni[Life - 1].SetBool("On", true);
            return true;
        }
        else
        {
            Debug.LogError("Error : Max Life");
            return false;
        }
    }

    /// <summary>
    /// Unlocks one more slot, shown empty with Life unchanged, so Hill can then fill it; the cap is
    /// SystemMaxLife.
    /// </summary>
    public void HeartUp()
    {
        if (CurrMaxLife < SystemMaxLife)
        {
            CurrMaxLife++;
            HeartAni[CurrMaxLife - 1].SetBool("On", false);
            HeartAni[CurrMaxLife - 1].SetTrigger("Use");
        }
        else
        {
            Debug.LogError("Error : System Max Life");
        }
    }
}
