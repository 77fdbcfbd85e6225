/*
 * Runs this character's aim-and-throw ability as the SpecialAbility1 coroutine. It waits for any
 * walk to finish and marks each cell of an 11×11 aim grid as reachable or walled off. It then
 * turns the character until its facing ray is clear and puts the Aim marker one cell ahead. While
 * this character is the controlled player and isAbility1 stays set, cross-key input moves the aim
 * one cell at a time. The aim snaps to targets listed in AimPositionDic, and the character turns
 * in 45-degree sectors. Releasing B or X cancels. Releasing A throws a bullet to the aim point and
 * calls hitMayo on a CCTVObject or DarimoonSensorLight it lands on. WhenChangeOtherPlayer clears
 * isAbility1, which ends the loop and runs the shared cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MayoCharacter : PlayerCharacter
{
    /// <summary>
    /// Delay between aim steps. It is halved while CrossKey is still non-zero after a step, so a
    /// held key repeats at 0.0625 s with the default value.
    /// </summary>
    public float waitTimeOfMovingAim = 0.125f;
    /// <summary>
    /// Length of the pause after a cancel or a throw. Any cross-key input during it triggers
    /// "Reset" and ends it early.
    /// </summary>
    public float waitTimeShoot = 0.875f;

    public GameObject Aim;
    public GameObject AimSilhouette;
    public GameObject MayoBullet;

    public StringVectorDic AimPositionDic;
    public StringVectorDic MayoPositionDic;

    /// <summary>
    /// Each renderer sits at an integer local offset around a shared parent. The offset plus 5
    /// indexes checkAimGrid, so offsets must truncate to −5..5. For example, local (−2, 3) maps to
    /// [3, 8].
    /// </summary>
    public SpriteRenderer[] aimGrid;
    public bool[,] checkAimGrid = new bool[11, 11];

    /// <summary>
    /// Index 0 colours blocked cells and index 1 colours open cells, so at least two entries are
    /// needed.
    /// </summary>
    public Color[] colors;

    public LayerMask mayoTargetLayerMask;

    // pos1의 pos2에 대한 각도(-)
    float getAngle(Vector2 from, Vector2 to)
    {
        // Atan2 gives degrees from the +x axis, and negative results are shifted by 360 into
        // 0..360. For example, straight down gives −90, which becomes 270.
        float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * 180 / Mathf.PI;

        return angle >= 0 ? angle : angle + 360;
    }

    protected override IEnumerator SpecialAbility1()
    {
        // Icon 2 is shown while aiming. Both exits through B/X or A swap the icons back.
        PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(false);
        PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(true);

        if (isWalk)
        {
            // Waiting for arrival keeps the grid raycasts below from starting at a mid-walk
            // position.
            yield return new WaitUntil(() => isArrival);
        }

        yield return StartCoroutine(WhenActEventAnimationFunc());
        
        myAnimator.SetTrigger("Aim");

        foreach (SpriteRenderer r in aimGrid)
        {
            // A Block-layer hit between the character and a cell means a wall lies in between.
            // That cell is marked false, so the aim can never step onto it.
            RaycastHit hit = CheckColliderFromTo(transform.position, r.transform.position, 1 << LayerMask.NameToLayer("Block"));

            if (hit.collider)
            {
                checkAimGrid[5 + (int)r.transform.localPosition.x, 5 + (int)r.transform.localPosition.y] = false;
                r.color = colors[0];
            }
            else
            {
                // Only open cells are renamed to their "x,y" grid indices.
                r.name = (5 + (int)r.transform.localPosition.x) +
                    "," + (5 + (int)r.transform.localPosition.y);
                checkAimGrid[5 + (int)r.transform.localPosition.x, 5 + (int)r.transform.localPosition.y] = true;
                r.color = colors[1];
            }
        }

        if (aimGrid[0] != null)
        {
            aimGrid[0].transform.parent.gameObject.SetActive(true);
        }
            
        bool turnDirectionBool = false;

        // Re-reads the facing from the animator's DirX/DirY on each pass and turns while a Block
        // ray blocks it. Turns alternate between reversing and swapping x with y. For example,
        // (1,0) blocked goes to (−1,0), then (0,−1), then (0,1).
        while (true)
        {
            Vector3 facingDirect = new Vector2(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
            RaycastHit hit = CheckCollider(transform.position, facingDirect, 1 << LayerMask.NameToLayer("Block"));

            if (hit.collider)
            {
                if (!turnDirectionBool)
                {
                    turnDirectionBool = true;
                    TurnToDirection(-facingDirect);
                }
                else
                {
                    turnDirectionBool = false;
                    TurnToDirection(new Vector3(facingDirect.y, facingDirect.x));
                }
            }
            else
            {
                break;
            }
        }

        Aim.transform.position = transform.position + new Vector3(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));
        AimSilhouette.transform.position = Aim.transform.position;

        Aim.SetActive(true);
        AimSilhouette.SetActive(true);

        string targetName = "";

        yield return new WaitForFixedUpdate();

        Vector2 aimPos = new Vector2(myAnimator.GetFloat("DirX"), myAnimator.GetFloat("DirY"));

        // A zero facing would put the aim on the character itself, so it starts one cell below
        // instead.
        if (aimPos == Vector2.zero)
            aimPos = Vector2.down;

        Collider prevHitCollider = null;

        // prevAimAngle is the centre of the 45-degree sector the character currently faces, and
        // angleRange1/angleRange2 are its edges at ±22.5. For example, aiming down gives a centre
        // of 270 and edges of 247.5 and 292.5.
        float prevAimAngle = -1;

        float angleRange1 = -1;
        float angleRange2 = -1;

        float angle = getAngle(transform.position, transform.position + (Vector3)aimPos);

        if (prevAimAngle == -1)
        {
            prevAimAngle = angle;
            angleRange1 = prevAimAngle - 22.5f;
            angleRange2 = prevAimAngle + 22.5f;
        }

        // The ray starts one unit behind the aim cell (Vector3.back is −z) and runs along +z, so
        // it finds whatever target-layer collider sits on that cell.
        var hit2 = CheckCollider(transform.position + (Vector3)aimPos + Vector3.back, Vector3.forward, mayoTargetLayerMask);

        if (hit2.collider)
        {
            prevHitCollider = hit2.collider;

            var hit3 = CheckCollider(transform.position + (Vector3)aimPos + Vector3.back, Vector3.forward, mayoTargetLayerMask);

            // Snapping happens only for a new root object whose collider name is a key in
            // AimPositionDic. Aim then gets the stored offset, while the silhouette sits on the
            // target itself.
            if (targetName != hit3.collider.gameObject.transform.root.name && AimPositionDic.ContainsKey(hit3.collider.gameObject.name))
            {
                targetName = hit3.collider.gameObject.transform.root.name;
                Aim.transform.position = hit3.collider.gameObject.transform.position +
                    (Vector3)AimPositionDic[hit3.collider.gameObject.name];
                AimSilhouette.transform.position = hit3.collider.gameObject.transform.position;
            }
        }
        
        // Losing control of this character or clearing isAbility1 leaves this loop and falls
        // through to the cleanup at its end.
        while (PlayControllManager.instance.PlayerNumber == MyPlayerNumber && isAbility1)
        {
            GetInputMove();

            if (CrossKey.x != 0 || CrossKey.y != 0)
            {
                // The stepped cell must index 0..10 and be open. For example, aimPos.x 5 with
                // CrossKey.x 1 gives index 11 and is rejected, so the aim stays put.
                if (5 + (int)(aimPos.x + CrossKey.x) < 11 &&
                    5 + (int)(aimPos.x + CrossKey.x) >= 0 &&
                    5 + (int)(aimPos.y + CrossKey.y) < 11 &&
                    5 + (int)(aimPos.y + CrossKey.y) >= 0 &&
                    checkAimGrid[5 + (int)(aimPos.x + CrossKey.x), 5 + (int)(aimPos.y + CrossKey.y)])
                {
                    aimPos += (Vector2.right * CrossKey.x);
                    aimPos += (Vector2.up * CrossKey.y);

                    // hit2 is overwritten as well, so at throw time it holds the collider under
                    // the last cell the aim moved to. MayoPositionDic is keyed off that collider.
                    var hit = hit2 = CheckCollider(transform.position + (Vector3)aimPos + Vector3.back, Vector3.forward, mayoTargetLayerMask);

                    if (hit.collider)
                    {
                        if (prevHitCollider && prevHitCollider == hit.collider)
                        {
                            // Staying on the same collider goes straight back to reading input. It
                            // skips the sound, the turn logic, the step delays and the frame
                            // yield, so a target covering several cells is crossed without
                            // pausing.
                            continue;
                        }

                        prevHitCollider = hit.collider;

                        if (targetName != hit.collider.gameObject.transform.root.name && AimPositionDic.ContainsKey(hit.collider.gameObject.name))
                        {
                            SoundManager.instance.PlaySound("Lock on-3-mono", this.transform.position);
                            targetName = hit.collider.gameObject.transform.root.name;
                            Aim.transform.position = hit.collider.gameObject.transform.position +
                                (Vector3)AimPositionDic[hit.collider.gameObject.name];
                            AimSilhouette.transform.position = hit.collider.gameObject.transform.position;
                        }
                        else
                        {
                            // A collider that is not in the dictionary, or another part of the
                            // current target's root, leaves the aim on the bare cell and clears
                            // targetName. Leaving the current target's root and returning to it
                            // then re-triggers the snap.
                            Aim.transform.position = transform.position + (Vector3)aimPos;
                            AimSilhouette.transform.position = Aim.transform.position;
                            targetName = "";
                        }
                    }
                    else
                    {
                        prevHitCollider = null;
                        Aim.transform.position = transform.position + (Vector3)aimPos;
                        AimSilhouette.transform.position = Aim.transform.position;
                        targetName = "";
                    }

                    angle = getAngle(transform.position, AimSilhouette.transform.position);
                    Debug.Log("Angle :: " + angle);

                    // A sector centred on 0 has angleRange1 at −22.5 and wraps across 0/360, so it
                    // goes to the else branch. For example, with the centre at 90 and the angle at
                    // 135 (≥112.5), the centre becomes 135 and the character turns anticlockwise.
                    if (angleRange1 > 0)
                    {
                        // The extra clause covers leaving the 315 sector upward: an angle of
                        // exactly 0 is never ≥ 337.5.
                        if (angle >= angleRange2 || (angle == 0 && prevAimAngle == 315))
                        {
                            prevAimAngle += 45;
                            // 315 + 45 = 360 wraps to 0. Both branches move only one sector per
                            // aim step.
                            prevAimAngle = prevAimAngle >= 360 ? prevAimAngle - 360 : prevAimAngle;
                            angleRange1 = prevAimAngle - 22.5f;
                            angleRange2 = prevAimAngle + 22.5f;
                            myAnimator.SetTrigger("TurnAntiClockwise");
                        }
                        else if (angle <= angleRange1)
                        {
                            prevAimAngle -= 45;
                            prevAimAngle = prevAimAngle < 0 ? prevAimAngle + 360 : prevAimAngle;
                            angleRange1 = prevAimAngle - 22.5f;
                            angleRange2 = prevAimAngle + 22.5f;
                            myAnimator.SetTrigger("TurnClockwise");
                        }
                    }
                    else
                    {
                        // With the centre at 0, an angle below 270 counts as anticlockwise, for
                        // example 45 ≥ 22.5. An angle above 270 and up to 337.5 counts as
                        // clockwise, for example 315, which moves the centre to −45 and then 315.
                        if (angle >= angleRange2 && angle < 270)
                        {
                            prevAimAngle += 45;
                            prevAimAngle = prevAimAngle >= 360 ? prevAimAngle - 360 : prevAimAngle;
                            angleRange1 = prevAimAngle - 22.5f;
                            angleRange2 = prevAimAngle + 22.5f;
                            myAnimator.SetTrigger("TurnAntiClockwise");
                        }
                        else if (angle > prevAimAngle && 
                            angle <= (angleRange1 + 360) && angle > 270)
                        {
                            prevAimAngle -= 45;
                            prevAimAngle = prevAimAngle < 0 ? prevAimAngle + 360 : prevAimAngle;
                            angleRange1 = prevAimAngle - 22.5f;
                            angleRange2 = prevAimAngle + 22.5f;
                            myAnimator.SetTrigger("TurnClockwise");
                        }
                    }

                    yield return new WaitForFixedUpdate();

                    if (CrossKey.x != 0 || CrossKey.y != 0)
                    {
                        yield return new WaitForSeconds(waitTimeOfMovingAim / 2);
                    } else
                    {
                        yield return new WaitForSeconds(waitTimeOfMovingAim);
                    }
                }
            }

            // Yields a frame before the release checks, so GetButtonUp is read on a fresh frame.
            yield return null;

            // Cancelling hides the aim and grid without throwing, holds the pose for up to
            // waitTimeShoot, then breaks out to cleanup.
            if (isAbility1 && (
                Input.GetButtonUp("B Button")
                || Input.GetButtonUp("X Button")))
            {
                PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(false);
                PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(true);

                Aim.SetActive(false);
                AimSilhouette.SetActive(false);

                if (aimGrid[0] != null)
                {
                    aimGrid[0].transform.parent.gameObject.SetActive(false);
                }

                yield return new WaitForSeconds(0.1f);

                float time = Time.time + waitTimeShoot;
                while (Time.time < time && isAbility1)
                {
                    GetInputMove();

                    if (CrossKey != Vector2.zero)
                    {
                        myAnimator.SetTrigger("Reset");

                        yield return new WaitForSeconds(0.125f);
                        
                        break;
                    } else
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }

                // 미요 발사 실패
                break;
            }

            if (isAbility1 && Input.GetButtonUp("A Button"))
            {
                PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon2.SetActive(false);
                PlayControllManager.instance.firendObjInfo[this.name].AbilityIcon1.SetActive(true);

                Aim.SetActive(false);
                AimSilhouette.SetActive(false);

                if (aimGrid[0] != null)
                {
                    aimGrid[0].transform.parent.gameObject.SetActive(false);
                }

                SoundManager.instance.PlaySound("Mayo Launch", this.transform.position);
                myAnimator.SetTrigger("Shoot");

                yield return new WaitForSeconds(0.125f);

                GameObject newBullet = Instantiate(MayoBullet, transform.position, transform.rotation);

                // The landing point is Aim plus the MayoPositionDic offset for the last cell's
                // collider, when that collider's name is a key.
                Vector3 bulletDestination = Aim.transform.position;
                // mayoPositionDic 참조로 미요 투척물 조정
                if (hit2.collider && MayoPositionDic.ContainsKey(hit2.collider.gameObject.name))
                {
                    bulletDestination = bulletDestination + (Vector3)MayoPositionDic[hit2.collider.gameObject.name];
                }

                // Each fixed step covers half the remaining 2D distance. For example, from 4 units
                // away the bullet moves to 2, 1, 0.5, 0.25, 0.125 and then 0.0625, stopping after
                // six steps. Vector2.Lerp sets z to 0 during flight, and the final assignment
                // restores the destination's z.
                while (Vector2.Distance(newBullet.transform.position, bulletDestination) > .1f)
                {
                    newBullet.transform.position = Vector2.Lerp(newBullet.transform.position, bulletDestination, .5f);

                    yield return new WaitForFixedUpdate();
                }

                newBullet.transform.position = bulletDestination;

                SpriteRenderer sr = newBullet.GetComponent<SpriteRenderer>();

                bool isHitCCTV = false;
                
                CCTVObject cctv = null;
                DarimoonSensorLight sensorLight = null;

                // The hit is judged by prevHitCollider, the last distinct collider the aim moved
                // onto. CCTVObject is looked for first and DarimoonSensorLight only if there is
                // none.
                if (prevHitCollider)
                {
                    cctv = prevHitCollider.gameObject.GetComponentInParent<CCTVObject>();

                    if (cctv)
                    {
                        isHitCCTV = true;
                    }

                    if (!isHitCCTV)
                    {
                        sensorLight = prevHitCollider.gameObject.GetComponentInParent<DarimoonSensorLight>();

                        if (sensorLight)
                        {
                            isHitCCTV = true;
                        }
                    }
                }

                Animator newBulletAnimator = newBullet.GetComponent<Animator>();
                // The spread animation, sorting change and hitMayo calls all happen only when the
                // bullet prefab has an Animator. Random.Range(0, 3) picks 0, 1 or 2.
                if (newBulletAnimator)
                {
                    newBulletAnimator.SetInteger("Random", Random.Range(0, 3));

                    if (!isHitCCTV)
                    {
                        newBulletAnimator.SetTrigger("Spread");
                        sr.sortingLayerName = "Default";
                        sr.sortingOrder = 0;
                    }
                    else
                    {
                        newBulletAnimator.SetTrigger("Fast Spread");
                        sr.sortingLayerName = "Wall";
                        sr.sortingOrder = 10;

                        yield return new WaitForSeconds(0f);

                        if (cctv)
                        {
                            cctv.hitMayo();
                        }
                        else if (sensorLight)
                        {
                            isHitCCTV = true;
                            sensorLight.hitMayo();
                        }
                    }
                }

                yield return new WaitForSeconds(.1f);

                // The same pose hold as the cancel path, using a 0.1 s wait after a cross-key
                // Reset.
                float time = Time.time + waitTimeShoot;
                while (Time.time < time && isAbility1)
                {
                    GetInputMove();

                    if (CrossKey != Vector2.zero)
                    {
                        myAnimator.SetTrigger("Reset");

                        yield return new WaitForSeconds(0.1f);

                        break;
                    }
                    else
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }

                break;
            }
        }

        // Cleanup shared by cancel, throw and a lost isAbility1 or control. The character is left
        // facing the last aim position.
        if (aimGrid[0] != null)
        {
            aimGrid[0].transform.parent.gameObject.SetActive(false);
        }

        TurnToDirection(Aim.transform.position - transform.position);

        myAnimator.SetTrigger("Reset");
        Aim.SetActive(false);
        AimSilhouette.SetActive(false);
    }

    protected override IEnumerator SpecialAbility2()
    {
        yield return null;
    }

    /// <summary>
    /// Only clears the ability flag and resets the animator. SpecialAbility1 notices the flag on
    /// its next check and runs its own cleanup.
    /// </summary>
    protected override void WhenChangeOtherPlayer()
    {
        if (isAbility1)
        {
            isAbility1 = false;
            myAnimator.SetTrigger("Reset");

            return;
        }
    }
}
