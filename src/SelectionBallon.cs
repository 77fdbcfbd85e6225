/*
 * Coroutine that finds the balloon anchor under the target by child name, opens the matching
 * balloon there with blank text and hidden buttons, sizes it to the option count, then waits 0.3
 * seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 선택지 말풍선. 제목/선택지 글은 GameManager(CHOICE)가 채우고, 여기서는 말풍선을 띄우기만 한다.
public class SelectionBallon : DialogueBallon
{
    public IEnumerator Select(int optionCount, GameObject targetObj, BalloonPosType balloonPosType)
    {
        Transform ballonPos = null;

        Transform[] poss = targetObj.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren also returns targetObj itself. If several children carry the
        // matching name, the last one found wins.
        foreach (Transform p in poss)
        {
            if (balloonPosType == BalloonPosType.leftup && p.gameObject.name == "BalloonLeftUp")
            {
                ballonPos = p;
                currentBallonObj = LeftUpBallon;
            }
            else if (balloonPosType == BalloonPosType.rightup && p.gameObject.name == "BalloonRightUp")
            {
                ballonPos = p;
                currentBallonObj = RightUpBallon;
            }
            else if (balloonPosType == BalloonPosType.leftdown && p.gameObject.name == "BalloonLeftDown")
            {
                ballonPos = p;
                currentBallonObj = LeftDownBallon;
            }
            else if (balloonPosType == BalloonPosType.rightdown && p.gameObject.name == "BalloonRightDown")
            {
                ballonPos = p;
                currentBallonObj = RightDownBallon;
            }
        }
        // When no anchor matches, the target's own position and the right-up balloon are used
        // instead.
        if (ballonPos == null)
        {
            ballonPos = targetObj.transform;
            currentBallonObj = RightUpBallon;
        }

        currentBallonObj.obj.SetActive(true);
        currentBallonObj.obj.transform.position = ballonPos.position;

        currentBallonObj.NameText.text = "";
        currentBallonObj.DialogueText.text = "";

        // 선택 표시는 GameManager가 하나씩 켠다
        foreach (Button btn in currentBallonObj.selectionButton)
        {
            btn.gameObject.SetActive(false);
        }

        // 선택지 한 줄마다 40씩 늘어남
        currentBallonObj.rect.sizeDelta = new Vector2(currentBallonObj.rect.sizeDelta.x, 92 + 40 * (optionCount - 1));

        // The height was set just above from 92 for one option. Three options give 92 + 80 = 172,
        // and zero options give 52.
        currentBallonObj.ani.SetBool("Open", true);
        yield return new WaitForSeconds(0.3f);
    }
}
