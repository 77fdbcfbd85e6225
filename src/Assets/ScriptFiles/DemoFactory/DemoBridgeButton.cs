/*
 * A button that moves its bridge up or down when talked to. It then holds an entry in the
 * GameManager block list while the push animation plays. The wait is WaitSuccessTime when the
 * bridge moved and WaitFailTime when it did not, and after the wait any attached interaction event
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemoBridgeButton : FieldObject
{
    public DemoBridge bridge;
    public float WaitSuccessTime = 1f;
    public float WaitFailTime;
    public bool isUp;
    /// <summary>
    /// Talking is refused for a null character or while this object is already talking, being used
    /// or being pushed.
    /// </summary>
    public override bool AttemptTalk(CharacterObject character)
    {
        if (TalkCapability)
        {
            if (character == null)
            {
                return false;
            }

            if (isTalking || isUsing || isPushing)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    public override void Talk(PlayerCharacter character)
    {
        bool moveResult = false;

        // isUp fixes the direction, so each button only ever moves its bridge one way.
        if (isUp)
        {
            moveResult = bridge.UpBridge();
        }
        else
        {
            moveResult = bridge.DownBridge();
        }

        StartCoroutine(WaitMoveCor(character, moveResult));
    }
    IEnumerator WaitMoveCor(PlayerCharacter character, bool result)
    {
        // The same GetHashCode value is added here and removed after the wait, so the entry lasts
        // exactly as long as the wait.
        GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
        StartCoroutine(character.CharacterAnimatorSetTrigger("Push Button"));
        yield return new WaitForSeconds((result ? WaitSuccessTime : WaitFailTime));
        GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
        if (interaction)
        {
            StartCoroutine(interaction.EventOccur(false, character));
        }
    }

}
