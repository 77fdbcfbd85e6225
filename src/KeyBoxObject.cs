/*
 * A key box that opens only while every lock reports isOpenLock. A player holding neither key then
 * receives the boss key, all players lose their ordinary keys, and the box becomes empty and
 * successful. Success also ends each lock's wait. Every refusal plays a negative sound and its own
 * event.
 */
using System.Collections;
using UnityEngine;

public class KeyBoxObject : FieldObject
{
    public KeyBoxLockObject[] locks;
    private bool isEmpty;
    private bool isEnableOpen;
    private bool isOpened;
    public bool isSuccess;
    public float openLockTime;

    public override void Talk(PlayerCharacter character)
    {
        if (interaction)
        {
            // isOpened is true for one second after a key is taken, and it ignores talk during
            // that time.
            if (!isOpened)
            {
                // With an empty locks array, isEnableOpen stays true.
                isEnableOpen = true;
                foreach (var item in locks)
                {
                    if (!item.isOpenLock)
                    {
                        isEnableOpen = false;
                        break;
                    }
                }
                if (isEnableOpen)
                {
                    if (!isEmpty)
                    {
                        // A player who already holds either key is refused.
                        if (character && !character.GetKey() && !character.GetBossKey())
                        {
                            StartCoroutine(GetKey(character));
                        }
                        else
                        {
                            SoundManager.instance.PlaySound("Negative Sound", transform.position, false);
                            if (interaction.satisfiedEvents.ContainsKey("획득불가"))
                            {
                                StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["획득불가"].interactionData, "획득불가", gameObject, interaction, character));
                            }
                        }
                    }
                    else
                    {
                        SoundManager.instance.PlaySound("Negative Sound", transform.position, false);
                        if (interaction.satisfiedEvents.ContainsKey("열쇠없음"))
                        {
                            StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["열쇠없음"].interactionData, "열쇠없음", gameObject, interaction, character));
                        }
                    }
                }
                else
                {
                    SoundManager.instance.PlaySound("Negative Sound", transform.position, false);
                    if (interaction.satisfiedEvents.ContainsKey("닫힘"))
                    {
                        StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["닫힘"].interactionData, "닫힘", gameObject, interaction, character));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Also called from Darimoon1CheckPoint, where it skips the lock and key checks above.
    /// </summary>
    public IEnumerator GetKey(PlayerCharacter character)
    {
        ani.SetTrigger("Open");
        if (interaction.satisfiedEvents.ContainsKey("획득"))
        {
            yield return StartCoroutine(GameManager.instance.EventHandler(interaction.satisfiedEvents["획득"].interactionData, "획득", gameObject, interaction, character));
        }
        SoundManager.instance.PlaySound("Superpositive Sound", transform.position, false);
        // Clears ordinary keys from every player before giving the boss key.
        foreach (var item in FindObjectsOfType<PlayerCharacter>())
        {
            item.SetKey(false);
        }
        character.SetBossKey(true);
        // isEmpty and isSuccess are never reset here, so later talks get the 열쇠없음 event and the
        // locks close at once.
        isEmpty = true;
        isOpened = true;
        isSuccess = true;

        yield return new WaitForSeconds(1f);

        // Re-enables talking after one second, though isEmpty still prevents a second key.
        isOpened = false;
    }
}
