/*
 * Talking plays the interaction's event. If the completed events then hold @대도방숙이, it blocks
 * control and raises the siren on the talking player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarimoonFireHydrantObject : FieldObject
{
    public override void Talk(PlayerCharacter character)
    {
        StartCoroutine(myEvent(character));
    }
    IEnumerator myEvent(PlayerCharacter character)
    {
        if (interaction)
        {
            // Waits for the interaction event to finish, so the completed-event check sees its
            // result.
            yield return StartCoroutine(interaction.EventOccur(false, character));
            if (GameManager.instance.completedEvnets.ContainsKey("@대도방숙이"))
            {
                // Control is blocked by adding this object's hash code to the block list before
                // the siren starts.
                GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
                DarimoonSirenEvent.instance.Siren(character);
            }
        }
    }
}
