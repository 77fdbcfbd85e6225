/*
 * A door whose outcome depends on the boss key and on keyed events in its interaction.
 */
using UnityEngine;

public class DemoFactory_DoorObject : DarimoonEmergencyStairDoor
{
    /// <summary>
    /// Nothing happens once isOpen is set. With the key, and when CheckAllTogether passes, the open
    /// event runs, the base collider is disabled, the key is consumed and the door stays open. With
    /// the key but no pass, the second event runs instead. Without the key, the locked-door event
    /// runs.
    /// </summary>
    public override void Talk(PlayerCharacter character)
    {
        if (interaction && !isOpen)
        {
            if (character.GetBossKey())
            {
                if (interaction.satisfiedEvents.ContainsKey("문열림") && PlayControllManager.instance.CheckAllTogether(character))
                {
                    // The event's name is this object's string form joined with the event key.
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["문열림"].interactionData,
                    this + "문열림", gameObject, interaction, character));
                    baseCollider.enabled = false;
                    character.SetBossKey(false);

                    isOpen = true;
                }
                else if (interaction.satisfiedEvents.ContainsKey("친구챙겨"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["친구챙겨"].interactionData,
                    this + "친구챙겨", gameObject, interaction, character));
                }
            }
            else
            {
                if (interaction.satisfiedEvents.ContainsKey("잠긴문"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["잠긴문"].interactionData,
                    this + "잠긴문", gameObject, interaction, character));
                }
            }
        }
    }
}
