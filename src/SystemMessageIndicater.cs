/*
 * MessageIndicate spawns the prefab for a SystemMessages value under tr. It then waits until the
 * player performs the action that value asks for. After that it fires the prompt's "End" animator
 * trigger and destroys the prompt four seconds later. A caller can yield on the coroutine to block
 * until the action happens. A value with no case creates no prompt and finishes at once.
 */
using System.Collections;
using UnityEngine;

public class SystemMessageIndicater : MonoBehaviour {
    public SystemMsgStringDictionary systemMessagePrfabs;
    public Transform tr;
    /// <summary>
    /// Snapshot of the current player's group size, taken when a TOGETHER or SEPARATE prompt
    /// starts; the wait lambdas compare the live count against it.
    /// </summary>
    int groupSize = 0;

    public IEnumerator MessageIndicate(SystemMessages msg) {
        GameObject prompt = null;
        switch(msg) {
            case SystemMessages.FIRSTMOVE:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.FIRSTMOVE], tr);
                // Any nonzero raw value on the keyboard or joystick axes counts as moving.
                yield return new WaitUntil(() => 
                Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0 ||
                Input.GetAxisRaw("Horizontal Joy") != 0 || Input.GetAxisRaw("Vertical Joy") != 0);
                break;

            case SystemMessages.ABUTTON:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.ABUTTON], tr);
                // ABUTTON needs a fresh Submit press, while the B, X and Y cases accept a button
                // that is already held.
                yield return new WaitUntil(() => Input.GetButtonDown("Submit"));
                break;

            case SystemMessages.BBUTTON:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.BBUTTON], tr);
                yield return new WaitUntil(() => Input.GetButton("B Button"));
                break;

            case SystemMessages.XBUTTON:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.XBUTTON], tr);
                yield return new WaitUntil(() => Input.GetButton("X Button"));
                break;

            case SystemMessages.YBUTTON:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.YBUTTON], tr);
                yield return new WaitUntil(() => Input.GetButton("Y Button"));
                break;

            case SystemMessages.SELECTANSER:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.SELECTANSER], tr);
                yield return new WaitUntil(() =>
                Input.GetButtonDown("Submit") || Input.GetAxisRaw("Vertical") != 0 || Input.GetAxisRaw("Vertical Joy") != 0);
                break;

            case SystemMessages.CHARACHANGE:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.CHARACHANGE], tr);
                // Only the top-row number keys 1 and 2 complete this prompt.
                yield return new WaitUntil(() =>
                Input.GetKeyDown(KeyCode.Alpha1)||Input.GetKeyDown(KeyCode.Alpha2));
                break;

            case SystemMessages.RUNSFT:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.RUNSFT], tr);
                // Run must be held while a vertical axis is nonzero in the same frame.
                yield return new WaitUntil(() => Input.GetButton("Run")&&
                (Input.GetAxisRaw("Vertical") != 0 || Input.GetAxisRaw("Vertical Joy") != 0));
                break;

            case SystemMessages.TOGETHER:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.TOGETHER], tr);
                groupSize = PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count;
                // Example: with 3 players and a group of 1, it waits until the group grows past 1.
                // If all 3 are already grouped, it does not wait.
                if (groupSize < PlayControllManager.instance.GetAllPlayer().Count) {
                    yield return new WaitUntil(() =>
                groupSize < PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count);
                }
                break;

            case SystemMessages.SEPARATE:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.SEPARATE], tr);
                groupSize = PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count;
                // Example: with a group of 3, it waits until the group drops below 3. A player who
                // is alone does not wait.
                if (groupSize > 1) {
                    yield return new WaitUntil(() =>
                groupSize > PlayControllManager.instance.GetMyGroup(PlayControllManager.instance.currentPlayer).Count);
                }
                break;

            case SystemMessages.TABFORMANUAL:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.TABFORMANUAL], tr);
                float tabTimeStamp = Time.time;
                yield return new WaitUntil(() =>
                Input.GetKeyDown(KeyCode.Tab) || Time.time >= tabTimeStamp + 3f);
                break;

            case SystemMessages.HALLWAYTUTO:
                prompt = Instantiate(systemMessagePrfabs[SystemMessages.HALLWAYTUTO], tr);
                // The prompt stays up at least 2 seconds before movement can end it.
                yield return new WaitForSeconds(2f);
                yield return new WaitUntil(() =>
                 Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0 ||
                Input.GetAxisRaw("Horizontal Joy") != 0 || Input.GetAxisRaw("Vertical Joy") != 0);
                break;
        }
        if (prompt) {
            prompt.GetComponent<Animator>().SetTrigger("End");
            // The prompt object lasts four more seconds after the End trigger, which is the time
            // its exit animation has to play.
            Destroy(prompt, 4f);
        }

    }
}
