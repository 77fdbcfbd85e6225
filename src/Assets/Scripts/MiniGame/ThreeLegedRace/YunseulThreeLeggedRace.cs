/*
 * Runs a timed mini-game in which the player moves a pair of runners up a vertical course. The
 * Race coroutine runs once per physics step and reads four keys. It turns alternating two-key
 * presses into steps, sets a speed from the interval between steps, and moves the transform up by
 * _speed. Below StartPoint the pair is on ground, and above it YunseulThreeLeggedRaceTile objects
 * read isJump and write isCrush and _speed, while StartSink can drain speed until the pair
 * freezes. Pressing all four keys raises an animator trigger, and Jump starts a timed flight.
 * ReStart resets the shared flags and the tiles and then restarts the coroutine, and LateUpdate
 * eases the camera target according to speed.
 */
using UnityEngine;
using System.Collections;

public class YunseulThreeLeggedRace : MonoBehaviour
{
    Animator animator;

    public float _speed;

    public GameObject camTarget;
    public GameObject basicCamTarget;
    public GameObject bustCamTarget;
    public GameObject failCamTarget;

    /// <summary>
    /// Start picks a random spawn from StartTrs, and ReStart picks one from ReStartTrs only when
    /// the pair is past StartPoint.
    /// </summary>
    public Transform[] StartTrs;
    public Transform[] ReStartTrs;

    /// <summary>
    /// Only the y of these two points is read: below StartPoint counts as ground, and reaching
    /// ArrivalPoint ends the race.
    /// </summary>
    public Transform ArrivalPoint;
    public Transform StartPoint;

    public GameObject UiObj;

    SpriteRenderer spr;

    public bool isDevleMode;

    public bool isFirstStep;
    public bool isJump;
    
    /// <summary>
    /// The input block sets these when a matching key pair is held, and the step logic clears them
    /// once it uses them; the Last flags remember which pair counted last, so a held or repeated
    /// pair does not count twice.
    /// </summary>
    public bool insideDown;
    public bool outsideDowm;
    public bool LastinsideStep;
    public bool LastOutsideStep;

    /// <summary>
    /// While either flag is true the Race loop skips all input and movement; ReStart clears both,
    /// and tile Init also clears isCrush.
    /// </summary>
    public bool isCrush;
    public bool isWait;

    bool isArrival;
    bool isStart;
    bool isLand;

    bool isFirstWater;

    public int failNum;

    /// <summary>
    /// pressTime and prevTime hold the Time.time of the latest and the previous counted step, and
    /// SpeedDecrease works from their difference.
    /// </summary>
    [SerializeField]
    float pressTime;
    [SerializeField]
    float prevTime;
    [SerializeField]
    float jumpTime;
    [SerializeField]
    float startTime;
    [SerializeField]
    float landingTime;
    /// <summary>
    /// flightTime is how long a jump lasts before landing; jumpDeleyTime is the minimum pause after
    /// a landing before all four keys can trigger a jump again.
    /// </summary>
    public float flightTime = 0.1f;
    public float jumpDeleyTime = 0.15f;

    public InteractionObject interaction;

    bool b1;
    bool b2;
    bool b3;
    bool b4;

    IEnumerator Start()
    {
      
        // GameObject.Find only finds active objects, so Party UI must be active when the race
        // starts or this line throws.
        GameObject.Find("Party UI").SetActive(false);

        transform.position = StartTrs[Random.Range(0, StartTrs.Length)].position;

        animator = GetComponent<Animator>();
        yield return new WaitForSeconds(0.1f);
        CameraManager.instance.SetCamTarget(camTarget,true);
        spr = GetComponent<SpriteRenderer>();
        StartCoroutine(Race());
    }

    /// <summary>
    /// Maps the step interval to a speed that shrinks as steps slow down: a 0.25 s gap gives (1.5 -
    /// 0.5) / 8 = 0.125, a 0.75 s gap gives 0, and longer gaps give a negative value that the
    /// callers clamp to 0.
    /// </summary>
    void SpeedDecrease()
    {
        _speed = (1.5f - (pressTime - prevTime) * 2f) / 8f;
    }

