using System;

// 인벤토리 아이템 한 종류의 저장 정보 (이름, 개수)
[Serializable]
public class ItemSaveData {
    /// <summary>
    /// name is an itemInfos key; an entry is removed when cnt reaches zero.
    /// </summary>
    public string name;
    public int cnt;

    public void Set(string name, int cnt) {
        this.name = name;
        this.cnt = cnt;
    }
}
