using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 숨바꼭질 : 술래에게 잡히면 다시 시작, 술래가 끝까지 못 찾으면 성공 이벤트
public class HideAndSeekManager : MonoBehaviour
{
    public static HideAndSeekManager instance;
    public InteractionObject interaction;

    List<EnemyCharacter> endEnemies = new List<EnemyCharacter>();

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

    // 숨바꼭질 시작 : 씬을 다 불러오면 EnemyManager의 술래들이 경로를 돈다
    IEnumerator Start()
    {
        yield return new WaitUntil(() => !GameManager.instance.isLoadingScene);
        foreach (EnemyCharacter enemy in EnemyManager.instance.AllEnemy)
        {
            enemy.StartTrace();
        }
    }

    // 잡힘 : 하트를 잃고 체크포인트부터 다시
    public IEnumerator CatchPlayer()
    {
        yield return new WaitForSeconds(0.3f);
        PlayControllManager.instance.HitAndRestart(null);
    }

    // 술래가 경로를 다 돌았는데 못 찾음
    public IEnumerator EndTrace(EnemyCharacter enemy)
    {
        Debug.Log("Hide and seek : " + enemy.name + " end trace");
        enemy.myAnimator.SetBool("Walk", false);
        if (!endEnemies.Contains(enemy))
        {
            endEnemies.Add(enemy);
        }

        if (endEnemies.Count >= EnemyManager.instance.AllEnemy.Count && interaction)
        {
            yield return StartCoroutine(interaction.EventOccur(false, PlayControllManager.instance.currentPlayer));
        }
    }
}