    /// <summary>
    /// The loop ends only on arrival or when ReStart stops it, and each step runs in this order:
    /// state gates, ground check, arrival, flight, then input and stepping.
    /// </summary>
    IEnumerator Race()
    {
        while (!isArrival)
        {
            yield return new WaitForFixedUpdate();
            animator.SetBool("Jump", isJump);
            // A crash or wait freezes the pair but keeps the loop running, so clearing the flags
            // resumes play.
            if (isWait || isCrush) continue;
            if (transform.position.y < StartPoint.position.y)
            {
                // startTime is captured on the first ground step, and captured again after ReStart
                // sets it back to zero.
                if (startTime == 0) startTime = Time.time;
                animator.SetBool("OnGround", true);
            }
            else
            {
                // The isFirstWater trigger fires only on the first crossing above StartPoint;
                // ReStart does not clear this flag.
                if (!isFirstWater)
                {
                    isFirstWater = true;
                    animator.SetTrigger("isFirstWater");
                }
                animator.SetBool("OnGround", false);
            }

            // Reaching ArrivalPoint's y stops the pair and ends the coroutine; the time elapsed
            // since startTime is only logged.
            if (transform.position.y >= ArrivalPoint.position.y)
            {
                //도착
                Debug.Log(Time.time - startTime);
                isArrival = true;
                animator.SetBool("OnGround", true);
                animator.SetTrigger("Reset");
                _speed = 0;
                yield break;
            }

            // During flight the pair moves at its current speed and input is ignored. After
            // flightTime seconds it lands, which clears the step state and sets isLand, so the
            // next first step keeps the current speed instead of dropping to 0.02.
            if (isJump && transform.position.y > StartPoint.position.y)
            {
                if (Time.time > flightTime + jumpTime)
                {
                    landingTime = Time.time;
                    Debug.Log("Land");
                    pressTime = 0;
                    prevTime = 0;
                    isJump = false;
                    isLand = true;
                    jumpTime = 0;
                    CameraManager.instance.ShakeCam(3f, 3, 0.1f);
                    isFirstStep = false;
                    insideDown = false;
                    outsideDowm = false;
                    LastinsideStep = false;
                    LastOutsideStep = false;
                    spr.sortingOrder = 1;
                }
                else
                {
                    transform.Translate(0f, _speed, 0f);
                    Debug.Log("flight");
                    spr.sortingOrder = 0;
                    continue;
                }
            }

            // The four inputs are re-read each physics step: b1 is A or Left, b2 is S or Up, b3 is
            // D or Right, and b4 is F or Down.
            b1 = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
            b2 = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.UpArrow);
            b3 = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);
            b4 = Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.DownArrow);

            // The outer keys b1 and b4, with the middle pair released, make the outside step. The
            // first pair after a reset starts the stride and sets pressTime equal to prevTime.
            if (b1 && !b2 && !b3 && b4)
            {
                if (!isFirstStep)
                {
                    if (!isLand)
                        _speed = 0.02f;
                    else isLand = false;
                    insideDown = false;
                    isFirstStep = true;
                    pressTime = Time.time;
                    prevTime = Time.time;
                }
                outsideDowm = true;
            }
            else if (!b1 && b2 && b3 && !b4)
            {
                // This branch mirrors the outside branch for the middle keys b2 and b3.
                if (!isFirstStep)
                {
                    if (!isLand)
                        _speed = 0.02f;
                    else isLand = false;
                    outsideDowm = false;
                    isFirstStep = true;
                    pressTime = Time.time;
                    prevTime = Time.time;
                }
                insideDown = true;
            }
            else if (b1 && b2 && b3 && b4)
            {
                //jump
                if (b1 && b2 && b3 && b4)
                {
                    // All four keys only raise the animator's jump trigger, and only if there has
                    // been no landing yet or jumpDeleyTime has passed since the last one; the
                    // flight itself begins when Jump is called.
                    if ((landingTime == 0) || (landingTime > 0 && (landingTime + jumpDeleyTime) < Time.time))
                    {
                        animator.SetTrigger("Jump Flag");
                        Debug.Log("Jump");
                    }
                }
            }
            else if(b1 || b2 || b3 || b4)
            {
                // Checked case by case, this is true for every two-key or three-key combination
                // other than the two step pairs, so those count as a miss; a single key on its own
                // is ignored.
                if(!(b1 && !b2 && !b3 && !b4) && !(!b1 && b2 && !b3 && !b4) && !(!b1 && !b2 && b3 && !b4) && !(!b1 && !b2 && !b3 && b4) && (((b1 || b4) && (!b2 || !b3)) || ((!b1 || !b4) && (b2 || b3))))
                {
                    Debug.Log(b1.ToString() + " , " + b2.ToString() + " , " + b3.ToString() + " , " + b4.ToString());
                    yield return new WaitForFixedUpdate();
                    animator.SetTrigger("Miss");
                    // A miss divides speed by 1.8, so 0.12 becomes about 0.067, and the stride
                    // then needs a fresh first step.
                    _speed /= 1.8f;
                    isFirstStep = false;
                    insideDown = false;
                    outsideDowm = false;
                    LastinsideStep = false;
                    LastOutsideStep = false;
                }
            }

            if (isFirstStep)
            {
                if (insideDown && !outsideDowm)
                {
                    // Only a change of pair counts as a step, so holding or repeating the inside
                    // pair does nothing until an outside step follows.
                    if (!LastinsideStep)
                    {
                        CameraManager.instance.ShakeCam(.5f, 3, 0.1f);
                        animator.SetTrigger("Inside");
                        prevTime = pressTime;
                        pressTime = Time.time;
                        // This is true only on the first step, where both times were set from the
                        // same Time.time, and it gives a fixed starting speed of 0.05.
                        if (pressTime == prevTime)
                        {
                            _speed = 0.05f;
                            Debug.Log("Start!!!!!!!!!!!!1");
                        }
                        else SpeedDecrease();

                        if (_speed < 0f) _speed = 0f;
                        // On ground every step gives a flat 0.12, whatever the rhythm.
                        if (transform.position.y < StartPoint.position.y)
                            _speed = 0.12f;
                    }
                    LastinsideStep = true;
                    LastOutsideStep = false;
                    insideDown = false;
                    outsideDowm = false;
                   
                }
                else if (outsideDowm && !insideDown)
                {
                    if (!LastOutsideStep)
                    {
                        CameraManager.instance.ShakeCam(.5f, 3, 0.1f);
                        animator.SetTrigger("Outside");
                        prevTime = pressTime;
                        pressTime = Time.time;
                        if (pressTime == prevTime)
                        {
                            _speed = 0.05f;
                            Debug.Log("Start!!!!!!!!!!!!1");
                        }
                        else SpeedDecrease();

                        if (_speed < 0f) _speed = 0f;
                        if (transform.position.y < StartPoint.position.y)
                            _speed = 0.12f;
                    }

                    LastinsideStep = false;
                    LastOutsideStep = true;
                    insideDown = false;
                    outsideDowm = false;
                }
                else
                {
                    // With no new step, speed drops by 0.0005 per physics step above StartPoint
                    // and is set to zero on ground; if it falls below zero, isWait freezes the
                    // pair until ReStart.
                    if (transform.position.y > StartPoint.position.y)
                        _speed -= 0.0005f;
                    else _speed = 0;

                    if(_speed < 0f && !isWait)
                    {
                        isWait = true;
                    }
                }

                // The extra drag of 0.001 after each move makes every step's speed fade, so the
                // player must keep the rhythm to keep moving.
                transform.Translate(0f, _speed, 0f);
                _speed -= 0.001f;
            }
        }
    }

    public void Wait()
    {
        isWait = true;
    }

    public void ReStart()
    {
        // The running Race must be stopped before the reset, or a second loop would also move the
        // pair.
        StopAllCoroutines();
        startTime = 0;
        _speed = 0;
        if (transform.position.y > StartPoint.position.y)
        {
            transform.position = ReStartTrs[Random.Range(0, ReStartTrs.Length)].position;
        }
        CameraManager.instance.transform.position = basicCamTarget.transform.position;
        CameraManager.instance.isShakeCam = false;
        camTarget.transform.position = basicCamTarget.transform.position;
        animator.Rebind();
        isFirstStep = false;
        insideDown = false;
        outsideDowm = false;
        landingTime = 0;
        LastinsideStep = false;
        LastOutsideStep = false;
        // Every tile in the scene is reset, and each Init also clears isCrush.
        foreach (var _tile in FindObjectsOfType<YunseulThreeLeggedRaceTile>())
        {
            _tile.Init();
        }
        isCrush = false;
        isWait = false;
        StartCoroutine(Race());
    }

    public void CheckPoint(Transform tr)
    {
    }

    public void Arrive()
    {
        // The interaction's coroutine runs on this behaviour, so StopAllCoroutines in ReStart also
        // stops it.
        StartCoroutine(interaction.EventOccur(false, null));
    }

    /// <summary>
    /// Calls after arrival are ignored. Each call counts a failure and drains 0.001 speed; once
    /// speed would go negative it is clamped to zero, the camera shakes hard, and isWait freezes
    /// the pair.
    /// </summary>
    public void StartSink()
    {
        if (isArrival) return;
        failNum++;
        _speed -= 0.001f;
        if (_speed < 0f)
        {
            _speed = 0f;
            CameraManager.instance.ShakeCam(3f, 3, 0.1f);
            if (!isWait)
            {
                isWait = true;
            }
        }
    }

    /// <summary>
    /// Has no effect during a flight; otherwise it records jumpTime for the flight timer in Race
    /// and adds 0.015 speed, so 0.1 becomes 0.115.
    /// </summary>
    public void Jump()
    {
        if (!isJump)
        {
            isJump = true;
            jumpTime = Time.time;
            _speed += 0.015f;
        }
    }

    /// <summary>
    /// The camera target moves only after the first step and before arrival. On ground it returns
    /// to basicCamTarget; above StartPoint, a speed over 0.18 sends it toward bustCamTarget, a
    /// speed under 0.05 toward failCamTarget, and any other speed toward basicCamTarget.
    /// </summary>
    void LateUpdate()
    {
        if (!isFirstStep || isArrival) return;

        if (transform.position.y < StartPoint.position.y)
        {
            camTarget.transform.position = Vector2.Lerp(camTarget.transform.position, basicCamTarget.transform.position, 1f * Time.deltaTime);
            return;
        }

        if (_speed > 0.18f)
        {
            // Movement stops within 0.5 units of a target, and the Lerp factor of Time.deltaTime
            // eases it in rather than snapping.
            if (Vector2.Distance(camTarget.transform.position, bustCamTarget.transform.position) > 0.5f)
            {
                camTarget.transform.position = Vector2.Lerp(camTarget.transform.position, bustCamTarget.transform.position, 1f * Time.deltaTime);
            }
        }
        else if (_speed < 0.05f)
        {
            if (Vector2.Distance(camTarget.transform.position, failCamTarget.transform.position) > 0.5f)
            {
                camTarget.transform.position = Vector2.Lerp(camTarget.transform.position, failCamTarget.transform.position, 1f * Time.deltaTime);
            }
        }
        else if (Vector2.Distance(camTarget.transform.position, basicCamTarget.transform.position) > 0.5f)
        {
            camTarget.transform.position = Vector2.Lerp(camTarget.transform.position, basicCamTarget.transform.position, 1f * Time.deltaTime);
        }
    }
}
