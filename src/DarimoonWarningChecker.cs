/*
 * Shows a warning UI for one named player while that player's group is not the controlled one. The
 * warning appears when an enemy, or a camera within its sight ring, shares the player's z plane
 * and is within a 10 by 8 box with no blocking collider between. This applies only while the
 * player sits near a screen edge. FixedUpdate does nothing until Start has found the player in the
 * character cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarimoonWarningChecker : MonoBehaviour
{
    private PlayerCharacter myPlayer;
    public string playerName;
    private EnemyTestCharacter[] enemies;
    private CCTVObject[] cctvs;
    [SerializeField] private LayerMask gaurdBlockLayerMask;
    [SerializeField] private LayerMask cctvBlockLayerMask;

    IEnumerator Start()
    {
        //* 가드 시야 레이어 마스크 설정
        gaurdBlockLayerMask |= (1 << LayerMask.NameToLayer("Block"));
        // The guard mask includes SafeZone, but the camera mask does not, so safe zones hide
        // players from guards only.
        gaurdBlockLayerMask |= (1 << LayerMask.NameToLayer("SafeZone"));
        gaurdBlockLayerMask |= (1 << LayerMask.NameToLayer("PlayerInaccessibleBlock"));

        //* cctv 시야 레이어 마스크 설정
        cctvBlockLayerMask |= (1 << LayerMask.NameToLayer("Block"));
        cctvBlockLayerMask |= (1 << LayerMask.NameToLayer("PlayerInaccessibleBlock"));

        // Enemies and cameras are looked up once, so any created later are never checked.
        enemies = FindObjectsOfType<EnemyTestCharacter>();
        cctvs = FindObjectsOfType<CCTVObject>();

        // Polls every frame until the character cache holds the named player.
        yield return new WaitUntil(() =>{ return GameManager.instance.CharacterCache.ContainsKey(playerName); });
        myPlayer = GameManager.instance.CharacterCache[playerName] as PlayerCharacter;

    }

    void FixedUpdate()
    {
        if (myPlayer == null)
        {
            return;
        }

        // A warning is possible only when this player's group leader is not the player being
        // controlled and lives remain. Otherwise the warning is cleared.
        if (PlayControllManager.instance.GetMyGroupLeader(myPlayer) != PlayControllManager.instance.currentPlayer && PlayControllManager.instance.GetLife() > 0)
        {
            bool isWarning = false;
            foreach (var item in enemies)
            {
                // Stops at the first enemy that warns, and cameras are checked only if no enemy
                // did.
                isWarning = checkWaringObject(item.transform, true);
                if (isWarning)
                    break;
            }
            if (!isWarning)
            {
                foreach (var item in cctvs)
                {
                    float distance = Vector3.Distance(item.targetTR.position, myPlayer.transform.position);
                    // Mirrors the camera's ring from CCTVObject: the distance must be above
                    // limitViewDistance and at most ViewDistance + 0.1. It is measured from
                    // targetTR rather than the sight.
                    if (distance <= item.ViewDistance + 0.1f && distance > item.limitViewDistance)
                    {
                        isWarning = checkWaringObject(item.targetTR, false);
                        if (isWarning)
                            break;
                    }
                }
            }

            if (isWarning)
            {
                PlayControllManager.instance.SetWaringUI(myPlayer, true);
            }
            else
            {
                PlayControllManager.instance.SetWaringUI(myPlayer, false);
            }
        }
        else
        {
            PlayControllManager.instance.SetWaringUI(myPlayer, false);
        }
    }

    private bool checkWaringObject(Transform target, bool CheckSafeZone)
    {
        // Objects on another z plane never warn.
        if (target.position.z != myPlayer.transform.position.z)
        {
            return false;
        }
        // Viewport coordinates run from 0 to 1 across the screen.
        Vector3 targetScreenPoint = Camera.main.WorldToViewportPoint(myPlayer.transform.position);

        // 화면상 이정도 구역에 있다. ( 조향이 어느정도 필요하다.)
        if (targetScreenPoint.x <= 0.1f || targetScreenPoint.x >= 0.9f || targetScreenPoint.y <= 0.1f || targetScreenPoint.y >= 0.9f)
        {
            // 현재 눈에 보이는 공간으로 예상이 됨.
            if (Mathf.Abs(target.position.x - myPlayer.transform.position.x) < 10f
                && Mathf.Abs(target.position.y - myPlayer.transform.position.y) < 8f)
            {
                // A player at viewport x 0.05 passes the edge test, but one at 0.5 does not, so a
                // centred player never warns.
                Vector3 dir = (target.position - myPlayer.transform.position);
                float wayOfPoint = Vector3.Distance(myPlayer.transform.position, target.position);

                // Any hit on the chosen mask means the view is blocked. Only zero hits along the
                // segment count as a clear view and raise the warning.
                if (CheckSafeZone ? Physics.RaycastAll(myPlayer.transform.position, dir, wayOfPoint, gaurdBlockLayerMask).Length == 0
                    : Physics.RaycastAll(myPlayer.transform.position, dir, wayOfPoint, cctvBlockLayerMask).Length == 0)
                {
                    // Logs as an error on every fixed step while a warning holds.
                    Debug.LogError(" safe pos " + target.name);
                    return true;
                }
            }
        }

        return false;
    }
}
