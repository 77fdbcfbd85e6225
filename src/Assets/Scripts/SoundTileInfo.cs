using System.Collections.Generic;
using UnityEngine;

// 한 구역의 타일 위치들과 그 위에서 나는 발소리 종류 (PlayerWalkSoundManager 가 찾아 쓴다)
public class SoundTileInfo : MonoBehaviour
{
    public WalkSoundEnum walkSound;
    // 구역이 겹치면 작은 값이 우선
    public int priority = 0;
    public List<Vector3Int> tiles = new List<Vector3Int>();

    // 이 구역의 타일이면 우선순위를, 아니면 -1
    public int CheckSoundTile(Vector3Int pos)
    {
        return tiles.Contains(pos) ? priority : -1;
    }
}
