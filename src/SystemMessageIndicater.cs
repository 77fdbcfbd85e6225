using System.Collections;
using UnityEngine;

public class SystemMessageIndicater : MonoBehaviour {
    public SystemMsgStringDictionary systemMessagePrfabs;
    public Transform tr;
    int groupSize = 0;

    public IEnumerator MessageIndicate(SystemMessages msg) {
        GameObject prevMsg = null;
        switch(msg) {
            case SystemMessages.FIRSTMOVE:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.FIRSTMOVE], tr);
                yield return new WaitUntil(() => 
                Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0 ||
                Input.GetAxisRaw("Horizontal Joy") != 0 || Input.GetAxisRaw("Vertical Joy") != 0);
                break;

            case SystemMessages.ABUTTON:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.ABUTTON], tr);
                yield return new WaitUntil(() => Input.GetButtonDown("Submit"));
                break;

            case SystemMessages.BBUTTON:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.BBUTTON], tr);
                yield return new WaitUntil(() => Input.GetButton("B Button"));
                break;

            case SystemMessages.XBUTTON:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.XBUTTON], tr);
                yield return new WaitUntil(() => Input.GetButton("X Button"));
                break;

            case SystemMessages.YBUTTON:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.YBUTTON], tr);
                yield return new WaitUntil(() => Input.GetButton("Y Button"));
                break;

            case SystemMessages.SELECTANSER:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.SELECTANSER], tr);
                yield return new WaitUntil(() =>
                Input.GetButtonDown("Submit") || Input.GetAxisRaw("Vertical") != 0 || Input.GetAxisRaw("Vertical Joy") != 0);
                break;

            case SystemMessages.CHARACHANGE:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.CHARACHANGE], tr);
                yield return new WaitUntil(() =>
                Input.GetKeyDown(KeyCode.Alpha1)||Input.GetKeyDown(KeyCode.Alpha2));
                break;

            case SystemMessages.RUNSFT:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.RUNSFT], tr);
                yield return new WaitUntil(() => Input.GetButton("Run")&&
                (Input.GetAxisRaw("Vertical") != 0 || Input.GetAxisRaw("Vertical Joy") != 0));
                break;

            case SystemMessages.TOGETHER:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.TOGETHER], tr);
                groupSize = PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count;
                if (groupSize < PlayControllManager.instance.GetAllPlayer().Count) {
                    yield return new WaitUntil(() =>
                groupSize < PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count);
                }
                break;

            case SystemMessages.SEPARATE:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.SEPARATE], tr);
                groupSize = PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count;
                if (groupSize > 1) {
                    yield return new WaitUntil(() =>
                groupSize > PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count);
                }
                break;

            case SystemMessages.TABFORMANUAL:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.TABFORMANUAL], tr);
                float tabTimeStamp = Time.time;
                yield return new WaitUntil(() =>
                Input.GetKeyDown(KeyCode.Tab) || Time.time >= tabTimeStamp + 3f);
                break;

            case SystemMessages.HALLWAYTUTO:
                prevMsg = Instantiate(systemMessagePrfabs[SystemMessages.HALLWAYTUTO], tr);
                yield return new WaitForSeconds(2f);
                yield return new WaitUntil(() =>
                 Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0 ||
                Input.GetAxisRaw("Horizontal Joy") != 0 || Input.GetAxisRaw("Vertical Joy") != 0);
                break;
        }
        if (prevMsg) {
            prevMsg.GetComponent<Animator>().SetTrigger("End");
            Destroy(prevMsg, 4f);
        }

    }
}
