/*
 * Runs a single persistent manager that keeps counters of completed events, attaches each scene's
 * interaction scripts from JSON resources to scene objects, and runs those scripts as coroutines.
 * Awake claims the static instance and loads character info. Start and EnterSceneCor then call
 * GetInteractionData, which gives each EventList to the InteractionObject whose name matches the
 * file. EventHandler steps through a list of underscore-separated command strings, recording the
 * event name and the caller's hash in shared lists that GetEVTFlag and GetCRTLBlockFlag expose.
 * AddCondition and RESULT commands update completedEvnets and raise ChangeCondition, and a scene
 * change clears all in-progress records, which also ends running event loops at their next step.
 */
using Fenvaria.JsonFileDataSystem;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Experimental.Rendering.Universal;
using System.Linq;
using static SaveData;
using static DialogueBallon;


/// <summary>
/// Survives scene loads through DontDestroyOnLoad in Awake and is reached through the static
/// instance field. EventHandler resolves names in its command strings against CharacterCache and
/// DisableObj before it falls back to GameObject.Find.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Flipped by DVLMode and read through GetDVLMode; it starts off on each new instance.
    /// </summary>
    bool isDevelMode = false;
    public bool GetDVLMode()
    {
        return isDevelMode;
    }

    /// <summary>
    /// Raised with the condition name whenever AddCondition runs, including the "Load" call that
    /// changes no counter, and whenever a RESULT command lowers or removes an entry in
    /// completedEvnets.
    /// </summary>
    public delegate void ChangeContidionFunc(string completedEvent);
    public static event ChangeContidionFunc ChangeCondition;

    /// <summary>
    /// Raised once for each entry in a RESULT's ResultAddMemory list, with that entry's string.
    /// </summary>
    public delegate void AddMemoryEventFunc(string memory);
    public static event AddMemoryEventFunc AddMemoryEvent;

    public delegate void GetQuestEventFunc(string quest);
    public static event GetQuestEventFunc GetQuestEvent;

    public delegate void ResolveQuestEventFunc(string quest);
    public static event ResolveQuestEventFunc ResolveQuestEvent;

    /// <summary>
    /// Each call flips the flag, so two calls return it to its earlier value.
    /// </summary>
    public void DVLMode()
    {
        isDevelMode = !isDevelMode;
    }

    //싱글톤/게임 메니저
    public static GameManager instance;

    //싱글톤 / 캐릭터 생성 불러오기용
    public CharacterInfoDic CharacterInfos;

    //싱글톤 / 캐릭터 오브젝트 캐싱용
    public CharacterObjDic CharacterCache;

    public Scene recentLoadedScene;
    public Scene prevLoadedScene;

    public StringDialogueDic TalkDic = new StringDialogueDic();
    public StringDialogueDic LongTalkDic = new StringDialogueDic();

    public StringGameObjectDic DisableObj = new StringGameObjectDic();

    /// <summary>
    /// Maps a condition name to how many times it has been added. RESULT commands lower it by one
    /// or remove it, and GameOver drops every key that contains "@".
    /// </summary>
    public StringIntDictionary completedEvnets;
    /// <summary>
    /// Holds a second count only for condition names that contain "#". Nothing in this class lowers
    /// or removes these counts.
    /// </summary>
    public StringIntDictionary SavedWhilePlayConditions;

    //이벤트를 진행 중 이라면
    public List<string> InProgressEvents = new List<string>();
    /// <summary>
    /// Names of running events that do not block control. EventHandler refuses to start an event
    /// whose name is already in this list or in InProgressEvents, and a running loop stops once its
    /// name is taken out of the list.
    /// </summary>
    public List<string> InProgressEventsNoCrtlBlock = new List<string>();
    /// <summary>
    /// Not read inside this class; ChoiceIntervalTime below is the delay the CHOICE command waits
    /// after each up or down cursor step.
    /// </summary>
    public float EventIntervalTime = 0.25f;
    public float ChoiceIntervalTime = 0.2f;

    public bool isOpenUI = false;
    public bool isDungeon = false;

    [HideInInspector]public Transform UI_TalkTR;
    public GameObject DialogueBallonPrefab;
    public GameObject LongDialogueBallonPrefab;
    public GameObject ThinkDialogueBallonPrefab;
    public GameObject ThinkLongDialogueBallonPrefab;
    public GameObject TeleDialogueBallonPrefab;
    public GameObject TeleLongDialogueBallonPrefab;
    public GameObject ShoutDialogueBallonPrefab;
    public GameObject ShoutLongDialogueBallonPrefab;
    public GameObject SelectBallonPrefab;
    public GameObject SelectLongBallonPrefab;
    public GameObject TelephoneObject;

    [HideInInspector] public Text log;

    /// <summary>
    /// Holds the hash code of the InteractionObject for each running control-blocking event. The
    /// same caller can appear more than once, and each event's cleanup removes one entry, so the
    /// flag stays raised until every such event has ended.
    /// </summary>
    public List<int> EVTCallerCodeList;
    /// <summary>
    /// Filled and emptied at the same points as EVTCallerCodeList in EventHandler, and cleared with
    /// it on scene entry and on game over.
    /// </summary>
    public List<int> CRTLBlockCallerCodeList;

    public CanvasScaler[] canvasScaler;
    public PixelPerfectCamera pixelPerfectCamera;

    /// <summary>
    /// Reads the first scaler only; Start gives every scaler in the array a factor computed from
    /// its own width.
    /// </summary>
    public float GetCanvasScaleFactor()
    {
        return canvasScaler[0].scaleFactor;
    }

    string currentSceneName;

    //씬 로딩이 종료되기 전까지 다른 작업 하지 못하도록
    public bool isLoadingScene = false;

    /// <summary>
    /// True while at least one control-blocking event is running, that is, while any caller code is
    /// still in the list.
    /// </summary>
    public bool GetEVTFlag()
    {
        if (EVTCallerCodeList.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Follows the count of CRTLBlockCallerCodeList in the same way as GetEVTFlag follows its list.
    /// </summary>
    public bool GetCRTLBlockFlag()
    {
        if (CRTLBlockCallerCodeList.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds one to the named condition's counter, creating it at zero first. For example, calling
    /// AddCondition("Door#1") twice leaves 2 under that key in both completedEvnets and
    /// SavedWhilePlayConditions.
    /// </summary>
    public void AddCondition(string input)
    {
        Debug.Log("input :: " + input);

        // "Load" changes no counter but still reaches the ChangeCondition invoke below, so
        // listeners can re-check their conditions without any count changing.
        if (input != "Load")
        {
            if (!completedEvnets.ContainsKey(input))
            {
                completedEvnets.Add(input, 0);
            }
            completedEvnets[input]++;

            // Only names containing "#" are also counted in SavedWhilePlayConditions.
            if(input.Contains("#"))
            {
                if (!SavedWhilePlayConditions.ContainsKey(input))
                {
                    SavedWhilePlayConditions.Add(input, 0);
                }
                SavedWhilePlayConditions[input]++;
            }
        }
        // The null-conditional invoke lets this run when nobody has subscribed.
        ChangeCondition?.Invoke(input);
    }

    /// <summary>
    /// Keeps a single instance. A second GameManager destroys its own GameObject and returns before
    /// touching any shared state or reloading the character data.
    /// </summary>
    private void Awake()
    {
        //싱글톤
        if (GameManager.instance != null)
        {
            Destroy(gameObject);
            return;
        }
        GameManager.instance = this;

        // Records the scene this object first woke in; GetInteractionData compares this stored
        // name with "Lobby" and never updates it after a scene change.
        currentSceneName = gameObject.scene.name;

        // Must follow the instance assignment so the surviving object is the one marked to persist
        // across scene loads.
        DontDestroyOnLoad(gameObject);

        // With VSync off, targetFrameRate is what caps the frame rate at 60.
        QualitySettings.vSyncCount = 0;  // VSync를 사용하지 않도록 설정
        Application.targetFrameRate = 60;

        // Reads the character info file into a temporary dictionary and then copies each entry
        // into CharacterInfos one by one.
        var tmpCharInfo = JsonFileSystem.LoadJsonFile<Dictionary<string, CharacterInfo>>("CharacterInfo", "infos");

        foreach(var charInfo in tmpCharInfo)
        {
            CharacterInfos.Add(charInfo.Key, charInfo.Value);
        }
    }

    /// <summary>
    /// Runs as a coroutine so isLoadingScene stays true while the first scene's interactions are
    /// attached, which makes EnterScene ignore requests until that finishes.
    /// </summary>
    private IEnumerator Start()
    {
        isLoadingScene = true;

        yield return StartCoroutine(GetInteractionData());

        isLoadingScene = false;

        foreach (CanvasScaler canvasScaler in canvasScaler)
        {
            // Scales each canvas against a reference width of 1920; for example, a canvas rect
            // 3840 wide gets a factor of 2 and one 960 wide gets 0.5.
            canvasScaler.scaleFactor = canvasScaler.GetComponent<RectTransform>().rect.width / 1920;
        }
    }

    /// <summary>
    /// Public entry that lets another component wait for GetInteractionData without starting the
    /// private coroutine itself.
    /// </summary>
    public IEnumerator GetInteractionDataBySLM()
    {
        yield return StartCoroutine(GetInteractionData());
    }

    /// <summary>
    /// Loads every JSON event file for the scene holding the Grid and attaches each EventList to
    /// the InteractionObject whose GameObject name matches the file name.
    /// </summary>
    private IEnumerator GetInteractionData()
    {
        // PCMSet is started without waiting outside the Lobby, so the event files below load
        // alongside it. The check uses the name recorded in Awake, not the scene currently loaded.
        if (currentSceneName != "Lobby")
        {
            StartCoroutine(PlayControllManager.instance.PCMSet());
        }

        //interaction 연결
        Grid sceneGrid = FindObjectOfType<Grid>();

        // With no Grid found, no event files are read and the coroutine ends without attaching
        // anything.
        if (sceneGrid != null)
        {
            Debug.LogError("EventData/" + sceneGrid.gameObject.scene.name);

            // Loads every TextAsset under Resources/EventData/<scene name>; each file's name has
            // to equal the name of the object it drives.
            var jsonData = Resources.LoadAll<TextAsset>("EventData/" + sceneGrid.gameObject.scene.name);
            yield return new WaitForFixedUpdate();

            Debug.Log("Read " + jsonData.Length);

            // Looks for the target in CharacterCache first, then in DisableObj, and only then with
            // GameObject.Find. GameObject.Find returns active objects only, which is why
            // DisableObj is checked before it.
            foreach (TextAsset eventFile in jsonData)
            {
                EventList eventList = JsonFileSystem.LoadJsonFile<EventList>(eventFile);

                if (CharacterCache.ContainsKey(eventFile.name))
                {
                    InteractionObject interactionObject = CharacterCache[eventFile.name].GetComponent<InteractionObject>();

                    if (interactionObject)
                    {
                        interactionObject.SetInteraction(eventList);

                        yield return null;
                    }
                }
                else if (DisableObj.ContainsKey(eventFile.name))
                {
                    InteractionObject interactionObject = DisableObj[eventFile.name].GetComponent<InteractionObject>();

                    if (interactionObject)
                    {
                        interactionObject.SetInteraction(eventList);

                        yield return null;
                    }
                }
                else
                {
                    // Files whose name matches no object, or whose object has no
                    // InteractionObject, are skipped without any message.
                    GameObject target = GameObject.Find(eventFile.name);

                    if (target)
                    {
                        InteractionObject interactionObject = target.GetComponent<InteractionObject>();

                        if (interactionObject)
                        {
                            Debug.Log("interaction set " + interactionObject.gameObject.name);
                            interactionObject.SetInteraction(eventList);

                            // Waits a frame after each attachment so a scene with many event files
                            // spreads the work over several frames.
                            yield return null;
                        }
                    }
                }
            }
        }
    }

    //상호작용을 호출하는 함수
    public IEnumerator EventHandler(EventData eventData, string evnetName, InteractionObject interactionObject, CharacterObject talkChar)
    {
        // Waits one fixed step and then starts the command list unless an event with the same name
        // is already running in either list. The event's own isCrtlBlock and isRay settings are
        // passed through to the full overload, which starts at index 0.
        yield return new WaitForFixedUpdate();

        if (!InProgressEvents.Contains(evnetName) && !InProgressEventsNoCrtlBlock.Contains(evnetName))
        {
            Debug.Log("Interation Start : " + eventData.interactionData.Count);
            yield return StartCoroutine(EventHandler(eventData.interactionData, evnetName, interactionObject.gameObject, interactionObject, talkChar, eventData.isCrtlBlock, eventData.isRay, 0));
        }
    }

    /// <summary>
    /// Runs one event's command strings in order, splitting each on "_" and switching on the first
    /// part. It registers the event before the loop and removes it afterwards. The loop ends at the
    /// end of the list, on a BREAK or other manual stop, or once the name has been taken out of the
    /// in-progress lists, for example by EnterScene.
    /// </summary>
    public IEnumerator EventHandler(
        List<string> itr,
        string evnetName,
        GameObject itrObj,
        InteractionObject interactionObject,
        CharacterObject talkChar = null,
        bool isCrtlBlock = false,
        bool isRay = false,
        int startIndex = 0)
    {
        List<string> forDelete = new List<string>();
        bool manualBreak = false;
        // Set to false by CAM_UNRESET; at the end the camera is reset only if a CAM MOVE or FOLLOW
        // ran and this is still true.
        bool resetCameraAtEnd = true;
        bool isCameraMove = false;

        // Callers may pass only the GameObject; its InteractionObject is then looked up, since its
        // hash is needed as the caller key below.
        if (interactionObject == null)
        {
            interactionObject = itrObj.GetComponent<InteractionObject>();
        }

        // The caller key is the InteractionObject's hash code, and cleanup removes this same value
        // from the caller lists.
        int callerKey = interactionObject.GetHashCode();

        // A control-blocking event adds its name to InProgressEvents and its caller key to both
        // caller lists, then waits 0.125 seconds before its first command. A non-blocking event
        // only adds its name to InProgressEventsNoCrtlBlock.
        if (isCrtlBlock)
        {
            InProgressEvents.Add(evnetName);
            EVTCallerCodeList.Add(callerKey);
            CRTLBlockCallerCodeList.Add(callerKey);
            yield return new WaitForSeconds(0.125f);
        }
        else
        {
            InProgressEventsNoCrtlBlock.Add(evnetName);
        }

        //조건이 만족돼 실행된 이벤트의 이름
        for (int i = 0; i < itr.Count && !manualBreak && (InProgressEvents.Contains(evnetName) || InProgressEventsNoCrtlBlock.Contains(evnetName)); i++)
        {
            if (isCrtlBlock)
            {
                Debug.Log("Interation :" + itr[i]);
            }
            string curr = itr[i];
            // Splitting on "_" means no argument can contain an underscore; for example
            // "MOVE_Mayo_LOCALPOS_(1,-2)_WAIT" gives five parts.
            string[] forSplitInteractionFunc = curr.Split('_');

            //string 쪼개서 상호작용을 진행
            switch (forSplitInteractionFunc[0])
            {
                // Format is TALK_speaker_style_value_text with an optional sixth part that is
                // either WAIT or a display time. Part 3 is parsed as a float and passed as Talk's
                // last argument, and part 4 is the text.
                case "TALK":
                case "LONGTALK":
                    {
                        Transform currTalkTr = null;
                        GameObject currTalkChar = null;

                        // "CurrPlayer!" means the character passed in as talkChar. Other names are
                        // looked up in CharacterCache and then with GameObject.Find, and if
                        // neither finds them the speaker is the interacting object itself.
                        if (forSplitInteractionFunc[1] == "CurrPlayer!")
                        {
                            currTalkTr = talkChar.transform;
                            currTalkChar = talkChar.gameObject;
                        }
                        else if (forSplitInteractionFunc[1] != "No" && CharacterCache.ContainsKey(forSplitInteractionFunc[1]))
                        {
                            currTalkTr = CharacterCache[forSplitInteractionFunc[1]].transform;
                            currTalkChar = CharacterCache[forSplitInteractionFunc[1]].gameObject;
                        }
                        else
                        {
                            currTalkChar = GameObject.Find(forSplitInteractionFunc[1]);
                            if (currTalkChar == null)
                            {
                                currTalkChar = itrObj.gameObject;
                            }
                            currTalkTr = currTalkChar.transform;
                        }

                        // The balloon is created under the first Canvas found among the speaker's
                        // children, so the speaker object needs one.
                        UI_TalkTR = currTalkChar.GetComponentInChildren<Canvas>().transform;

                        GameObject talkBallon = null;

                        // Part 2 picks the balloon style: THINK, SHOUT or CALL, with any other
                        // value giving the plain balloon. LONGTALK picks from the matching long
                        // set of prefabs.
                        if (forSplitInteractionFunc[0] == "TALK")
                        {
                            if (forSplitInteractionFunc[2] == "THINK")
                            {
                                talkBallon = Instantiate(ThinkDialogueBallonPrefab, UI_TalkTR);
                            }
                            else if (forSplitInteractionFunc[2] == "SHOUT")
                            {
                                talkBallon = Instantiate(ShoutDialogueBallonPrefab, UI_TalkTR);
                            }
                            else if (forSplitInteractionFunc[2] == "CALL")
                            {
                                talkBallon = Instantiate(TeleDialogueBallonPrefab, UI_TalkTR);
                            }
                            else
                            {
                                talkBallon = Instantiate(DialogueBallonPrefab, UI_TalkTR);
                            }
                        }
                        else
                        {
                            if (forSplitInteractionFunc[2] == "THINK")
                            {
                                talkBallon = Instantiate(ThinkLongDialogueBallonPrefab, UI_TalkTR);
                            }
                            else if (forSplitInteractionFunc[2] == "SHOUT")
                            {
                                talkBallon = Instantiate(ShoutLongDialogueBallonPrefab, UI_TalkTR);
                            }
                            else if (forSplitInteractionFunc[2] == "CALL")
                            {
                                talkBallon = Instantiate(TeleLongDialogueBallonPrefab, UI_TalkTR);
                            }
                            else
                            {
                                talkBallon = Instantiate(LongDialogueBallonPrefab, UI_TalkTR);
                            }
                        }

                        // Places the balloon according to where the speaker stands relative to the
                        // interacting object. If that object is missing or is the speaker itself,
                        // the first player is used instead. For example, a speaker at (3,1) with
                        // the object at (2,4) is lower and not to the left, so it gets rightdown.
                        BalloonPosType myDir = BalloonPosType.rightup;
                        if (itrObj != null && itrObj != currTalkChar)
                        {
                            if (currTalkTr.position.y < itrObj.transform.position.y)
                            {
                                if (currTalkTr.position.x >= itrObj.transform.position.x)
                                {
                                    myDir = BalloonPosType.rightdown;
                                }
                                else
                                {
                                    myDir = BalloonPosType.leftdown;
                                }
                            }
                            else
                            {
                                if (currTalkTr.position.x >= itrObj.transform.position.x)
                                {
                                    myDir = BalloonPosType.rightup;
                                }
                                else
                                {
                                    myDir = BalloonPosType.leftup;
                                }
                            }
                        }
                        else
                        {
                            if (currTalkTr.position.y < PlayControllManager.instance.GetFirstPlayer().transform.position.y)
                            {
                                if (currTalkTr.position.x >= PlayControllManager.instance.GetFirstPlayer().transform.position.x)
                                {
                                    myDir = BalloonPosType.rightdown;
                                }
                                else
                                {
                                    myDir = BalloonPosType.leftdown;
                                }
                            }
                            else
                            {
                                if (currTalkTr.position.x >= PlayControllManager.instance.GetFirstPlayer().transform.position.x)
                                {
                                    myDir = BalloonPosType.rightup;
                                }
                                else
                                {
                                    myDir = BalloonPosType.leftup;
                                }
                            }

                    }

                        // With WAIT as the sixth part, the handler waits for the whole Talk
                        // coroutine and destroys the balloon at once.
                        if (forSplitInteractionFunc.Length == 6 && forSplitInteractionFunc[5] == "WAIT")
                        {
                            if (forSplitInteractionFunc[0] == "TALK")
                            {
                                yield return StartCoroutine(talkBallon.GetComponent<DialogueBallon>().Talk(forSplitInteractionFunc[4], currTalkChar, true, 0, myDir, float.Parse(forSplitInteractionFunc[3])));
                            }
                            else
                            {
                                yield return StartCoroutine(talkBallon.GetComponent<DialogueBallon>().Talk(forSplitInteractionFunc[4], currTalkChar, true, 0, myDir, float.Parse(forSplitInteractionFunc[3])));
                            }
                            Destroy(talkBallon);
                        }
                        else
                        {
                            // Without WAIT, a TALK line starts Talk and moves on at once, while a
                            // LONGTALK line still waits for Talk to finish. The sixth part, when
                            // present, is parsed as the display time, and 1 is used if it is
                            // missing.
                            if (forSplitInteractionFunc[0] == "TALK")
                            {
                                StartCoroutine(talkBallon.GetComponent<DialogueBallon>().Talk(forSplitInteractionFunc[4], currTalkChar, false, (forSplitInteractionFunc.Length == 6) ? float.Parse(forSplitInteractionFunc[5]) : 1, myDir, float.Parse(forSplitInteractionFunc[3])));
                            }
                            else
                            {
                                yield return StartCoroutine(talkBallon.GetComponent<DialogueBallon>().Talk(forSplitInteractionFunc[4], currTalkChar, false, (forSplitInteractionFunc.Length == 6) ? float.Parse(forSplitInteractionFunc[5]) : 1, myDir, float.Parse(forSplitInteractionFunc[3])));
                            }
                            // The balloon is destroyed 0.25 seconds after its display time; with
                            // no sixth part that is 1.25 seconds after this line runs.
                            Destroy(talkBallon, (((forSplitInteractionFunc.Length == 6) ? float.Parse(forSplitInteractionFunc[5]) : 1) + 0.25f));
                        }

                        currTalkTr = null;
                        currTalkChar = null;
                        break;
                    }
                // Format is MOVE_target_mode_argument with an optional WAIT. MOVERUN behaves the
                // same but sets the run flag. A target that is not a character is moved as a plain
                // GameObject in the else branch below.
                case "MOVE":
                case "MOVERUN":
                    {
                        CharacterObject moveChar = null;

                        if (forSplitInteractionFunc[1] == "CurrPlayer!")
                        {
                            moveChar = talkChar;
                        }
                        else
                        {
                            if (CharacterCache.ContainsKey(forSplitInteractionFunc[1]))
                            {
                                moveChar = CharacterCache[forSplitInteractionFunc[1]];
                            }
                        }

                        // Setting newPathFlag and then waiting one frame and until isWalk clears
                        // gives the character's current walk time to stop before a new destination
                        // is given.
                        if (moveChar) moveChar.newPathFlag = true;

                        yield return null;

                        yield return new WaitUntil(()=>!moveChar || !moveChar.isWalk);

                        if (moveChar)
                        {
                            //이벤트를 수행하기 위해 일단 추적을 끊어야함,. 따라서 강제적인 적용 필요
                            if (moveChar is PlayerCharacter)
                            {
                                // The player's move and follow coroutines are stopped and cleared
                                // here so the event's path is not overridden by following the
                                // party.
                                PlayerCharacter plr = moveChar as PlayerCharacter;

                                if (plr.moveCor != null)
                                {
                                    StopCoroutine(plr.moveCor);
                                    plr.moveCor = null;
                                }

                                if (plr.followCor != null)
                                {
                                    StopCoroutine(plr.followCor);
                                    plr.followCor = null;
                                }
                            }
                            else
                            {
                                // An NPC's follow target is cleared for the same reason, so it
                                // stays on the event's path.
                                NonPlayerCharacter npc = moveChar as NonPlayerCharacter;

                                if (npc.GetFollowTarget() != null)
                                {
                                    npc.SetFollowTarget(null);
                                }
                            }

                            if (forSplitInteractionFunc[0] == "MOVERUN")
                            {
                                moveChar.applyRunFlag = true;
                            }

                            // LOCALPOS adds an integer offset to the current position, WORLDPOS
                            // goes to an absolute integer point, NAME or CHAR walks to a named
                            // object, and TELEPORT places the character directly. All of them
                            // except TELEPORT use GoToDestination.
                            switch (forSplitInteractionFunc[2])
                            {
                                case "LOCALPOS":
                                    {
                                        // Takes "(x, y)" and removes the brackets and spaces
                                        // before splitting on the comma. The parts are read with
                                        // int.Parse, so "(1, -2)" becomes an offset of (1,-2).
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace("(", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(")", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(" ", "");
                                        string[] spMovePos = forSplitInteractionFunc[3].Split(',');

                                        // With WAIT as the fifth part, the handler waits for
                                        // GoToDestination; otherwise the walk coroutine is stored
                                        // in gtdCor and the next command runs at once.
                                        if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                                        {
                                            yield return moveChar.gtdCor = StartCoroutine(moveChar.GoToDestination((moveChar.transform.position + new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1]))), true));
                                        }
                                        else
                                        {
                                            moveChar.gtdCor = StartCoroutine(moveChar.GoToDestination((moveChar.transform.position + new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1]))), true));
                                        }
                                        break;
                                    }
                                case "WORLDPOS":
                                    {
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace("(", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(")", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(" ", "");
                                        string[] spMovePos = forSplitInteractionFunc[3].Split(',');

                                        if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                                        {
                                            yield return moveChar.gtdCor = StartCoroutine(moveChar.GoToDestination(new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1])), true));
                                        }
                                        else
                                        {
                                            moveChar.gtdCor = StartCoroutine(moveChar.GoToDestination(new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1])), true));
                                        }
                                        break;
                                    }
                                case "NAME":
                                case "CHAR":
                                    {
                                        //캐릭 이름으로 이동
                                        GameObject target = GameObject.Find(forSplitInteractionFunc[3]);

                                        if (target)
                                        {
                                            CharacterObject targetChar = target.GetComponent<CharacterObject>();
                                            Vector3 pos = target.transform.position;

                                            if (targetChar)
                                            {
                                                // For a character target, the destination is one
                                                // step along its animator's DirX and DirY facing.
                                                // For example, a target at (5,5) with DirX 0 and
                                                // DirY -1 sends the mover to (5,4).
                                                pos = targetChar.transform.position + new Vector3(targetChar.myAnimator.GetFloat("DirX"), targetChar.myAnimator.GetFloat("DirY"));
                                            }
                                            else
                                            {
                                                Debug.Log("This is not Char");
                                            }

                                            // Only in the waiting form does the mover turn to face
                                            // the target character after it arrives.
                                            if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                                            {
                                                yield return moveChar.gtdCor = StartCoroutine(moveChar.GoToDestination(pos, true));

                                                if (targetChar)
                                                {
                                                    moveChar.TurnToDirection(targetChar.transform.position - moveChar.transform.position);
                                                }
                                            }
                                            else
                                            {
                                                moveChar.gtdCor = StartCoroutine(moveChar.GoToDestination(pos, true));
                                            }
                                        }
                                        break;
                                    }
                                case "TELEPORT":
                                    {
                                        // A comma in the argument means coordinates; anything else
                                        // is the name of an object, or "CurrPlayer!", whose
                                        // position is copied.
                                        if (forSplitInteractionFunc[3].Contains(","))
                                        {
                                            forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace("(", "");
                                            forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(")", "");
                                            forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(" ", "");
                                            string[] spMovePos = forSplitInteractionFunc[3].Split(',');

                                            moveChar.transform.position = new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1]));
                                        }
                                        else
                                        {
                                            GameObject target = null;

                                            if (forSplitInteractionFunc[3] == "CurrPlayer!" && talkChar)
                                            {
                                                target = talkChar.gameObject;
                                            }
                                            else
                                            {
                                                target = GameObject.Find(forSplitInteractionFunc[3]);
                                            }

                                            if (target)
                                            {
                                                moveChar.transform.position = target.transform.position;
                                                // Characters teleported to an object are snapped to
                                                // whole-number coordinates, for example (2.6, -1.4)
                                                // becomes (3,-1).
                                                moveChar.transform.position = new Vector3(Mathf.RoundToInt(moveChar.transform.position.x), Mathf.RoundToInt(moveChar.transform.position.y), Mathf.RoundToInt(moveChar.transform.position.z));
                                            }
                                        }

                                        // Waits one fixed step after the teleport before the next
                                        // command runs.
                                        yield return new WaitForFixedUpdate();
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // Used when the target name is not a cached character. The object is
                            // found by name and moved at once, with no pathing and no WAIT.
                            GameObject moveObj = GameObject.Find(forSplitInteractionFunc[1]);

                            switch (forSplitInteractionFunc[2])
                            {
                                case "LOCALPOS":
                                    {
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace("(", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(")", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(" ", "");
                                        string[] spMovePos = forSplitInteractionFunc[3].Split(',');
                                        // For plain objects LOCALPOS shifts the object directly by
                                        // the integer offset instead of walking it.
                                        moveObj.transform.position += new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1]));
                                        break;
                                    }
                                case "WORLDPOS":
                                    {
                                        //월드 좌표 x,y를 입력받아 순간이동
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace("(", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(")", "");
                                        forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(" ", "");
                                        string[] spMovePos = forSplitInteractionFunc[3].Split(',');
                                        moveObj.transform.position = new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1]));
                                        break;
                                    }
                                case "TELEPORT":
                                    {
                                        if (forSplitInteractionFunc[3].Contains(","))
                                        {
                                            forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace("(", "");
                                            forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(")", "");
                                            forSplitInteractionFunc[3] = forSplitInteractionFunc[3].Replace(" ", "");
                                            string[] spMovePos = forSplitInteractionFunc[3].Split(',');

                                            moveObj.transform.position = new Vector3(int.Parse(spMovePos[0]), int.Parse(spMovePos[1]));
                                        }
                                        else
                                        {
                                            GameObject target = null;

                                            if(forSplitInteractionFunc[3]=="CurrPlayer!" && talkChar)
                                            {
                                                target = talkChar.gameObject;
                                            }
                                            else
                                            {
                                                target = GameObject.Find(forSplitInteractionFunc[3]);
                                            }

                                            if (target)
                                            {
                                                // Unlike the character branch, a plain object keeps
                                                // the target's exact position without rounding.
                                                moveObj.transform.position = target.transform.position;
                                            }
                                        }

                                        yield return new WaitForFixedUpdate();
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Format is FOLLOW_npc_target, where target CANCLE clears following. The NPC is
                // read from CharacterCache by direct index, and characters that are not
                // NonPlayerCharacter are left as they are.
                case "FOLLOW":
                    {
                        CharacterObject moveChar = CharacterCache[forSplitInteractionFunc[1]];

                        if (moveChar is NonPlayerCharacter)
                        {
                            if (forSplitInteractionFunc[2] == "CANCLE")
                            {
                                (moveChar as NonPlayerCharacter).SetFollowTarget(null);
                            }
                            else if (CharacterCache.ContainsKey(forSplitInteractionFunc[2]))
                            {
                                CharacterObject forFollowTarget = CharacterCache[forSplitInteractionFunc[2]];

                                if (forFollowTarget != null)
                                {
                                    (moveChar as NonPlayerCharacter).SetFollowTarget(forFollowTarget.gameObject);
                                }
                                else
                                {
                                    (moveChar as NonPlayerCharacter).SetFollowTarget(null);
                                }
                            }
                        }
                        break;
                    }
                // Picks one of the labels after JUMP at random; Random.Range with int bounds
                // excludes the upper one, so the index is between 1 and Length-1.
                case "JUMP":
                    {
                        int forJump = UnityEngine.Random.Range(1, forSplitInteractionFunc.Length);
                        int forJumpIndex = -1;

                        foreach (string forItr in itr)
                        {
                            // Searches from the top of the list for the first line containing both
                            // "BRANCH" and the chosen label. Because the index starts at -1 and
                            // rises after each miss, i ends one before the match, and the loop's
                            // i++ lands on the BRANCH line, which no case acts on.
                            if (forItr.Contains("BRANCH") && forItr.Contains(forSplitInteractionFunc[forJump]))
                            {
                                i = forJumpIndex;
                                break;
                            }
                            forJumpIndex++;
                        }

                        break;
                    }
                // Format is JUMPEVENT_eventName. It starts the named satisfied event as a new
                // handler and sets manualBreak so this one ends. The new handler first waits a
                // fixed step, and this handler's cleanup runs before that wait is over.
                case "JUMPEVENT":
                    {
                        if (forSplitInteractionFunc.Length == 2 && interactionObject.satisfiedEvents.ContainsKey(forSplitInteractionFunc[1]))
                        {
                            StartCoroutine(EventHandler(interactionObject.satisfiedEvents[forSplitInteractionFunc[1]], forSplitInteractionFunc[1], interactionObject, talkChar));

                            manualBreak = true;
                        }
                        break;
                    }
                // Format is RESULT_key. It applies interactionObject.eventResult[key] in order:
                // conditions added, conditions lowered by one, conditions removed, NPC-to-player
                // and player-to-NPC changes, items added and removed, memories, object
                // destruction, and finally an optional checkpoint save.
                case "RESULT":
                    {
                        if (interactionObject != null && interactionObject.eventResult.ContainsKey(forSplitInteractionFunc[1]))
                        {
                            foreach (string evnts in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultCompleteEvent)
                            {
                                GameManager.instance.AddCondition(evnts);
                            }

                            // Each name is lowered by one count and removed at zero or below. For
                            // example, a count of 2 becomes 1, and a count of 1 is removed.
                            // ChangeCondition is raised after each change.
                            foreach (string evnts in interactionObject.eventResult[forSplitInteractionFunc[1]].RemoveOneCompleteEvent)
                            {
                                if (GameManager.instance.completedEvnets.ContainsKey(evnts))
                                {
                                    GameManager.instance.completedEvnets[evnts]--;

                                    if (GameManager.instance.completedEvnets[evnts] <= 0)
                                    {
                                        GameManager.instance.completedEvnets.Remove(evnts);
                                    }

                                    ChangeCondition(evnts);

                                }
                            }
                            // Drops the whole count regardless of its value and raises
                            // ChangeCondition for each name it removed.
                            foreach (string evnts in interactionObject.eventResult[forSplitInteractionFunc[1]].RemoveAllCompleteEvent)
                            {
                                if (GameManager.instance.completedEvnets.ContainsKey(evnts))
                                {
                                    GameManager.instance.completedEvnets.Remove(evnts);
                                    ChangeCondition(evnts);
                                }
                            }

                            // Names already backed by a PlayerCharacter just join the first
                            // player's team. Other names swap their NonPlayerCharacter component
                            // for a player component on the same GameObject.
                            foreach (string evnt in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultFromNpcToPc)
                            {
                                if (GameManager.instance.CharacterCache.ContainsKey(evnt))
                                {
                                    if (GameManager.instance.CharacterCache[evnt] is PlayerCharacter)
                                    {
                                        PlayControllManager.instance.BringInAsTeam(PlayControllManager.instance.GetFirstPlayer(), GameManager.instance.CharacterCache[evnt] as PlayerCharacter);
                                    }
                                    else
                                    {
                                        NonPlayerCharacter forDestroyNPC = GameManager.instance.CharacterCache[evnt] as NonPlayerCharacter;

                                        if (forDestroyNPC != null)
                                        {
                                            GameObject forBackupGameObject = forDestroyNPC.gameObject;
                                            RuntimeAnimatorController[] forBackupAnimator = forDestroyNPC.eventAnimator;

                                            // Unity destroys a component at the end of the frame,
                                            // so the following frame wait lets the NPC component
                                            // go before the player component is added.
                                            Destroy(forDestroyNPC);

                                            yield return null;

                                            PlayerCharacter plr = null;

                                            // The GameObject's name chooses which player subclass
                                            // is added, and a name with no match gets a plain
                                            // PlayerCharacter.
                                            if (forBackupGameObject.name == "Main cha!")
                                            {
                                                plr = forBackupGameObject.AddComponent<MainCharacter>();
                                            }
                                            else if (forBackupGameObject.name == "Barabin")
                                            {
                                                plr = forBackupGameObject.AddComponent<BarabinCharacter>();
                                            }
                                            else if (forBackupGameObject.name == "Heayun")
                                            {
                                                plr = forBackupGameObject.AddComponent<PlayerCharacter>();
                                                plr.isFloatOnWater = true;
                                            }
                                            else if (forBackupGameObject.name == "Baramil")
                                            {
                                                plr = forBackupGameObject.AddComponent<BaramilCharacter>();
                                            }
                                            else if (forBackupGameObject.name == "Mayo")
                                            {
                                                plr = forBackupGameObject.AddComponent<MayoCharacter>();
                                            }
                                            else
                                            {
                                                plr = forBackupGameObject.AddComponent<PlayerCharacter>();
                                            }

                                            if (plr)
                                            {
                                                // The NPC's eventAnimator array is copied to the new
                                                // player component before it joins the team.
                                                plr.eventAnimator = forBackupAnimator; PlayControllManager.instance.BringInAsTeam(PlayControllManager.instance.GetFirstPlayer(), plr);
                                            }

                                            yield return null;
                                        }
                                    }
                                }
                            }

                            // Names are looked up in CharacterCache; "CurrPlayer!" instead means
                            // talkChar when it is a PlayerCharacter. Anything that is not a player
                            // is skipped.
                            foreach (string evnt in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultFromPcToNpc)
                            {
                                PlayerCharacter fromPlayer = null;

                                if (GameManager.instance.CharacterCache.ContainsKey(evnt))
                                {
                                    fromPlayer = GameManager.instance.CharacterCache[evnt] as PlayerCharacter;
                                }
                                else if (evnt == "CurrPlayer!" && talkChar != null)
                                {
                                    fromPlayer = talkChar as PlayerCharacter;
                                }

                                if (fromPlayer)
                                {
                                    // The player leaves the party before its component is
                                    // destroyed. The frame wait then lets the destroy finish
                                    // before the NonPlayerCharacter component is added.
                                    PlayControllManager.instance.GetOutOfParty(fromPlayer);

                                    GameObject forBackupGameObject = fromPlayer.gameObject;

                                    Destroy(fromPlayer);

                                    yield return null;
                                    forBackupGameObject.AddComponent<NonPlayerCharacter>();

                                    yield return null;
                                }
                            }

                            // Each entry is "item:count". For example, "Key:3" adds Key three
                            // times, while an entry without exactly one colon adds nothing.
                            foreach (string evnt in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultAcquireItem)
                            {
                                string[] itemData = evnt.Split(':');
                                for (int forItemGet = 0; itemData.Length == 2 && forItemGet < int.Parse(itemData[1]); forItemGet++)
                                {
                                    InventoryManager.instance.AddItem(itemData[0]);
                                }
                            }

                            // Text after a colon is ignored here, and one RemoveItem call is made
                            // for each entry.
                            foreach (string evnt in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultRemoveItem)
                            {
                                string[] itemData = evnt.Split(':');
                                InventoryManager.instance.RemoveItem(itemData[0]);
                            }

                            foreach (string evnt in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultAddMemory)
                            {
                                AddMemoryEvent(evnt);
                            }

                            foreach (string evnt in interactionObject.eventResult[forSplitInteractionFunc[1]].ResultDestroyFo)
                            {
                                GameObject forDestroy = GameObject.Find(evnt);
                                if (forDestroy)
                                {
                                    Destroy(forDestroy);
                                }
                            }

                            // Waits one frame before saving so the changes made above this frame
                            // are in place first.
                            if (interactionObject.eventResult[forSplitInteractionFunc[1]].ResultSaveCheckPoint)
                            {
                                yield return null;
                                SaveManager.instance.SaveCheckPointByEventHandler();
                            }
                        }
                        break;
                    }
                // The second part chooses the camera action. MOVE and FOLLOW mark the camera as
                // moved, so it is reset when the event ends unless UNRESET appeared earlier.
                case "CAM":
                    {
                        switch (forSplitInteractionFunc[1])
                        {
                            case "UNRESET":
                                {
                                    resetCameraAtEnd = false;
                                    break;
                                }
                            case "MOVE":
                                {
                                    isCameraMove = true;

                                    // A target written as "(x,y)" is read as coordinates and each
                                    // value is truncated to an integer, so "(3.7,-1.2)" becomes
                                    // (3,-1). Any other text is taken as an object name.
                                    if ((forSplitInteractionFunc[2].Contains("(") && forSplitInteractionFunc[2].Contains(")") && forSplitInteractionFunc[2].Contains(",")))
                                    {
                                        Vector2 movePos;
                                        forSplitInteractionFunc[2] = forSplitInteractionFunc[2].Replace("(", "");
                                        forSplitInteractionFunc[2] = forSplitInteractionFunc[2].Replace(")", "");
                                        forSplitInteractionFunc[2] = forSplitInteractionFunc[2].Replace(" ", "");
                                        string[] spMovePos = forSplitInteractionFunc[2].Split(',');
                                        movePos = new Vector2((int)float.Parse(spMovePos[0]), (int)float.Parse(spMovePos[1]));

                                        CameraManager.instance.targetPos = movePos;
                                        CameraManager.instance.SetCamTargetJustMove(null);
                                        // A speed of 0 snaps the camera straight to the point and
                                        // skips the WAIT check.
                                        if(float.Parse(forSplitInteractionFunc[3]) == 0)
                                        {
                                            CameraManager.instance.transform.position = movePos;
                                            break;
                                        }

                                        // With WAIT as the fifth part, the handler blocks until
                                        // the camera is within one unit of the point.
                                        if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                                        {
                                            yield return new WaitUntil(() => Vector2.Distance(CameraManager.instance.transform.position, movePos) <= 1 );
                                        }
                                    }
                                    else
                                    {
                                        GameObject target = GameObject.Find(forSplitInteractionFunc[2]);
                                        if (target)
                                        {
                                            // For an object target a speed of 0 calls SetCamTarget
                                            // with true and returns at once; otherwise it uses
                                            // false and can wait within one unit of the object.
                                            if (float.Parse(forSplitInteractionFunc[3]) == 0)
                                            {
                                                CameraManager.instance.SetCamTarget(target,true);
                                                break;
                                            }

                                            CameraManager.instance.SetCamTarget(target,false);

                                            if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                                            {
                                                yield return new WaitUntil(() =>
                                                {
                                                    return Vector2.Distance(CameraManager.instance.transform.position, target.transform.position) <= 1;
                                                });
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Format is CAM_FOLLOW_object_value_value with an optional sixth part
                            // WAIT, which blocks until the camera is within one unit of the
                            // object.
                            case "FOLLOW":
                                {
                                    isCameraMove = true;

                                    GameObject target = GameObject.Find(forSplitInteractionFunc[2]);
                                    CameraManager.instance.SetCamTarget(target,false);
                                    float.Parse(forSplitInteractionFunc[3]);

                                    if (forSplitInteractionFunc.Length == 6 && forSplitInteractionFunc[5] == "WAIT")
                                    {
                                        yield return new WaitUntil(() => { return Vector2.Distance(CameraManager.instance.transform.position, target.transform.position) <= 1; });
                                    }
                                    break;
                                }
                            case "FRAME":
                                {
                                    break;
                                }
                            // Format is CAM_SHAKE_float_int_float with an optional sixth WAIT. The
                            // three values go to ShakeCamCoroutine in order, and ZOOM below passes
                            // the same layout to ZoomCamCoroutine.
                            case "SHAKE":
                                {
                                    if (forSplitInteractionFunc.Length == 6 && forSplitInteractionFunc[5] == "WAIT")
                                    {
                                        yield return StartCoroutine(CameraManager.instance.ShakeCamCoroutine(float.Parse(forSplitInteractionFunc[2]), int.Parse(forSplitInteractionFunc[3]), float.Parse(forSplitInteractionFunc[4])));
                                    }
                                    else
                                    {
                                        StartCoroutine(CameraManager.instance.ShakeCamCoroutine(float.Parse(forSplitInteractionFunc[2]), int.Parse(forSplitInteractionFunc[3]), float.Parse(forSplitInteractionFunc[4])));
                                    }
                                    break;
                                }
                            case "ZOOM":
                                {
                                    if (forSplitInteractionFunc.Length == 6 && forSplitInteractionFunc[5] == "WAIT")
                                    {
                                        yield return StartCoroutine(CameraManager.instance.ZoomCamCoroutine(float.Parse(forSplitInteractionFunc[2]), int.Parse(forSplitInteractionFunc[3]), float.Parse(forSplitInteractionFunc[4])));
                                    }
                                    else
                                    {
                                        StartCoroutine(CameraManager.instance.ZoomCamCoroutine(float.Parse(forSplitInteractionFunc[2]), int.Parse(forSplitInteractionFunc[3]), float.Parse(forSplitInteractionFunc[4])));
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                // TURNOFF and NOFADEOUT call the two stop methods. VOLUME_value_time changes the
                // volume and can wait that time. Any other form is MUSIC_track_fade with an
                // optional fourth part WAIT.
                case "MUSIC":
                    {
                        if (forSplitInteractionFunc.Length == 2 && forSplitInteractionFunc[1] == "TURNOFF")
                        {
                            SoundManager.instance.Stop();
                        }
                        else if (forSplitInteractionFunc.Length == 2 && forSplitInteractionFunc[1] == "NOFADEOUT")
                        {
                            SoundManager.instance.StopNoFadeOut();
                        }
                        else if (forSplitInteractionFunc.Length >= 4 && forSplitInteractionFunc[1] == "VOLUME")
                        {
                            // The third part is also the wait length when the fifth part is WAIT.
                            SoundManager.instance.AudioVolumeChanged(float.Parse(forSplitInteractionFunc[2]), float.Parse(forSplitInteractionFunc[3]));
                            if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                            {
                                yield return new WaitForSeconds(float.Parse(forSplitInteractionFunc[3]));
                            }
                        }
                        else if (float.Parse(forSplitInteractionFunc[2]) == 0)
                        {
                            // With a fade of 0, the switch waits for SoundManager's next beat and
                            // then stops the current track without a fade before starting the new
                            // one.
                            yield return StartCoroutine(SoundManager.instance.WaitNextBeat(115));

                            SoundManager.instance.StopNoFadeOut();
                            SoundManager.instance.PlayMusic(forSplitInteractionFunc[1], float.Parse(forSplitInteractionFunc[2]));
                        }
                        else
                        {
                            // With a nonzero fade and WAIT as the fourth part, the handler waits
                            // that many seconds after starting the track.
                            SoundManager.instance.PlayMusic(forSplitInteractionFunc[1], float.Parse(forSplitInteractionFunc[2]));

                            if (forSplitInteractionFunc.Length == 4 && forSplitInteractionFunc[3] == "WAIT")
                            {
                                yield return new WaitForSeconds(float.Parse(forSplitInteractionFunc[2]));
                            }
                        }
                        break;
                    }
                case "SOUND":
                    {
                        //SOUND_1_OBJ_ObJectname
                        //SOUND_1_POS_(X,Y)
                        //SOUND_1_PLAYER
                        if(forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[3] == "OBJ" && GameObject.Find(forSplitInteractionFunc[4]))
                        {
                            // GameObject.Find runs once in the check above and again here for the
                            // same name.
                            SoundManager.instance.PlaySound(forSplitInteractionFunc[1], float.Parse(forSplitInteractionFunc[2]), GameObject.Find(forSplitInteractionFunc[4]).transform.position, false);
                        }
                        else if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[3] == "POS" && forSplitInteractionFunc[4].Split(',').Length == 2)
                        {
                            string[] spMovePos = forSplitInteractionFunc[4].Replace("(", "").Replace(")", "").Split(',');
                            SoundManager.instance.PlaySound(forSplitInteractionFunc[1], float.Parse(forSplitInteractionFunc[2]), new Vector2(float.Parse(spMovePos[0]), float.Parse(spMovePos[1])), false);
                        }
                        else
                        {
                            // With no usable OBJ or POS argument, the sound plays at the
                            // interacting object, then at talkChar, then at this manager's own
                            // position, whichever exists first.
                            SoundManager.instance.PlaySound(forSplitInteractionFunc[1], float.Parse(forSplitInteractionFunc[2]), (itrObj != null) ? itrObj.transform.position : (talkChar != null ? talkChar.transform.position : transform.position), false);
                        }
                        break;
                    }
                // Starts a non-additive scene load. EnterScene clears every in-progress list, so
                // this loop's condition fails and the event ends after this command.
                case "SCENE":
                    {
                        EnterScene(forSplitInteractionFunc[1], false);
                        break;
                    }
                case "WAIT":
                    {
                        //WAIT_n //초
                        if(forSplitInteractionFunc.Length == 2 && forSplitInteractionFunc[1] != "")
                        {
                            // The wait is an absolute deadline, Time.time plus the given seconds.
                            // For example, WAIT_1.5 at time 10 waits until time 11.5.
                            float waitTime = Time.time + float.Parse(forSplitInteractionFunc[1]);

                            // Either wait also ends early once the event's name leaves its
                            // in-progress list, for example after a scene change.
                            if (isCrtlBlock)
                            {
                                yield return new WaitWhile(() =>
                                {
                                    return (InProgressEvents.Contains(evnetName) && Time.time <= waitTime);
                                });

                                // If a blocking event was removed during the wait, manualBreak
                                // stops the loop before any later command runs.
                                if (!InProgressEvents.Contains(evnetName))
                                {
                                    Debug.Break();
                                    manualBreak = true;
                                }
                            }
                            else
                            {
                                yield return new WaitWhile(() =>
                                {
                                    if (InProgressEventsNoCrtlBlock.Contains(evnetName) && Time.time <= waitTime)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                });
                            }
                        }
                        break;
                    }
                // Ends the loop after this step, and cleanup still runs.
                case "BREAK":
                    {
                        manualBreak = true;
                        break;
                    }
                // Format is CHOICE_speaker_title followed by option and label pairs. Options sit
                // at odd indices from 3 and labels at the even index after each. For example,
                // "CHOICE_No_Guide_Yes_Y_No_N" shows "Yes" and "No", and their labels are Y and N.
                case "CHOICE":
                case "LONGCHOICE":
                    {
                        Transform speakerTr = null;
                        GameObject speakerChar = null;

                        if (forSplitInteractionFunc[1] == "CurrPlayer!")
                        {
                            speakerTr = talkChar.transform;
                            speakerChar = talkChar.gameObject;
                        }
                        else if (forSplitInteractionFunc[1] != "No" && CharacterCache.ContainsKey(forSplitInteractionFunc[1]))
                        {
                            speakerTr = CharacterCache[forSplitInteractionFunc[1]].transform;
                            speakerChar = CharacterCache[forSplitInteractionFunc[1]].gameObject;
                        }
                        else
                        {
                            speakerChar = GameObject.Find(forSplitInteractionFunc[1]);
                            if (speakerChar == null)
                            {
                                speakerChar = itrObj;
                            }
                            speakerTr = speakerChar.transform;
                        }

                        // Stops this command if no speaker position was found, as the existing
                        // note says.
                        if (speakerTr == null)
                        {
                            break; //상호작용 텍스트를 가져다 사용할 수 없으면 즉시 종료함.
                        }

                        // As with TALK, the selection balloon is placed under the first child
                        // Canvas of the speaker.
                        UI_TalkTR = speakerChar.GetComponentInChildren<Canvas>().transform;

                        SelectionBallon ballonObj = Instantiate(
                                (forSplitInteractionFunc[0] == "CHOICE" ?
                                SelectBallonPrefab : SelectLongBallonPrefab)
                                , UI_TalkTR).GetComponent<SelectionBallon>();

                        BalloonPosType myDir;

                        // Uses the same placement as TALK but always compares against the
                        // interacting object and never against the first player.
                        if (speakerTr.position.y < itrObj.transform.position.y)
                        {
                            if (speakerTr.position.x >= itrObj.transform.position.x)
                            {
                                myDir = BalloonPosType.rightdown;
                            }
                            else
                            {
                                myDir = BalloonPosType.leftdown;
                            }
                        }
                        else
                        {
                            if (speakerTr.position.x >= itrObj.transform.position.x)
                            {
                                myDir = BalloonPosType.rightup;
                            }
                            else
                            {
                                myDir = BalloonPosType.leftup;
                            }
                        }

                        string forTalkScrap = "";
                        int forTalkCount = 0;

                        // Joins the option texts one per line and counts them; the count sets how
                        // many selection buttons Select prepares.
                        for (int forTalk = 3; forTalk < forSplitInteractionFunc.Length; forTalk++)
                        {
                            if (forTalk % 2 == 1)
                            {
                                forTalkScrap += forSplitInteractionFunc[forTalk] + "\n";
                                forTalkCount++;
                            }
                        }

                        yield return StartCoroutine(ballonObj.Select(forTalkCount, speakerChar, myDir));

                        // The title and the option text are set after Select returns, and the
                        // first button starts highlighted.
                        ballonObj.currentBallonObj.NameText.text = forSplitInteractionFunc[2];
                        ballonObj.currentBallonObj.DialogueText.text = forTalkScrap;
                        ballonObj.currentBallonObj.selectionButton[0].gameObject.SetActive(true);

                        // The half-second pause keeps the key press that opened the choice from
                        // being read as the answer.
                        yield return new WaitForSeconds(0.5f);

                        int currButnNum = 0;

                        // Polls input each frame. Submit or the A button closes the balloon and
                        // confirms, down moves the highlight toward the last option, and up moves
                        // it back. A move past either end is ignored, but the ChoiceIntervalTime
                        // pause still applies.
                        while (true)
                        {
                            if (Input.GetButtonDown("Submit") || Input.GetButtonDown("A Button"))
                            {
                                ballonObj.currentBallonObj.ani.SetBool("Open", false);
                                yield return new WaitForSeconds(0.2f);
                                break;
                            }

                            if (Input.GetAxisRaw("Vertical") < 0)
                            {
                                if ((currButnNum + 1) < forTalkCount)
                                {
                                    ballonObj.currentBallonObj.selectionButton[currButnNum++].gameObject.SetActive(false);
                                    ballonObj.currentBallonObj.selectionButton[currButnNum].gameObject.SetActive(true);
                                    SoundManager.instance.PlayVoiceSound(speakerChar.name, speakerTr.position);
                                }
                                yield return new WaitForSeconds(GameManager.instance.ChoiceIntervalTime);
                            }
                            else if (Input.GetAxisRaw("Vertical") > 0)
                            {
                                if ((currButnNum - 1) >= 0)
                                {
                                    ballonObj.currentBallonObj.selectionButton[currButnNum--].gameObject.SetActive(false);
                                    ballonObj.currentBallonObj.selectionButton[currButnNum].gameObject.SetActive(true);
                                    SoundManager.instance.PlayVoiceSound(speakerChar.name, speakerTr.position);
                                }
                                yield return new WaitForSeconds(GameManager.instance.ChoiceIntervalTime);
                            }

                            yield return null;
                        }

                        Debug.LogError(forSplitInteractionFunc[(currButnNum + 1) * 2 + 2] + " // " + ((currButnNum + 1) * 2 + 2));

                        // The chosen option n has its label at index 2n+4; option 0 reads index 4
                        // and option 1 reads index 6. The first line containing "BRANCH" and that
                        // label becomes i, and the loop's i++ then continues just after it.
                        for (int forJump = 0; forJump < itr.Count; forJump++)
                        {
                            if (itr[forJump].Contains("BRANCH") && itr[forJump].Contains(forSplitInteractionFunc[(currButnNum + 1) * 2 + 2]))
                            {
                                i = forJump;
                                break;
                            }
                        }

                        // The selection balloon is destroyed after the jump target has been set,
                        // whether or not a branch matched.
                        Destroy(ballonObj.gameObject);

                        break;
                    }
                // Format is ACT_target_action with optional seconds and WAIT. "CurrPlayer!" means
                // talkChar, "No" means the interacting object's character, and other names come
                // from CharacterCache. If none of these gives a character, the name is looked up
                // as a plain object with an Animator.
                case "ACT":
                    {
                        CharacterObject actChar = null; // 액트를 사용할 캐릭터

                        if (forSplitInteractionFunc[1] == "CurrPlayer!")
                        {
                            actChar = talkChar;
                        }
                        else if (forSplitInteractionFunc[1] == "No")
                        {
                            actChar = itrObj.GetComponent<CharacterObject>();
                        }
                        else if (CharacterCache.ContainsKey(forSplitInteractionFunc[1]))
                        {
                            actChar = CharacterCache[forSplitInteractionFunc[1]];
                        }
                        else
                        {
                            actChar = null;
                        }

                        Animator targetAnimator = null;

                        if (actChar != null)
                        {
                            targetAnimator = actChar.myAnimator;
                        }
                        else
                        {
                            GameObject actObj = GameObject.Find(forSplitInteractionFunc[1]);
                            if (actObj)
                            {
                                targetAnimator = actObj.GetComponent<Animator>();
                            }
                        }

                        // The four TurnTo actions are handled as direction turns and need a
                        // character. Any other action is treated as the name of an animator
                        // trigger.
                        if (actChar != null && targetAnimator != null &&
                            (forSplitInteractionFunc[2] == "TurnToUp" || forSplitInteractionFunc[2] == "TurnToDown" ||
                            forSplitInteractionFunc[2] == "TurnToLeft" || forSplitInteractionFunc[2] == "TurnToRight"))
                        {
                            switch (forSplitInteractionFunc[2])
                            {
                                case "TurnToUp":
                                    {
                                        actChar.TurnToDirection(Vector2.up);
                                        break;
                                    }
                                case "TurnToDown":
                                    {
                                        actChar.TurnToDirection(Vector2.down);
                                        break;
                                    }
                                case "TurnToLeft":
                                    {
                                        actChar.TurnToDirection(Vector2.left);
                                        break;
                                    }
                                case "TurnToRight":
                                    {
                                        actChar.TurnToDirection(Vector2.right);
                                        break;
                                    }
                            }
                        }
                        else if(targetAnimator != null)
                        {
                            // A trigger is set only if the animator has a parameter with that name
                            // and the Trigger type, so an unknown action sets nothing.
                            bool actCmplt = false;

                            if (targetAnimator)
                            {
                                AnimatorControllerParameter[] actParams = targetAnimator.parameters;

                                for (int forAct = 0; forAct < actParams.Length; forAct++)
                                {
                                    if (actParams[forAct].name == forSplitInteractionFunc[2] &&
                                        actParams[forAct].type == AnimatorControllerParameterType.Trigger)
                                    {
                                        targetAnimator.SetTrigger(forSplitInteractionFunc[2]);
                                        actCmplt = true;
                                        break;
                                    }
                                }
                            }

                            // If no trigger matched on a character, the handler waits for
                            // WhenActEventAnimationFunc and then searches the same animator's
                            // parameters again once.
                            if (!actCmplt && actChar != null)
                            {
                                yield return StartCoroutine(actChar.WhenActEventAnimationFunc());

                                AnimatorControllerParameter[] actParams = targetAnimator.parameters;

                                for (int forAct = 0; forAct < actParams.Length; forAct++)
                                {
                                    if (actParams[forAct].name == forSplitInteractionFunc[2] &&
                                        actParams[forAct].type == AnimatorControllerParameterType.Trigger)
                                    {
                                        targetAnimator.SetTrigger(forSplitInteractionFunc[2]);
                                        actCmplt = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // The wait happens whether or not any turn or trigger was applied.
                        if (forSplitInteractionFunc.Length == 5 && forSplitInteractionFunc[4] == "WAIT")
                        {
                            //ACT_CurrPlayer!_HIT_0.5_WAIT
                            yield return new WaitForSeconds(float.Parse(forSplitInteractionFunc[3]));
                        }

                        targetAnimator = null;
                        actChar = null;

                        break;
                    }
                // Lists number and label pairs as "number/label" parts, with "DEFALUT/label" as a
                // fallback. A TELEPHONE second part shows the phone object first, and the Dial
                // component is read from TelephoneObject in both cases.
                case "DIAL":
                    {
                        if(forSplitInteractionFunc[1] == "TELEPHONE")
                        {
                            TelephoneObject.SetActive(true);
                        }

                        Dial currDial = TelephoneObject.GetComponent<Dial>();

                        string currCaller = "";
                        bool noCallerMatched = true;

                        // Collects the number side of every part containing a slash and passes the
                        // list to MakeCall.
                        List<string> dialOptions = new List<string>();

                        foreach (string dialScrap in forSplitInteractionFunc)
                        {
                            if (dialScrap.Contains("/"))
                            {
                                dialOptions.Add(dialScrap.Split('/')[0]);
                            }
                        }

                        // Waits for the whole call. Afterwards the loop below checks either the
                        // cancel flag or the dialled number, and it breaks on its first pass in
                        // both cases.
                        yield return StartCoroutine(currDial.MakeCall(itrObj.gameObject, dialOptions));

                        while (true)
                        {
                            // A cancelled call resets the dial and ends the whole event through
                            // manualBreak.
                            if (currDial.isCancleACall)
                            {
                                if (currDial)
                                {
                                    currDial.Init();
                                }

                                Debug.Log("BREAK!!!!");
                                manualBreak = true;
                                break;
                            }
                            else
                            {
                                // Finds the label paired with the dialled number; for example,
                                // with "112/Police" and the number "112", the label is Police.
                                foreach (string dialScrap in forSplitInteractionFunc)
                                {
                                    if (dialScrap.Contains("/"))
                                    {
                                        Debug.Log(dialScrap.Split('/')[0]);
                                        if (dialScrap.Split('/')[0] == currDial.currentNumberString)
                                        {
                                            currCaller = dialScrap.Split('/')[1];
                                            break;
                                        }
                                    }
                                }

                                Debug.Log("call " + currDial.currentNumberString + "//BRANCH_" + currCaller);

                                // Jumps to the first line containing "BRANCH_" plus the label.
                                // noCallerMatched stays true if no label was found or no line
                                // matched.
                                for (int forDialJump = 0; currCaller != "" && forDialJump < itr.Count; forDialJump++)
                                {
                                    if (itr[forDialJump].Contains("BRANCH_" + currCaller))
                                    {
                                        i = forDialJump;
                                        noCallerMatched = false;
                                        break;
                                    }
                                }

                                // When nothing matched, the label from the DEFALUT part is used
                                // instead, and the second search below jumps to its branch.
                                if (noCallerMatched) //동일한 케이스가 없다면
                                {
                                    foreach (string forDefault in forSplitInteractionFunc)
                                    {
                                        if (forDefault.Contains("DEFALUT/"))
                                        {
                                            currCaller = forDefault.Split('/')[1];
                                            break;
                                        }
                                    }
                                }

                                for (int forDialJump = 0; currCaller != "" && forDialJump < itr.Count; forDialJump++)
                                {
                                    if (itr[forDialJump].Contains("BRANCH_" + currCaller))
                                    {
                                        i = forDialJump;
                                        break;
                                    }
                                }

                                // The dial is reset after either jump so the next call starts from
                                // a clean state.
                                if (currDial)
                                {
                                    currDial.Init();
                                }

                                break;

                            }
                        }
                        break;
                    }
                // Maps the second part to a SystemMessages value; an unknown name keeps the
                // FIRSTMOVE default set above.
                case "MSG":
                    {
                        //표기하고싶은 시스템 메시지를 정리해서 컨트롤하는 곳
                        SystemMessages currMsg = SystemMessages.FIRSTMOVE;

                        switch (forSplitInteractionFunc[1])
                        {
                            case "FIRSTMOVE":
                                {
                                    currMsg = SystemMessages.FIRSTMOVE;
                                    break;
                                }
                            case "ABUTTON":
                                {
                                    currMsg = SystemMessages.ABUTTON;
                                    break;
                                }
                            case "BBUTTON":
                                {
                                    currMsg = SystemMessages.BBUTTON;
                                    break;
                                }
                            case "XBUTTON":
                                {
                                    currMsg = SystemMessages.XBUTTON;
                                    break;
                                }
                            case "YBUTTON":
                                {
                                    currMsg = SystemMessages.YBUTTON;
                                    break;
                                }
                            case "SELECTANSER":
                                {
                                    currMsg = SystemMessages.SELECTANSER;
                                    break;
                                }
                            case "CHARACHANGE":
                                {
                                    currMsg = SystemMessages.CHARACHANGE;
                                    break;
                                }
                            case "RUNSFT":
                                {
                                    currMsg = SystemMessages.RUNSFT;
                                    break;
                                }
                            case "TOGETHER":
                                {
                                    currMsg = SystemMessages.TOGETHER;
                                    break;
                                }
                            case "SEPARATE":
                                {
                                    currMsg = SystemMessages.SEPARATE;
                                    break;
                                }
                            case "TABFORMANUAL":
                                {
                                    currMsg = SystemMessages.TABFORMANUAL;
                                    break;
                                }
                            case "HALLWAYTUTO":
                                {
                                    currMsg = SystemMessages.HALLWAYTUTO;
                                    break;
                                }
                        }

                        // With WAIT as the third part, the handler waits for the message display
                        // to finish.
                        if (forSplitInteractionFunc.Length == 3 && forSplitInteractionFunc[2] == "WAIT")
                        {
                            yield return StartCoroutine(UIManager.instance.IndicateSystemMessage(currMsg));
                        }
                        else
                        {
                            StartCoroutine(UIManager.instance.IndicateSystemMessage(currMsg));
                        }
                        break;
                    }
            }
        }

        if (TalkDic != null)
        {
            foreach (string del in forDelete)
            {
                if (TalkDic.ContainsKey(del))
                {
                    Destroy(TalkDic[del].gameObject);
                    TalkDic.Remove(del);
                }

                if (LongTalkDic.ContainsKey(del))
                {
                    Destroy(LongTalkDic[del].gameObject);
                    LongTalkDic.Remove(del);
                }
            }
        }

        // Undoes the registration made before the loop. List.Remove drops one matching entry, so
        // another running event with the same caller key still keeps the flags raised.
        if (isCrtlBlock)
        {
            InProgressEvents.Remove(evnetName);

            CRTLBlockCallerCodeList.Remove(callerKey);
            EVTCallerCodeList.Remove(callerKey);
        }
        else
        {
            InProgressEventsNoCrtlBlock.Remove(evnetName);
        }

        // The camera is reset only if this event moved it and no CAM_UNRESET line ran.
        if(isCameraMove && resetCameraAtEnd)
        {
            CameraManager.instance.CameraReset();
        }

        // Events marked isRay restart the object's ray check after they finish.
        if (isRay)
        {
            StartCoroutine(interactionObject.OccurEventByRay());
        }
    }

    //씬 이동 함수 (스테이지 입장)
    public void EnterScene(string sceneName, bool isAdditive)
    {
        // Calls made while a scene is already loading are ignored. Otherwise the load starts, the
        // screen fades, and all event records are cleared so running event loops stop at their
        // next condition check.
        if (!isLoadingScene)
        {
            Debug.Log("First Load Scene");

            StartCoroutine(EnterSceneCor(sceneName, isAdditive));

            CameraManager.instance.FadeIn();

            InProgressEvents.Clear();
            InProgressEventsNoCrtlBlock.Clear();
            CRTLBlockCallerCodeList.Clear();
            EVTCallerCodeList.Clear();
        }
    }

    /// <summary>
    /// Keeps isLoadingScene raised through the whole sequence: load the scene, set up play control,
    /// attach interaction data, then wait for the scene and save a checkpoint.
    /// </summary>
    private IEnumerator EnterSceneCor(string sceneName, bool isAdditive)
    {
        isLoadingScene = true;

        // A non-additive load returns without waiting here; the WaitEnterScene call at the end is
        // what waits for that case.
        yield return StartCoroutine(LoadSceneCor(sceneName, isAdditive));

        yield return StartCoroutine(PlayControllManager.instance.PCMSet());

        //interaction 연결
        yield return StartCoroutine(GetInteractionData());
        // Passing false makes WaitEnterScene save a checkpoint once the scene reports as loaded.
        yield return StartCoroutine(WaitEnterScene(sceneName, false));
        isLoadingScene = false;
    }

    /// <summary>
    /// Starts an asynchronous unload and does not wait for it.
    /// </summary>
    public void RemoveScene(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }

    /// <summary>
    /// Reads the list of open scenes first, then loads EmptyScene and requests an unload for each
    /// scene in the earlier list.
    /// </summary>
    public void RemoveSceneAllScene()
    {
        Scene[] allScene = SceneManager.GetAllScenes();

        SceneManager.LoadScene("EmptyScene");

        foreach (Scene itr in allScene)
        {
            Debug.Log("REMOVE SCENE " + itr.name);
            SceneManager.UnloadSceneAsync(itr);
        }
    }

    /// <summary>
    /// Does the same as RemoveSceneAllScene but can be waited on; it ends after one frame and does
    /// not wait for the unloads themselves.
    /// </summary>
    public IEnumerator RemoveSceneAllSceneCor()
    {
        Scene[] allScene = SceneManager.GetAllScenes();

        SceneManager.LoadScene("EmptyScene");

        foreach (Scene itr in allScene)
        {
            Debug.Log("REMOVE SCENE " + itr.name);
            SceneManager.UnloadSceneAsync(itr);
        }

        yield return null;
    }

    public IEnumerator RemoveSceneAllSceneCor(string sceneName)
    {
        Scene[] allScene = SceneManager.GetAllScenes();

        SceneManager.LoadScene("EmptyScene");

        foreach (Scene itr in allScene)
        {
            // Skips the named scene so it is not unloaded along with the others.
            if (sceneName != itr.name)
            {
                Debug.Log("REMOVE SCENE " + itr.name);
                SceneManager.UnloadSceneAsync(itr);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Polls once per frame until the named scene reports as loaded.
    /// </summary>
    public IEnumerator WaitEnterScene(string sceneName, bool bySM)
    {
        while (!SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            yield return null;
        }

        // Callers pass true to skip the checkpoint save; EnterSceneCor passes false.
        if (!bySM)
        {
            SaveManager.instance.SaveCheckPoint();
        }
    }

    public IEnumerator LoadSceneCor(string sceneName, bool isAdditive)
    {
        bool isAlreadyLoaded = false;
        // Checks the open scenes first, so a scene that is already open is not loaded a second
        // time and the coroutine ends at once.
        foreach (Scene itr in SceneManager.GetAllScenes())
        {
            if (itr.name == sceneName)
            {
                isAlreadyLoaded = true;
                break;
            }
        }

        if (!isAlreadyLoaded)
        {
            Debug.Log("Load Scene " + sceneName);
            // An additive load waits here until the scene reports as loaded, while a single-mode
            // load returns straight away.
            if (isAdditive)
            {
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);

                yield return new WaitUntil(() =>
                {
                    return SceneManager.GetSceneByName(sceneName).isLoaded;
                });
            }
            else
            {
                SceneManager.LoadScene(sceneName);
            }
        }
    }

    //유저 설정
    public void ReStart(string targetSceneName)
    {
        // A null or empty name calls LoadCheckpoint(true). Otherwise the named scene is unloaded
        // first and LoadCheckpoint(false) is called.
        if (targetSceneName == null || targetSceneName == "")
        {
            SaveManager.instance.LoadCheckpoint(true);
        }
        else
        {
            RemoveScene(targetSceneName);
            SaveManager.instance.LoadCheckpoint(false);
        }
    }

    /// <summary>
    /// Drops every condition whose name contains "@", waits for Submit, clears the caller lists so
    /// the event flags fall, and then loads the checkpoint.
    /// </summary>
    public IEnumerator GameOver()
    {
        List<string> temp = new List<string>();

        // The keys are collected first and removed afterwards, so the dictionary is not changed
        // while it is being enumerated.
        foreach (var itr in completedEvnets)
        {
            if(itr.Key.Contains("@"))
            {
                temp.Add(itr.Key);
            }   
        }
        foreach(string itr in temp)
        {
            completedEvnets.Remove(itr);
        }

        // The loop runs at least once, so a Submit press in the frame GameOver starts is not
        // counted; it then checks once each frame.
        do
        {
            yield return null;
        } while (!Input.GetButtonDown("Submit"));
        // Clearing both caller lists makes GetEVTFlag and GetCRTLBlockFlag return false before the
        // checkpoint loads.
        EVTCallerCodeList.Clear();
        CRTLBlockCallerCodeList.Clear();
        SaveManager.instance.LoadCheckpoint(true);
    }
}
