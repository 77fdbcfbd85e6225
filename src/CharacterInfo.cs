using System;

// Resources/CharacterInfo/infos.json 의 캐릭터 한 명분 정보
[Serializable]
public class CharacterInfo
{
    public string name;     // 말풍선에 표시되는 이름
    public string voice;    // 대사 한 글자마다 재생하는 목소리 효과음
}
