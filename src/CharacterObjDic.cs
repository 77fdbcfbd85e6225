using System;

[Serializable]
public class CharacterObjDic : SerializableDictionary<string, CharacterObject>
{
    // 캐시에 없는 캐릭터는 null (호출하는 쪽에서 null 체크)
    public new CharacterObject this[string key]
    {
        get
        {
            CharacterObject value;
            TryGetValue(key, out value);
            return value;
        }
        set
        {
            base[key] = value;
        }
    }
}
