/*
 * Keeps one scene-wide inventory: itemSaveDatas stores a count per item name, and those counts are
 * mirrored into the matching itemInfos entries. It also drives the item-choice window.
 * OpenInventory is a coroutine that polls gamepad buttons each frame. A opens the window for
 * currSelectedItem, which InventorySlot writes. B or X closes the window, or leaves the loop if
 * the window is already closed. UseItem and HandOnItem pass the chosen slot's info to the
 * MainCharacter found in the scene. AddItem raises ChangeInventoryEvent for each added unit,
 * RemoveItem raises it only when an entry is dropped, and Set never raises it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static InventoryManager instance;

    public List<InventorySlot> everySlots;
    public List<InventorySlot> consumableItemSlots;

    public StringItemInfoDictionary itemInfos;

    public Text currItemName;
    public Text currItemExplanation;

    public GameObject ClickItemWindow;
    public Button useBtn;
    public Button nullBtn;

    /// <summary>
    /// currSelectedItem follows UI selection. openedItem keeps the slot whose window is open,
    /// because selection can move to the window's buttons while it is up.
    /// </summary>
    public InventorySlot currSelectedItem;
    public InventorySlot openedItem;
    bool openInventory = false;
    /// <summary>
    /// CloseItemSelectWindow sets this flag, and the B/X paths in OpenInventory clear it right
    /// away. When the window is closed some other way, the flag stays true, and the next A press
    /// seen by OpenInventory only clears it instead of reopening the window.
    /// </summary>
    bool closedCIWindowFlag = false;

    private void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }

        // Copies each dictionary key into its entry's id, so every ItemInfo carries its own key.
        foreach(var pair in itemInfos) {
            pair.Value.id = pair.Key;
        }
    }

    public void OpenItemSelectWindow() {
        if(currSelectedItem != null && !ClickItemWindow.activeSelf) {
            // The slot's button stays disabled while the window is open, and CloseItemSelectWindow
            // enables it again.
            if(currSelectedItem) currSelectedItem.myBtn.enabled = false;
            openedItem = currSelectedItem;
            ClickItemWindow.SetActive(true);
            currItemExplanation.enabled = false;
            useBtn.Select();
        }
    }

    public void CloseItemSelectWindow() {
        if(openedItem != null && ClickItemWindow.activeSelf) {
            // While the window was open, InventorySlot.OnDeselect may have set currSelectedItem to
            // null. It is restored from openedItem before the slot is reselected.
            currSelectedItem = openedItem;
            if(currSelectedItem) currSelectedItem.myBtn.enabled = true;
            currSelectedItem.myBtn.Select();
            ClickItemWindow.SetActive(false);
            currItemExplanation.enabled = true;
            openedItem = null;
            closedCIWindowFlag = true;
        }
    }

    public void UseItem() {
        if(openedItem != null && ClickItemWindow.activeSelf) {
            // Runs before CloseItemSelectWindow, because that call sets openedItem to null.
            FindObjectOfType<MainCharacter>().item = openedItem.info;
            if(openedItem.info != null) Debug.Log("USe " + openedItem.info.name);
            CloseItemSelectWindow();
            closedCIWindowFlag = false;
            // Ends the OpenInventory loop on its next check, which then runs its closing steps.
            openInventory = false;

            StartCoroutine(FindObjectOfType<MainCharacter>().UseItemCor());
        }
    }

    public void HandOnItem() {
        if(openedItem != null && ClickItemWindow.activeSelf) {
            Debug.Log("HandOnItem " + openedItem.info.name);
            // Unlike UseItem, this leaves the window open and only shows the item's sprite and
            // count in the hand display.
            FindObjectOfType<MainCharacter>().item = openedItem.info;
            HandImg.sprite = openedItem.info.sprite;
            HandCount.text = "" + openedItem.count;
        }
    }

    public void QuickHandOnItem() {
        // Same as HandOnItem, but works on the selected slot while the window is closed.
        if(currSelectedItem != null && !ClickItemWindow.activeSelf) {
            Debug.Log("QuickHandOnItem " + currSelectedItem.info.name);
            FindObjectOfType<MainCharacter>().item = currSelectedItem.info;
            HandImg.sprite = currSelectedItem.info.sprite;
            HandCount.text = "" + currSelectedItem.count;
        }
    }

    public delegate void ChangeInventoryEventFunc();
    /// <summary>
    /// Static, so subscribers attach without holding the instance.
    /// </summary>
    public static event ChangeInventoryEventFunc ChangeInventoryEvent;

    /// <summary>
    /// One entry per item name with its count; Set refills this list from loaded data.
    /// </summary>
    public List<ItemSaveData> itemSaveDatas = new List<ItemSaveData>();
    public void AddItem(string _item) {
        Debug.Log("Check Item " + _item);
        if(itemInfos.ContainsKey(_item)) {
            Debug.Log("Add Item " + _item);
            // The saved count changes only when the ItemInfo's own AddItem returns true.
            if(itemInfos[_item].AddItem()) {
                bool found = false;
                for(int i = 0; i < itemSaveDatas.Count; i++) {
                    if(itemSaveDatas[i].name == _item) {
                        // Example: cnt 2 with maxCount 3 becomes 3 and raises the event. At 3,
                        // Debug.Break pauses play mode in the Editor.
                        if(itemSaveDatas[i].cnt < itemInfos[_item].maxCount) {
                            itemSaveDatas[i].cnt++;
                            found = true;
                            ChangeInventoryEvent();
                        } else {
                            Debug.Break();
                        }
                    }
                }
                if(!found) {
                    ItemSaveData itemSaveData = new ItemSaveData();
                    itemSaveData.Set(_item, 1);
                    itemSaveDatas.Add(itemSaveData);
                    ChangeInventoryEvent();
                }
            }
        }
    }
    public void RemoveItem(string _item) {
        if(itemInfos.ContainsKey(_item)) {
            itemInfos[_item].RemoveItem();
            // Decrements the first entry with a matching name. Example: cnt 2 becomes 1 with no
            // event; cnt 1 becomes 0, the entry is removed and the event is raised.
            for(int i = 0; i < itemSaveDatas.Count; i++) {
                if(itemSaveDatas[i].name == _item) {
                    itemSaveDatas[i].cnt--;
                    if(itemSaveDatas[i].cnt == 0) {
                        itemSaveDatas.RemoveAt(i);
                        ChangeInventoryEvent();
                        return;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the list with new copies of the loaded entries, skips names missing from itemInfos,
    /// and pushes each count into its ItemInfo.
    /// </summary>
    public void Set(List<ItemSaveData> _itemSaveDatas) {
        itemSaveDatas.Clear();
        foreach(var itemSaveData in _itemSaveDatas) {
            if(itemInfos.ContainsKey(itemSaveData.name)) {
                Debug.Log("Load " + itemSaveData.name+"  "+ itemSaveData.cnt);
                itemInfos[itemSaveData.name].Set(itemSaveData.cnt);

                ItemSaveData newItemSaveData = new ItemSaveData();
                newItemSaveData.Set(itemSaveData.name, itemSaveData.cnt);
                itemSaveDatas.Add(newItemSaveData);
            }
        }
    }

    public Image HandImg;
    public Text HandCount;

    public IEnumerator OpenInventory() {
        UIManager.instance.OpenInventory();

        openInventory = true;
        while(openInventory) {
            if(Input.GetButtonDown("A Button")) {
                if(!closedCIWindowFlag) {
                    OpenItemSelectWindow();
                } else {
                    closedCIWindowFlag = false;
                }
            } else if(Input.GetButtonDown("B Button")) {
                if(ClickItemWindow.activeSelf) {
                    CloseItemSelectWindow();
                    closedCIWindowFlag = false;
                    yield return null;
                } else {
                    // B or X with the window already closed leaves the loop and closes the
                    // inventory.
                    break;
                }
            } else if(Input.GetButtonDown("X Button")) {
                if(ClickItemWindow.activeSelf) {
                    CloseItemSelectWindow();
                    closedCIWindowFlag = false;
                    yield return null;
                } else {
                    break;
                }
            } else if(Input.GetButtonDown("Y Button")) {
            }
            yield return null;
        }

        // Re-enables the slot's button in case the loop ended while it was disabled.
        if(currSelectedItem) currSelectedItem.myBtn.enabled = true;
        UIManager.instance.CloseInventory();
        // The coroutine finishes 0.15 seconds after the UI closes, so a caller yielding on it
        // resumes only after that delay.
        yield return new WaitForSeconds(0.15f);
    }
}
