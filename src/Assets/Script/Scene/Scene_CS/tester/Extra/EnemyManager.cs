/*
 * Keeps one shared list of enemies; a second EnemyManager destroys its GameObject in Awake, and
 * HearSound passes a sound's volume and position to each listed enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 술래(EnemyCharacter)들을 모아두고 소리를 전달한다
public class EnemyManager : MonoBehaviour
{
    public static EnemyManager instance;
    public List<EnemyCharacter> AllEnemy = new List<EnemyCharacter>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // 소리가 난 위치와 크기를 모든 술래에게 전달
    public void HearSound(float volume, Vector3 position)
    {
        foreach (var enemy in AllEnemy)
        {
            enemy.HearSound(volume, position);
        }
    }
}
