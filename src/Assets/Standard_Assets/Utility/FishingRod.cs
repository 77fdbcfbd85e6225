using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 낚싯대 : 자석에 걸리면 자석이 돌아가기 전에 클릭을 clickCount 만큼 해서 끌어올린다
public class FishingRod : MonoBehaviour
{
    public IEnumerator Magnet(FishingMagnet magnet)
    {
        Vector3 pos = magnet.transform.position;
        while (magnet.currClick >= 0 && magnet.currClick < magnet.clickCount && magnet.transform.position == pos)
        {
            if (Input.GetMouseButtonDown(0))
            {
                magnet.currClick++;
            }
            yield return null;
        }

        if (magnet.currClick >= magnet.clickCount)
        {
            // 빨강, 파랑, 노랑 자석 순서대로 1, 2, 3점
            FishingGM gm = FindObjectOfType<FishingGM>();
            gm.Catch(System.Array.IndexOf(gm.magets, magnet) + 1);
            magnet.currClick = -1;
        }
    }
}
