/*
 * Moves a player character into and out of a ventilation shaft through paired vents, and a trigger
 * tells the shaft's animator when the controlled player is close enough to look outside.
 * AttemptTalk or AttemptPush decide whether a character may use a vent, and Talk and Push both
 * start OpenVent. OpenVent adds this object's hash code to GameManager's CRTLBlockCallerCodeList,
 * and each of its branches removes it when its sequence ends. The vent object at ventStartTR is
 * the counterpart whose animation plays and where the character is placed. A demo mode runs a
 * scripted two-character sequence instead of the normal move.
 */
using UnityEngine;
using System.Collections;

public class LookOutsideInVent : MonoBehaviour
{
    public VentilationShaft myVS;

    /// <summary>
    /// Compared with the 2D distance, which ignores z. With 0.25, a player 0.2 units away sets
    /// "Look" true, and one 0.3 units away sets it false.
    /// </summary>
    public float distance = 0.25f;

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player" && other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock"))
        {
            // Only the currently controlled player can set "Look"; any other player in the trigger
            // clears it.
            if (PlayControllManager.instance.currentPlayer == other.gameObject.GetComponentInParent<PlayerCharacter>())
            {
                if (Vector2.Distance(transform.position, other.transform.position) < distance)
                {
                    myVS.myAnimator.SetBool("Look", true);
                }
                else
                {
                    myVS.myAnimator.SetBool("Look", false);
                }
            }
            else
            {
                myVS.myAnimator.SetBool("Look", false);
            }
        }
    }
}

public class VentObject : FieldObject
{
    public VentilationShaft myVS;
    public Transform ventStartTR;
    public float waitTime = 2f;
    /// <summary>
    /// Taken from the ventStartTR object in Start; its animation plays when a character leaves the
    /// shaft.
    /// </summary>
    VentObject otherVent;

    /// <summary>
    /// Marks the vent on the inside of the shaft. It decides which flight state may use the vent
    /// and which branch OpenVent takes.
    /// </summary>
    public bool isInsider = false;
    public bool isDemoPlay = false;

    /// <summary>
    /// Controller swapped onto the "Main cha!" character for part of the demo sequence; indooAC
    /// keeps that character's own controller so it can be restored.
    /// </summary>
    public RuntimeAnimatorController baraduAC;
    public RuntimeAnimatorController indooAC;

    /// <summary>
    /// Layer mask for the check below the exit point before a character leaves the shaft in demo
    /// mode.
    /// </summary>
    public LayerMask CheckPlayer;

