/*
 * Shows one inventory slot. On select, it makes itself InventoryManager.instance.currSelectedItem
 * and fills the name and explanation texts. On deselect, it clears that reference only if it still
 * points to this slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour {

    public ItemInfo info;

    public Image img;
    public Button myBtn;
    public Text myText;
    public Text myName;

    public int count;
    bool isSelected = false;

    /// <summary>
    /// Unity calls Reset in the Editor when the component is added or reset. It fills the button
    /// and text from this object and its children.
    /// </summary>
    private void Reset() {
        myBtn = GetComponent<Button>();
        myText = GetComponentInChildren<Text>();
    }

    void Start() {
    }

    public void OnSelect() {
        // A slot holds an item only when count is above zero and info.name is not empty. Selecting
        // an empty slot clears the current item and both texts.
        if(count > 0 && info.name != "") {
            isSelected = true;
            InventoryManager.instance.currSelectedItem = this;
            Debug.Log("OnPointEnter " + name);
            InventoryManager.instance.currItemName.text = info.name;
            InventoryManager.instance.currItemExplanation.text = info.explanation;
        } else {
            InventoryManager.instance.currSelectedItem = null;
            InventoryManager.instance.currItemName.text = "";
            InventoryManager.instance.currItemExplanation.text = "";
        }
    }

    public void OnDeselect() {
        if(count > 0 && info.name != "") {
            // isSelected and the identity check keep this from clearing a different slot that has
            // already become current.
            if(isSelected && InventoryManager.instance.currSelectedItem == this) {
                InventoryManager.instance.currSelectedItem = null;
            }
            isSelected = false;
            Debug.Log("OnDeselect " + name);
        }
    }
}
