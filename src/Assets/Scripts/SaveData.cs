/*
 * One snapshot of game state, filled by SaveManager.MakeSaveData and applied field by field in
 * SaveManager.LoadCor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 체크포인트/세이브 파일 한 개의 내용 (ES3Type_SaveData 가 쓰고 읽는다)
[Serializable]
public class SaveData
{
    /// <summary>
    /// One inner list per non-empty party group, with player numbers running across all groups.
    /// </summary>
    public List<List<PlayerSaveData>> playerDatas = new List<List<PlayerSaveData>>();
    public int playedCharNum;
    public Vector3 camPos;
    public string camTargetName;
    public bool isDungeon;
    public bool isHoldCamByDungeon;
    /// <summary>
    /// Scene names in load order; on a full reload the first is loaded alone and the rest are
    /// added.
    /// </summary>
    public List<string> scenes = new List<string>();
    public string bgmName;
    public int currentLife;
    public int maxLife;
    public Dictionary<string, int> completedEvnets = new Dictionary<string, int>();
    public List<NpcSaveData> savedNpcs = new List<NpcSaveData>();
    public List<FieldObjectSaveData> savedFo = new List<FieldObjectSaveData>();
    public float totalPlayTime;
    public string lastSaveTime;
    public List<ItemSaveData> itemSaveDatas = new List<ItemSaveData>();
}
