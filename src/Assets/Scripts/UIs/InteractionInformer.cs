/*
 * Shows a prompt through the Animator's Inform flag while the current player is next to this
 * object and facing it. OnTriggerStay records the current player's collider, and Update checks
 * distance and facing, clearing the record when either fails. Any event or control block hides the
 * prompt and starts a two-second wait.
 */
using UnityEngine;

public class InteractionInformer : MonoBehaviour
{
    PlayControllManager pcm;
    Animator animator;
    Transform targetTR;
    Coroutine stopInformCor;
    bool StopFlag;
    float currWaitTime;
    float WaitTime = 2f;

    void Start()
    {
        pcm = PlayControllManager.instance;
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if(GameManager.instance.GetEVTFlag() || GameManager.instance.GetCRTLBlockFlag())
        {
            targetTR = null;
            animator.SetBool("Inform", false);
            StopFlag = true;
            // Restamping every blocked frame makes the two-second wait count from the last blocked
            // frame.
            currWaitTime = Time.time;
            return;
        }
        if (Time.time < currWaitTime + WaitTime)
        {
            return;
        }
        else
        {
            StopFlag = false;
        }

        if (targetTR != null)
        {
            if (Vector2.Distance(targetTR.transform.position, transform.position) < 1.1f)
            {
                // The player's current direction must equal the rounded offset toward this object:
                // a player at (2, 0) with this at (3, 0) must face (1, 0).
                if (pcm.currentPlayer.name == targetTR.root.name && pcm.currentPlayer.GetCurretDirect() == Constants.RoundVector3(transform.position - targetTR.transform.position))
                {
                    animator.SetBool("Inform", true);
                }
                else
                {
                    targetTR = null;
                    animator.SetBool("Inform", false);
                }
            }
            else
            {
                targetTR = null;
                animator.SetBool("Inform", false);
            }
        }
        else
        {
            targetTR = null;
            animator.SetBool("Inform", false);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            // Only the currently controlled player is recorded; Update clears it whenever the
            // checks fail.
            if(pcm.currentPlayer.name == other.transform.root.name)
            {
                targetTR = other.transform;
            }
        }
    }
}
