/*
 * Adds this tile's item name to the inventory when dug.
 */
using UnityEngine;

public class HidenItemTile : MonoBehaviour
{
    public string _item;

    public void Dig()
    {
        Debug.Log("Find Item " + _item);
        InventoryManager.instance.AddItem(_item);
    }
}
