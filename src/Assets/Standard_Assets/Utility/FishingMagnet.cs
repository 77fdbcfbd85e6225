/*
 * Moves a magnet in, lets a fishing rod catch it, then moves it back. ComeInCor slides the object
 * by moveDestination in moveAllCnt equal steps and opens the collider. It waits until _time
 * seconds pass or currClick goes back to -1, then slides back the same way. A rod entering the
 * trigger starts the rod's Magnet coroutine, closes the collider against repeat catches and plays
 * the catch animation for the nearer of v1 and v2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishingMagnet : MonoBehaviour
{
    public int aniType;
    public Animator myAni;
    public Collider2D myColl;

    public int clickCount = 100;
    public int currClick = -1;

    public int moveAllCnt = 20;
    public Vector3 moveDestination = Vector3.zero;

    public Transform v1;
    public Transform v2;

    void Start()
    {
        myAni = GetComponent<Animator>();
        myColl = GetComponent<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        FishingRod fishingRod = collision.GetComponentInParent<FishingRod>();

        if(fishingRod)
        {
            currClick = 0;
            StartCoroutine(fishingRod.Magnet(this));

            myColl.enabled = false;

            // The animation follows which marker, v1 or v2, is closer to the touching collider.
            if (Vector2.Distance(v1.position, collision.transform.position) < Vector2.Distance(v2.position, collision.transform.position))
            {
                myAni.SetTrigger("Catch1");
            }
            else
            {
                myAni.SetTrigger("Catch2");
            }
        }
    }

    public IEnumerator ComeInCor(float _time)
    {
        int moveCnt = 0;

        myColl.enabled = false;

        while(moveCnt++ < moveAllCnt)
        {
            // With moveDestination (0, -5, 0) and 20 steps, each step moves 0.25 in local space,
            // so the full trip covers the whole offset.
            transform.Translate(moveDestination / moveAllCnt);

            yield return new WaitForSeconds(0.0138887f);
        }

        myColl.enabled = true;
        currClick = 0;
        var lastTime = Time.time;
        yield return new WaitWhile(() => Time.time < lastTime + _time && !(currClick == -1));

        moveCnt = 0;
        myColl.enabled = false;

        while (moveCnt++ < moveAllCnt)
        {
             transform.Translate(-moveDestination / moveAllCnt);

            yield return new WaitForSeconds(0.0138887f);
        }

    }
}
