/*
 * A lock that a player holding an ordinary key can hold open. isOpenLock stays true until the
 * player changes move direction, limitTime passes or the key box succeeds. KeyBoxObject requires
 * every lock to be open at once. Boss-key holders and players with no key get refusal events
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeyBoxLockObject : FieldObject
{

    public bool isOpenLock;
    public KeyBoxObject keyBox;
    public float limitTime;

    public override void Talk(PlayerCharacter character)
    {
        if (interaction)
        {
            // The ordinary key is checked before the boss key.
            if (character && character.GetKey())
            {
                StartCoroutine(GetKey(character));
            }
            else if (character && character.GetBossKey())
            {
                if (interaction.satisfiedEvents.ContainsKey("다른열쇠"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["다른열쇠"].interactionData, "다른열쇠", gameObject, interaction, character));
                }
            }
            else
            {
                SoundManager.instance.PlaySound("Negative Sound", transform.position, false);

                if (interaction.satisfiedEvents.ContainsKey("사용불가"))
                {
                    StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["사용불가"].interactionData, "사용불가", gameObject, interaction, character));
                }
            }
        }
    }

    IEnumerator GetKey(PlayerCharacter character)
    {
        if (interaction.satisfiedEvents.ContainsKey("사용"))
        {
            // The event label includes this object's name, so each lock's use event is tracked
            // separately.
            yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["사용"].interactionData, name + " 사용", gameObject, interaction, character));
        }
        // Captures the move direction when the lock opens. For example, with limitTime 5 and an
        // opening at time 10, WaitWhile releases by time 15 at the latest.
        Vector3 currentDirect = character.GetMoveDirect();
        float time = Time.time;
        ani.SetBool("Open", true);
        isOpenLock = true;
        yield return new WaitWhile(() =>
        {
            return currentDirect == character.GetMoveDirect() && time + limitTime > Time.time && !keyBox.isSuccess;
        });
        ani.SetBool("Open", false);
        isOpenLock = false;
    }
}
