using System;
using UnityEngine;

// NPC 한 명의 저장 정보 (위치, 따라가는 대상의 이름)
[Serializable]
public class NpcSaveData
{
    public string name;
    public Vector3 position;
    public string followTarget;
}
