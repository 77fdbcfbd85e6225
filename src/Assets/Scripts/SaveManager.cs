/*
 * Keeps the last checkpoint in memory as a SaveData and writes it to or reads it from a numbered
 * Easy Save file. SaveCheckPoint builds a snapshot after SaveEvent lets field objects refresh
 * their data, and Save writes it. Load and LoadCheckpoint both run LoadCor, which reloads scenes
 * and then restores the party, inventory, field objects, NPCs, camera and music. isLoaded stays
 * true until LoadCor ends, and no new load starts meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// 체크포인트 저장/불러오기, 세이브 슬롯 파일(Easy Save) 관리
public class SaveManager : MonoBehaviour
{
    public delegate void SaveEventFunc();
    // 저장 직전: 필드 오브젝트들이 자기 저장 정보를 채운다
    public static event SaveEventFunc SaveEvent;
    // 체크포인트가 저장된 뒤
    public static event SaveEventFunc SaveCheckPointEvent;

    public static SaveManager instance;

    // 불러오는 중에는 true (타일 이벤트 등이 기다린다)
    public bool isLoaded = false;

    /// <summary>
    /// Null until the first SaveCheckPoint, Save or Load; LoadCheckpoint does nothing while it is
    /// null.
    /// </summary>
    SaveData checkPoint;
    /// <summary>
    /// Replaced by the saved value in Load(disk) but left unchanged by LoadCheckpoint.
    /// </summary>
    float totalPlayTime = 0;

    /// <summary>
    /// The first instance becomes instance and survives scene loads; any later one destroys its
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    private void Update()
    {
        totalPlayTime += Time.deltaTime;
    }

    string FileName(int disk)
    {
        // Slot 2 maps to SaveData2.es3.
        return "SaveData" + disk + ".es3";
    }

    public bool CheckExistOfSaveData(int disk)
    {
        return ES3.FileExists(FileName(disk));
    }

    // 마지막 체크포인트를 슬롯에 쓴다
    public void Save(int disk)
    {
        // With no checkpoint yet, a fresh snapshot is taken and also kept as the checkpoint.
        if (checkPoint == null)
            checkPoint = MakeSaveData();
        ES3.Save("SaveData", checkPoint, FileName(disk));
    }

    public LoadFlag Load(int disk)
    {
        // A load in progress returns LOADED without reading the file.
        if (isLoaded)
            return LoadFlag.LOADED;
        if (!CheckExistOfSaveData(disk))
            return LoadFlag.NODATA;

        checkPoint = ES3.Load<SaveData>("SaveData", FileName(disk));
        totalPlayTime = checkPoint.totalPlayTime;
        PlayControllManager.instance.SetCurrMaxLife(checkPoint.maxLife);
        PlayControllManager.instance.SetLife(checkPoint.currentLife);
        // Life is applied right away; LoadCor, with a full scene reload, restores the rest.
        StartCoroutine(LoadCor(checkPoint, true));
        return LoadFlag.SUCCESS;
    }

    public void SaveCheckPoint()
    {
        checkPoint = MakeSaveData();
        SaveCheckPointEvent?.Invoke();
    }

    // 이벤트 도중에 불리면 이벤트가 끝난 뒤의 상태를 저장한다
    public void SaveCheckPointByEventHandler()
    {
        StartCoroutine(SaveCheckPointCor());
    }

    IEnumerator SaveCheckPointCor()
    {
        // Waits while an event runs or a scene loads, so the snapshot holds the state after both.
        yield return new WaitWhile(() => GameManager.instance.GetEVTFlag() || GameManager.instance.isLoadingScene);
        SaveCheckPoint();
    }

    // 체크포인트로 되돌린다. 목숨은 그대로 (잃은 하트는 돌아오지 않는다)
    // isReloadAllScene: 씬을 모두 새로 불러온다 / false: 내려간 씬만 다시 불러온다
    public void LoadCheckpoint(bool isReloadAllScene)
    {
        if (checkPoint != null && !isLoaded)
            StartCoroutine(LoadCor(checkPoint, isReloadAllScene));
    }

    SaveData MakeSaveData()
    {
        // Invoked first so each SaveFieldObject refreshes foSaveData before it is read below.
        SaveEvent?.Invoke();

        GameManager gm = GameManager.instance;
        PlayControllManager pcm = PlayControllManager.instance;
        SaveData data = new SaveData();

        // 불러올 때 붙는 번호 순서대로 (LoadPlayer)
        int number = 0;
        // Numbers start at 1 and skip empty groups; groups [A,B], [], [C] give A=1, B=2, C=3, and
        // playedCharNum holds the current player's number.
        foreach (List<PlayerCharacter> group in pcm.groups)
        {
            if (group.Count == 0)
                continue;

            List<PlayerSaveData> groupData = new List<PlayerSaveData>();
            foreach (PlayerCharacter player in group)
            {
                groupData.Add(new PlayerSaveData(player.name, player.transform.position, ++number, player.GetCurretDirect()));
                if (player == pcm.currentPlayer)
                    data.playedCharNum = number;
            }
            data.playerDatas.Add(groupData);
        }

        data.camPos = CameraManager.instance.transform.position;
        data.camTargetName = CameraManager.instance.GetCamTarget() ? CameraManager.instance.GetCamTarget().name : null;
        data.isDungeon = gm.isDungeon;
        data.isHoldCamByDungeon = pcm.isHoldCamByDungeron;
        foreach (Scene scene in SceneManager.GetAllScenes())
            data.scenes.Add(scene.name);
        data.bgmName = SoundManager.instance.CurrentMusicName;
        data.currentLife = pcm.GetLife();
        data.maxLife = pcm.GetCurrMaxLife();
        // Copied, so later completed events don't change the snapshot.
        data.completedEvnets = new Dictionary<string, int>(gm.completedEvnets);

        foreach (NonPlayerCharacter npc in FindObjectsOfType<NonPlayerCharacter>())
            data.savedNpcs.Add(new NpcSaveData { name = npc.name, position = npc.transform.position, followTarget = npc.GetFollowTargetName() });
        foreach (SaveFieldObject fo in FindObjectsOfType<SaveFieldObject>())
            data.savedFo.Add(fo.foSaveData);

        data.totalPlayTime = totalPlayTime;
        data.lastSaveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        // The snapshot gets new ItemSaveData objects built from each name and count.
        foreach (ItemSaveData item in InventoryManager.instance.itemSaveDatas)
        {
            ItemSaveData itemSaveData = new ItemSaveData();
            itemSaveData.Set(item.name, item.cnt);
            data.itemSaveDatas.Add(itemSaveData);
        }
        return data;
    }

    IEnumerator LoadCor(SaveData data, bool isReloadAllScene)
    {
        GameManager gm = GameManager.instance;
        PlayControllManager pcm = PlayControllManager.instance;

        // Both flags stay set until the coroutine's last step; SaveCheckPointCor waits on
        // isLoadingScene meanwhile.
        isLoaded = true;
        gm.isLoadingScene = true;
        CameraManager.instance.FadeIn();

        // 씬 이동처럼 진행 중인 이벤트를 멈춘다
        gm.InProgressEvents.Clear();
        gm.InProgressEventsNoCrtlBlock.Clear();
        gm.CRTLBlockCallerCodeList.Clear();
        gm.EVTCallerCodeList.Clear();

        yield return null;

        for (int i = 0; i < data.scenes.Count; i++)
        {
            // A full reload loads the first scene alone and adds the rest; otherwise only scenes
            // not open are added. With saved [A,B], only A open and false, just B is added.
            if (i == 0 && isReloadAllScene)
                SceneManager.LoadScene(data.scenes[0]);
            else if (isReloadAllScene || !SceneManager.GetSceneByName(data.scenes[i]).isLoaded)
                SceneManager.LoadScene(data.scenes[i], LoadSceneMode.Additive);
        }
        // 씬은 다음 프레임에 바뀐다
        yield return null;

        foreach (string scene in data.scenes)
            yield return StartCoroutine(gm.WaitEnterScene(scene, true));

        gm.isDungeon = data.isDungeon;
        pcm.isHoldCamByDungeron = data.isHoldCamByDungeon;
        // Cleared and refilled, so events completed after the checkpoint count as not done again.
        gm.completedEvnets.Clear();
        foreach (var pair in data.completedEvnets)
            gm.completedEvnets.Add(pair.Key, pair.Value);

        // Each step finishes before the next, so the party is rebuilt only after interaction data
        // is fetched.
        yield return StartCoroutine(gm.GetInteractionDataBySLM());
        yield return StartCoroutine(pcm.LoadPlayer(data.playerDatas, data.playedCharNum));

        // 체크포인트 뒤에 얻은 아이템은 없애고 저장된 것만 채운다
        foreach (var pair in InventoryManager.instance.itemInfos)
            pair.Value.DestroyItem();
        InventoryManager.instance.Set(data.itemSaveDatas);

        // 같은 이름의 오브젝트는 저장된 순서대로 짝짓는다
        List<FieldObjectSaveData> savedFo = new List<FieldObjectSaveData>(data.savedFo);
        // Entries are taken from a copy and removed once used; objects with no remaining entry
        // keep their current state.
        foreach (SaveFieldObject fo in FindObjectsOfType<SaveFieldObject>())
        {
            int index = savedFo.FindIndex(x => x.name == fo.name);
            if (index < 0)
                continue;

            FieldObjectSaveData foData = savedFo[index];
            savedFo.RemoveAt(index);

            FieldObject fieldObject = fo.GetComponent<FieldObject>();
            fo.enabled = foData.isEnabled;
            fo.transform.position = foData.position;
            fieldObject.isLeftInclined = foData.leftInclined;
            fieldObject.isRightInclined = foData.rightInclined;
            if (fieldObject is BoxObject)
            {
                (fieldObject as BoxObject).isOnIce = foData.onIce;
                (fieldObject as BoxObject).isIntoWater = foData.intoWater;
            }
        }

        foreach (NonPlayerCharacter npc in FindObjectsOfType<NonPlayerCharacter>())
        {
            // Matched by name to the first saved entry; an empty followTarget clears the follow
            // target.
            NpcSaveData npcData = data.savedNpcs.Find(x => x.name == npc.name);
            if (npcData != null)
            {
                npc.transform.position = npcData.position;
                npc.SetFollowTarget(string.IsNullOrEmpty(npcData.followTarget) ? null : GameObject.Find(npcData.followTarget));
            }
        }

        CameraManager.instance.transform.position = data.camPos;
        // The camera keeps its current target if the saved name is empty or no object has it.
        GameObject camTarget = string.IsNullOrEmpty(data.camTargetName) ? null : GameObject.Find(data.camTargetName);
        if (camTarget)
            CameraManager.instance.SetCamTarget(camTarget);

        // Music restarts only when the saved track differs; an empty saved name leaves it stopped.
        if (data.bgmName != SoundManager.instance.CurrentMusicName)
        {
            SoundManager.instance.Stop();
            if (!string.IsNullOrEmpty(data.bgmName))
                SoundManager.instance.PlayMusic(data.bgmName, 1f);
        }

        // 조건이 바뀐 것을 상호작용 오브젝트들에 알린다
        gm.AddCondition("Load");

        // 캐릭터가 놓인 자리의 트리거가 불러오는 중에 지나가도록
        yield return new WaitForFixedUpdate();
        yield return null;

        // Cleared last, so code waiting on these flags resumes only after every step above has
        // run.
        gm.isLoadingScene = false;
        isLoaded = false;
    }
}
