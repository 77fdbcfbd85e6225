/*
 * Handles this character's use of its held item. UseItemCor sets isAbility2 for as long as
 * SpecialAbility runs. SpecialAbility casts a ray half a unit in the facing direction. If the item
 * is interactable and the ray hits a collider tagged "NPC" or "FO", it passes this character to
 * that object's item handler. Otherwise it runs UseItem with the item's id, which switches on
 * fixed id strings. SpecialAbility1 ends at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCharacter : PlayerCharacter
{
    public ItemInfo item;
    public bool isPlunger;

    protected override IEnumerator SpecialAbility1()
    {
        yield break;
    }
    
    protected IEnumerator SpecialAbility()
    {
        RaycastHit hit = CheckCollider(transform.position, GetCurretDirect() * 0.5f, lmAll);
        // The tag is checked in the order NPC, then FO, so an interactable item is only used on
        // the spot when something with one of those two tags is within reach.
        if (item.isInteractable && hit.collider && hit.collider.tag == "NPC")
            hit.collider.GetComponentInParent<NonPlayerCharacter>().AttempUseItem(this);
        else if (item.isInteractable && hit.collider && hit.collider.tag == "FO")
            hit.collider.GetComponent<FieldObject>().UseItem(this);
        else
            yield return StartCoroutine(UseItem(item.id));
    }
    
    public IEnumerator UseItemCor()
    {
        isAbility2 = true;
        yield return StartCoroutine(SpecialAbility());
        isAbility2 = false;
    }
    
    public IEnumerator UseItem(string id)
    {
        Debug.Log("Use " + id);
        switch(id)
        {
            case "노래1":
                yield return new WaitForSeconds(1f);
                break;
            case "아이템1":
                // Hill decides the outcome: on true a positive sound plays and the item leaves the
                // inventory, and on false only a negative sound plays.
                if (PlayControllManager.instance.Hill())
                {
                    SoundManager.instance.PlaySound("Positive Sound", this.transform.position);
                    InventoryManager.instance.RemoveItem(item.id);
                } else
                {
                    SoundManager.instance.PlaySound("Negative Sound", this.transform.position);
                }
                break;
            case "중요아이템1":
                // The indexer assumes the "Goma Voice" key exists, and the result is only used if
                // it is not null.
                CharacterObject character = GameManager.instance.CharacterCache["Goma Voice"];
                if (character)
                {
                    NonPlayerCharacter npc = character as NonPlayerCharacter;
                    npc.AttempTalk(this);
                }
                break;
            default:
                break;
        }
    }
}
