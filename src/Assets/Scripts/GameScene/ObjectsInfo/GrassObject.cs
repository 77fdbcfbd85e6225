/*
 * A field object whose player Use starts its interaction event.
 */
using UnityEngine;

public class GrassObject : FieldObject
{
    public override void Use(PlayerCharacter character)
    {
        if (interaction)
        {
            StartCoroutine(interaction.EventOccur(false, character));

        }
    }
}
