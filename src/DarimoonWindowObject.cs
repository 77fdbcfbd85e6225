/*
 * Each player who talks to the window plays its passing event and is recorded by name. The flight
 * variant plays for a flying Baramil. The player is then destroyed, and the third pass loads the
 * next scene with the recorded order as the team.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarimoonWindowObject : FieldObject
{
    int passedCount;
    public string nextSceneName;
    public List<string> playerOrder;
    public float indoTime;
    public float baTime1;
    public float baTime2;
    public float maTime;

    public override void Talk(PlayerCharacter character)
    {
        if (interaction)
        {
            StartCoroutine(TurnOverWindow(character));
        }

    }

    IEnumerator TurnOverWindow(PlayerCharacter character)
    {


        // The as-cast yields null for other character types, and the null check fails for them.
        if (character as BaramilCharacter && character.isFlight)
        {
            // The dictionary indexer throws if the key is absent, so the interaction must define
            // both window events.
            yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["다리문 박물관 창문 이벤트 비행중"].interactionData, character.name + " 다리문 박물관 창문 이벤트 비행중", gameObject, interaction, character));
        }
        else
        {
            yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["다리문 박물관 창문 이벤트"].interactionData, character.name + " 다리문 박물관 창문 이벤트", gameObject, interaction, character));
        }
        if (!playerOrder.Contains(character.name))
        {
            playerOrder.Add(character.name);
        }
        // Mayo's pass holds the control block for maTime before counting.
        if (character.name == "Mayo")
        {
            GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
            yield return new WaitForSeconds(maTime);
            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
        }
        // Counts passes, not distinct names, so a repeated pass also counts.
        passedCount++;

        // On the third pass, control is blocked for one second before that player is destroyed and
        // the scene changes.
        if (passedCount == 3)
        {
            GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
            yield return new WaitForSeconds(1f);
            GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
           

            Destroy(character.gameObject);

            PlayControllManager.instance.formATeam = playerOrder.ToArray();
            GameManager.instance.EnterScene(nextSceneName, false);
        }
        else
        {
            Destroy(character.gameObject);
        }
    }
}
