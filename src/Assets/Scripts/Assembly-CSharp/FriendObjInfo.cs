using UnityEngine;

[System.Serializable]
public class FriendObjInfo
{
    public GameObject prefab;
    /// <summary>
    /// 그림 자체의 스프라이트.
    /// </summary>
    public Sprite sprite;
    /// <summary>
    /// 능력의 타입 이미지
    /// </summary>
    public GameObject AbilityIcon1;
    public GameObject AbilityIcon2;
    public int abilityNumber = 2;
}
