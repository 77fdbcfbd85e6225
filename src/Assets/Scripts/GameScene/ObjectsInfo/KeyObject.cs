/*
 * A pickup that, when talked to by a player holding no key, runs its optional "획득" event, then
 * grants a normal or boss key, marks itself empty and may destroy itself.
 */
using System.Collections;
using UnityEngine;
public class KeyObject : FieldObject
{
    public bool isBossKey;
    public bool isEmpty = false;
    public bool isDestory = false;
    public override void Talk(PlayerCharacter character)
    {
        if (interaction && !isEmpty)
        {
          
           // A player already holding either kind of key cannot take another and hears a negative
           // sound instead.
           if(character &&  character.GetKey()==false && character.GetBossKey()==false)
            StartCoroutine(GetKey(character));
            else
            {
                SoundManager.instance.PlaySound("Negative Sound", transform.position);
            }
        }
     }
    protected virtual IEnumerator GetKey(PlayerCharacter character)
    {
        if (interaction.satisfiedEvents.ContainsKey("획득"))
        {
            yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["획득"].interactionData, "획득", gameObject, interaction, character, true));
        }
        if (isBossKey)
        {
            SoundManager.instance.PlaySound("Superpositive Sound", transform.position);
            character.SetBossKey(true);
        }
        else
        {
            SoundManager.instance.PlaySound("Positive Sound", transform.position);
            character.SetKey(true);
        }
        // Marking it empty stops later talks from granting another key when the object is not
        // destroyed.
        isEmpty = true;
        if (isDestory)
        {
            Destroy(gameObject);
        }
    }
}
