using System;
using UnityEngine;

// 필드 오브젝트 하나의 저장 정보 (SaveFieldObject 가 SaveManager.SaveEvent 때 채운다)
[Serializable]
public struct FieldObjectSaveData
{
    public string name;
    public int hashCode;
    public bool isEnabled;
    public Vector3 position;
    public bool leftInclined;
    public bool rightInclined;
    public bool onIce;
    public bool intoWater;
}
