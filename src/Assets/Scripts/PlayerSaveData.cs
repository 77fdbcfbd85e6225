using System;
using UnityEngine;

// 파티원 한 명의 저장 정보 (PlayControllManager.LoadPlayer 가 이것으로 파티를 만든다)
[Serializable]
public class PlayerSaveData
{
    public string name;
    public Vector3 position;
    public int playerNumber;
    public Vector2 direction;

    public PlayerSaveData(string name, Vector3 position, int playerNumber, Vector2 direction)
    {
        this.name = name;
        this.position = position;
        this.playerNumber = playerNumber;
        this.direction = direction;
    }
}
