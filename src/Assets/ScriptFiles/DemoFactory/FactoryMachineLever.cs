/*
 * A lever that first plays its optional special interaction to the end. It then holds an entry in
 * the GameManager event list while the push animation runs and every linked machine operates, and
 * releases the entry one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FactoryMachineLever : FieldObject
{
    public FactoryMachine[] machines;
    public InteractionObject spcInteraction;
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
        StartCoroutine(OperateCor(character));
    }

    IEnumerator OperateCor(PlayerCharacter character)
    {
        if (spcInteraction)
        {
            // The special interaction is awaited, so the machines only operate after it finishes.
            yield return StartCoroutine(spcInteraction.EventOccur(false, character));
        }
        GameManager.instance.EVTCallerCodeList.Add(GetHashCode());
        yield return StartCoroutine(character.CharacterAnimatorSetTrigger("Push Button"));
        foreach (FactoryMachine m in machines)
        {
            m.Operate();
        }
        yield return new WaitForSeconds(1f);
        GameManager.instance.EVTCallerCodeList.Remove(GetHashCode());
    }
}