    protected override void Start()
    {
        // The item type is assigned before base.Start runs.
        type = ItemType.Vent;
        base.Start();
        otherVent = ventStartTR.gameObject.GetComponent<VentObject>();

        if (mySpriteRenderer == null)
            mySpriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// Outside vents accept only flying characters, and inside vents accept only non-flying ones.
    /// Demo play skips this check once the character is not busy.
    /// </summary>
    public override bool AttemptTalk(CharacterObject character)
    {
        if (TalkCapability)
        {
            if (character == null) return false;
            if (isTalking || isUsing || isPushing) return false;

            if (isDemoPlay == true) return true;

            if (isInsider == false && (character as PlayerCharacter).isFlight)
                return true;
            else if (isInsider && (character as PlayerCharacter).isFlight == false)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same rule as AttemptTalk, without the TalkCapability and isTalking checks.
    /// </summary>
    public override bool AttemptPush(CharacterObject character)
    {
        if (character == null) return false;
        if (isUsing || isPushing) return false;

        if (isDemoPlay == true) return true;

        if (isInsider == false && (character as PlayerCharacter).isFlight)
            return true;
        else if (isInsider && (character as PlayerCharacter).isFlight == false)
            return true;

        return false;
    }

    public override bool Push(PlayerCharacter character)
    {
        StartCoroutine(OpenVent(character));
        return true;
    }

    public override void Talk(PlayerCharacter character)
    {
        StartCoroutine(OpenVent(character));
    }

    IEnumerator OpenVent(PlayerCharacter character)
    {
        // Any linked interaction event finishes before the vent sequence starts.
        if (interaction)
        {
            yield return StartCoroutine(interaction.EventOccur(false, character));
        }

        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());

        if (isDemoPlay == true)
        {
            if (isInsider == false)
            {
                PlayerCharacter barabin = GameManager.instance.CharacterCache["Barabin"] as PlayerCharacter;
                PlayerCharacter indoo = GameManager.instance.CharacterCache["Main cha!"] as PlayerCharacter;

                // The scripted sequence needs both characters in the same control group; otherwise
                // only the registration is undone.
                if (PlayControllManager.instance.GetMyGroup(barabin) == PlayControllManager.instance.GetMyGroup(indoo))
                {
                    CameraManager.instance.SetCamTarget(indoo.gameObject, false);

                    // Saves the current controller so it can be put back after baraduAC has been
                    // used.
                    indooAC = indoo.myAnimator.runtimeAnimatorController;

                    // Freezes whichever character did not start the sequence.
                    if (character == indoo) barabin.stopFlag = true;
                    else indoo.stopFlag = true;

                    yield return new WaitForSeconds(0.25f);

                    barabin.stopFlag = false;

                    bool isRight = false;

                    // Barabin walks to the marker on the side it already stands on, and isRight
                    // picks the matching "Baradu" trigger for the other character.
                    if(barabin.transform.position.x >= indoo.transform.position.x)
                    {
                        GameObject barabinToOtherSide = GameObject.Find("Main cha Right");
                        yield return StartCoroutine(barabin.GoToDestination(barabinToOtherSide.transform.position, isGuide:true));
                        isRight = true;
                    }
                    else
                    {
                        GameObject barabinToOtherSide = GameObject.Find("Main cha Left");
                        yield return StartCoroutine(barabin.GoToDestination(barabinToOtherSide.transform.position, isGuide: true));
                    }

                    yield return StartCoroutine(indoo.WhenActEventAnimationFunc());
                    if(isRight)
                        indoo.myAnimator.SetTrigger("Baradu right");
                    else
                        indoo.myAnimator.SetTrigger("Baradu left");

                    // Moves Barabin five units along -z and hides its sprite while the other
                    // character animates.
                    barabin.Respawn(transform.position + Vector3.back * 5f);
                    barabin.mySpriteRenderer.enabled = false;
                    barabin.myShadowSpriteRenderer.sortingLayerName = "UnderBackground";
                    yield return new WaitForSeconds(1.7f);

                    indoo.TurnToDirection(Vector3.up);

                    // Plays the act animation with baraduAC, then Init resets the character.
                    yield return StartCoroutine(indoo.WhenActEventAnimationFunc(baraduAC));
                    indoo.Init();

                    yield return StartCoroutine(indoo.GoToDestination(transform.position + Vector3.down, isGuide: true));
                    yield return new WaitForSeconds(0.33f);
                    indoo.myAnimator.SetTrigger("Act1");

                    ani.SetTrigger("Outside Open");
                    yield return new WaitForSeconds(3f);

                    // Restores the controller saved at the start of the sequence.
                    indoo.myAnimator.runtimeAnimatorController = indooAC;
                    PlayControllManager.instance.SelectPlayer(indoo);
                    yield return new WaitForSeconds(0.1f);
                    CameraManager.instance.SetCamTarget(barabin.gameObject, false);

                    // Barabin enters the shaft one unit above the exit point and is drawn on the
                    // "Ceiling" sorting layer.
                    myVS.AddPlayer(barabin);
                    barabin.Respawn(ventStartTR.position + Vector3.up);
                    barabin.TurnToDirection(Vector3.up);
                    barabin.mySpriteRenderer.sortingLayerName = "Ceiling";
                    barabin.myShadowSpriteRenderer.sortingLayerName = "Ceiling";
                    
                    barabin.myShadowSpriteRenderer.sortingOrder = 1;
                    // The collider stays off for one physics step after the respawn.
                    barabin.baseCollider.enabled = false;

                    yield return new WaitForFixedUpdate();
                    barabin.baseCollider.enabled = true;
                    if (barabin != PlayControllManager.instance.currentPlayer)
                    {
                        PlayControllManager.instance.SelectPlayer(barabin);
                        yield return new WaitForSeconds(0.25f);
                    }

                    yield return new WaitForFixedUpdate();
                    // Removes the character that started the sequence from its group.
                    PlayControllManager.instance.GetOutOfGroup(character);
                    indoo.Init();
                    GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
                }
                else
                {
                    GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
                }
            }
            else
            {
                yield return StartCoroutine(character.WhenActEventAnimationFunc());

                character.myAnimator.SetTrigger("Open Vent Inside");
                yield return new WaitForSeconds(0.45f);

                // If a player stands just below the exit point, it is sent further down so the
                // leaving character can be placed one unit below ventStartTR.
                RaycastHit hit = CheckCollider(ventStartTR.position, Vector3.down, CheckPlayer);
                if(hit.collider != null)
                {
                    PlayerCharacter hitCharacter = hit.collider.GetComponentInParent<PlayerCharacter>();
                    if (hitCharacter)
                    {
                        StartCoroutine(hitCharacter.AvoidCor(Vector3.down));
                    }
                }

                // The fade and the counterpart's "Inside Open" animation start before the
                // character is moved out of the shaft.
                CameraManager.instance.FadeIn();
                yield return new WaitForSeconds(0.05f);
                otherVent.ani.SetTrigger("Inside Open");

                myVS.RemoePlayer(character);
                character.transform.position = ventStartTR.position + Vector3.down;

                CameraManager.instance.SetCamTarget(character.gameObject, false);

                // Restores the sorting layers used outside the shaft.
                character.mySpriteRenderer.sortingLayerName = "Default";
                character.myShadowSpriteRenderer.sortingLayerName = "Background";
                character.myShadowSpriteRenderer.sortingOrder = 100;
                yield return new WaitForSeconds(1.25f);

                PlayControllManager.instance.GetOutOfGroup(character);
                GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
                yield return new WaitForSeconds(0.25f);
            }
        }
        else if (isInsider == false)
        {
            // Entering from outside ends flight before the character is added to the shaft.
            character.myAnimator.SetTrigger("Open Vent Outside");
            character.isFlight = false;
            character.myAnimator.SetBool("Fly", false);
            yield return new WaitForSeconds(1f);

            ani.SetTrigger("Open");
            yield return new WaitForSeconds(1.5f);

            myVS.AddPlayer(character);
            // Places the character at the exit point, offset by its move direction.
            character.transform.position = ventStartTR.position + character.GetMoveDirect();
            CameraManager.instance.SetCamTarget(character.gameObject, false);
            yield return new WaitForSeconds(0.1f);

            character.mySpriteRenderer.sortingLayerName = "Ceiling";
            character.myShadowSpriteRenderer.sortingLayerName = "Ceiling";

            // Sets shadow order 1 on "Ceiling"; leaving resets it to order 100 on "Background".
            character.myShadowSpriteRenderer.sortingOrder = 1;

            PlayControllManager.instance.GetOutOfGroup(character);
            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
        }
        else
        {
            character.myAnimator.SetTrigger("Open Vent Inside");
            yield return new WaitForSeconds(0.5f);

            otherVent.ani.SetTrigger("Open");

            // Leaving from inside puts the character back into flight, matching the outside vent's
            // rule that only flying characters may use it.
            character.isFlight = true;
            character.myAnimator.SetBool("Fly", true);

            myVS.RemoePlayer(character);
            character.transform.position = ventStartTR.position + character.GetMoveDirect();
            CameraManager.instance.SetCamTarget(character.gameObject, false);

            character.mySpriteRenderer.sortingLayerName = "Default";
            character.myShadowSpriteRenderer.sortingLayerName = "Background";
            character.myShadowSpriteRenderer.sortingOrder = 100;
            yield return new WaitForSeconds(1f);

            PlayControllManager.instance.GetOutOfGroup(character);
            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
            yield return new WaitForSeconds(0.25f);

            // Flight is set again after the waits above.
            character.isFlight = true;
        }
    }
}
