/*
 * Describes one item and tracks the inventory slot that shows it. Consumable items claim the first
 * empty slot in InventoryManager.instance.consumableItemSlots when they need one; other items only
 * change a slot assigned in the inspector. Set writes a count, AddItem adds one up to maxCount,
 * and UseItem removes one from consumables. When a consumable reaches zero its slot is freed, and
 * later filled slots shift left to close the gap.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal    ;


[System.Serializable]
public class ItemInfo
{


    [SerializeField]
    public string id;
    [SerializeField]
    public string name;
    [SerializeField]
    [TextArea]
    public string explanation;
    [SerializeField]
    public int maxCount = 255;
    [SerializeField]
    public Sprite sprite;
    [SerializeField]
    InventorySlot slot;
    [SerializeField]
    public bool isConsumable;
    [SerializeField]
    public bool isInteractable;

    /// <summary>
    /// Counts above maxCount are clamped, so 300 becomes 255 by default; a count of zero or less is
    /// stored, but the slot's image and texts stay as they were.
    /// </summary>
    public void Set(int cnt)
    {
        Debug.Log(name + " : " + cnt);
        if (isConsumable && slot == null)
        {
            foreach (InventorySlot s in InventoryManager.instance.consumableItemSlots)
            {
                if (s.count == 0)
                {
                    Debug.Log(s);
                    slot = s;

                    break;
                }
            }
        }

        // With no slot, for example when no consumable slot is empty, nothing changes.
        if (!slot)
            return;


        if (cnt > maxCount)
        {
            cnt = maxCount;
        }

        slot.count = cnt;
        if (slot.count > 0)
        {
            slot.img.enabled = true;
            slot.img.sprite = this.sprite;
            slot.info = this;
           

            if (slot)
            {

                slot.myText.text = slot.count + "";
            }

            if (slot.myName)
            {
                slot.myName.text = slot.info.name ?? "";
            }

        }
    }
    public bool AddItem()
    {
        Debug.Log("Add Item " + (name));
        
        
        //슬롯이 없다면
        if (isConsumable && slot == null)
        {
            foreach (InventorySlot s in InventoryManager.instance.consumableItemSlots)
            {
                if (s.count == 0)
                {
                    slot = s;
                    break;
                }
            }
        }

        if (!slot)
            return false;


        // At 254 of 255 this adds one and returns true; the next call returns false and changes
        // nothing.
        if (slot.count < maxCount)
        {

            slot.count++;
            if (slot.count > 0)
            {
                slot.img.enabled = true;
                slot.img.sprite = this.sprite;
                slot.info = this;
            }
            slot.myText.text = slot.count + "";

            if (slot.myName)
            {
                slot.myName.text = slot.info.name ?? "";
            }



            return true;
        }
        else
        {
            return false;
        }


    } //Item DB에 있는 맥스개수까지만 획득가능 
    public void RemoveItem()
    {
        // Only consumables with a positive count are reduced.
        if (slot && slot.count > 0 && isConsumable)
        {
            slot.count--;

            //만약에 갯수가 0이라면
            if (slot.count == 0)
            {
                slot.myText.text = "";
                if (slot.myName)
                {
                    slot.myName.text = "";
                }
                slot.img.enabled = false;
                slot.img.sprite = null;

                slot.info = null;//지속성 아님!
                // The hand display is cleared and this item lets go of the slot, so a later
                // AddItem claims a free one again.
                if (isConsumable)
                {
                    InventoryManager.instance.HandImg.sprite = null;
                    InventoryManager.instance.HandCount.text = slot.count + "";
                    slot = null;
                }
                // Moves a filled slot into an empty one just before it, repoints the moved item at
                // its new slot, then restarts from the end. Counts [0,3,2] become [3,0,2], then
                // [3,2,0].
                for (int i = InventoryManager.instance.consumableItemSlots.Count - 1; i > 0; i--)
                {
                    if (InventoryManager.instance.consumableItemSlots[i].count > 0 && InventoryManager.instance.consumableItemSlots[i - 1].count == 0)
                    {

                        InventoryManager.instance.consumableItemSlots[i - 1].info = InventoryManager.instance.consumableItemSlots[i].info;
                        InventoryManager.instance.consumableItemSlots[i].info.slot = InventoryManager.instance.consumableItemSlots[i - 1];


                        InventoryManager.instance.consumableItemSlots[i - 1].img.sprite = InventoryManager.instance.consumableItemSlots[i].img.sprite;

                        InventoryManager.instance.consumableItemSlots[i].info = null;

                        InventoryManager.instance.consumableItemSlots[i].img.sprite = null;
                        InventoryManager.instance.consumableItemSlots[i - 1].count = InventoryManager.instance.consumableItemSlots[i].count;

                        InventoryManager.instance.consumableItemSlots[i].count = 0;

                        i = InventoryManager.instance.consumableItemSlots.Count;
                    }
                } //슬롯 다시 정렬
                // The move copies only info, sprite and count, so each slot's texts and image
                // visibility are rebuilt here from its count.
                foreach (InventorySlot s in InventoryManager.instance.consumableItemSlots)
                {
                    s.myText.text = s.count > 0 ? s.count + "" : "";
                    if (s.myName) s.myName.text = s.count > 0 ? s.info.name ?? "" : "";
                    s.img.enabled = s.count > 0;
                } //옮겨진 슬롯 표시
            }

            // Still set only when the count stayed above zero.
            if (slot)
            {

                slot.myText.text = slot.count + "";
                InventoryManager.instance.HandCount.text = slot.count + "";
                if (slot.myName)
                {
                    slot.myName.text = slot.info.name ?? "";
                }

            }
        }
    }//0이면 소멸, Use에서 호출
    /// <summary>
    /// Empties the slot at once, whatever the count; consumables also release it.
    /// </summary>
    public void DestroyItem()
    {
        if (slot && slot.count > 0)
        {
            slot.count = 0;
            slot.myText.text = "";
            slot.img.sprite = null;
            slot.info = null;
            if (isConsumable)
            {
                slot = null;
            }

        }
    }
    /// <summary>
    /// Non-consumable items are left unchanged.
    /// </summary>
    public void UseItem()
    {
        //갯수 파악 후 사용하고 제거
        if (isConsumable)
        {
            RemoveItem();

        }


    }

}
