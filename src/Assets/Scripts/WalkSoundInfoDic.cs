using System;
using System.Collections.Generic;

// 바닥 종류별 발소리들 (걸음마다 차례로)
[Serializable]
public class WalkSoundInfoDic : SerializableDictionary<WalkSoundEnum, List<SoundInfo>>
{
}
