/*
 * Hurts a player or enemy that walks into this object and then runs its interaction event. Push
 * for players and enemies starts PushBack and returns true, while an NPC push only sets isUsing
 * and returns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageObject : FieldObject
{
    public bool isAttack = true;
    public int damage = -1;

    public override bool AttemptPush(CharacterObject character)
    {
        return true;
    }
    public override bool Push(PlayerCharacter character)
    {
        Debug.Log("Push ");
        StartCoroutine(PushBack(character));
        return true;
    }
    public override bool Push(EnemyCharacter character)
    {
        StartCoroutine(PushBack(character));
        return true;
    }
    public override bool Push(NonPlayerCharacter character)
    {
        isUsing = true;
        return false;
    }

    IEnumerator PushBack(CharacterObject character)
    {
        // Waits until the character is within 0.5 units, so the hit happens on contact rather than
        // when the push begins.
        yield return new WaitUntil(() => (Vector2.Distance(character.transform.position, transform.position) < 0.5f));
        if (isAttack && !character.isMoveBackByAttack)
        {
            // Setting this flag first lets only one hit land until other code clears it.
            character.isMoveBackByAttack = true;
            if(character is PlayerCharacter)
            {
                (character as PlayerCharacter).BeAttack(damage);
            }
            if (isTalking && interaction)
            {
                interaction.EventOccur(false, character);
            }
        }

        if (interaction)
        {
            yield return StartCoroutine(interaction.EventOccur(false,character));
        }
    }
}
