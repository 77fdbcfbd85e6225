/*
 * Opens and closes a target on random timers: the RandomOpen coroutine only flips the isOpen and
 * isIntermediate flags, and FixedUpdate applies them each physics step to the collider's trigger
 * mode, the point effector and the sprite. Start caches the components, so OnEnable restarts the
 * cycle only once the effector exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishingTarget : MonoBehaviour
{
    public int score;
    SpriteRenderer mySpr;
    Animator myAni;
    public Collider2D myCollider;
    public Transform CenterTR;
    PointEffector2D pointEffector;

    public bool isOpen;
    public bool isIntermediate;

    public Sprite[] sprites;

    public float openMaxTime;
    public float openMinTime;
    
    public float closeMaxTime;
    public float closeMinTime;

    private void OnEnable()
    {
        // On the first enable Start has not run yet, so pointEffector is null and Start launches
        // the coroutine instead.
        if (pointEffector) StartCoroutine(RandomOpen());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    void Start()
    {
        mySpr = GetComponent<SpriteRenderer>();
        myAni = GetComponent<Animator>();
        myCollider = GetComponent<Collider2D>();
        pointEffector = GetComponent<PointEffector2D>();
        pointEffector.enabled = false;

        StartCoroutine(RandomOpen());
    }

    IEnumerator RandomOpen()
    {
        float time = 0;
        while(enabled)
        {
            if(isOpen == false)
            {
                // Each pass flips isOpen, holds it for a random span, then raises isIntermediate
                // for 0.1 seconds.
                time = Random.Range(openMinTime, openMaxTime);
                isOpen = true;
                yield return new WaitForSeconds(time);
                isIntermediate = true;
                yield return new WaitForSeconds(0.1f);
                isIntermediate = false;
            }
            else
            {
                time = Random.Range(closeMinTime, closeMaxTime);
                isOpen = false;
                yield return new WaitForSeconds(time);
                isIntermediate = true;
                yield return new WaitForSeconds(0.1f);
                isIntermediate = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if(isOpen)
        {
            myCollider.isTrigger = false;
            pointEffector.enabled = true;
            // sprites needs at least three entries, indexed closed 0, intermediate 1, open 2.
            mySpr.sprite = sprites[2];
        }
        else
        {
            // isOpen is tested first, so the intermediate sprite only shows at the end of a closed
            // span, just before opening.
            if(isIntermediate)
            {
                myCollider.isTrigger = false;
                pointEffector.enabled = true;
                mySpr.sprite = sprites[1];
            }
            else
            {
                myCollider.isTrigger = true;
                pointEffector.enabled = false;
                mySpr.sprite = sprites[0];
            }
        }
    }

}
