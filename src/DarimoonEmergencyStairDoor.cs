/*
 * A stair door that only the boss key opens. An ordinary key and empty hands each play their own
 * refusal event. If the door starts with isOpen set, Start plays the open animation and disables
 * talking and the collider.
 */
using UnityEngine;

public class DarimoonEmergencyStairDoor : FieldObject
{
    public bool isOpen;

    protected override void Start()
    {
        base.Start();
        if (isOpen)
        {
            ani.SetTrigger("Open");
            TalkCapability = false;
            baseCollider.enabled = false;
        }
    }

    /// <summary>
    /// Returns true only when the door allows talking, a non-null player is talking, the door is
    /// not talking, using or pushing, and it is still closed.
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
            if (character as PlayerCharacter is var player && player && !isOpen)
            {
                return true;
            }
        }

        return false;
    }

    public override void Talk(PlayerCharacter character)
    {
        if (interaction && !isOpen)
        {
            // The boss key is checked first, so a player holding both keys takes the opening path.
            if (character.GetBossKey())
            {
                // If the 문열림 event is missing, nothing happens: the door stays closed and the key
                // is kept.
                if (interaction.satisfiedEvents.ContainsKey("문열림"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["문열림"].interactionData, this + "문열림", gameObject, interaction, character));
                    // After opening, the collider is disabled, the boss key is consumed, and
                    // isOpen blocks any further talk.
                    baseCollider.enabled = false;
                    character.SetBossKey(false);
                    isOpen = true;
                }
            }
            else if (character.GetKey())
            {
                if (interaction.satisfiedEvents.ContainsKey("다른열쇠"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["다른열쇠"].interactionData, this + "다른열쇠", gameObject, interaction, character));
                }
            }
            else
            {
                if (interaction.satisfiedEvents.ContainsKey("잠긴문"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["잠긴문"].interactionData, this + "잠긴문", gameObject, interaction, character));
                }
            }
        }
    }
}
