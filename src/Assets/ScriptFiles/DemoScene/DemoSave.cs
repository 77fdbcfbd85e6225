/*
 * Saves to slot 66 whenever SaveManager raises its checkpoint event. OnDestroy unsubscribes, so
 * the static event stops calling this object once it is destroyed.
 */
using UnityEngine;

public class DemoSave : MonoBehaviour
{
    void Awake() {
        SaveManager.SaveCheckPointEvent += Save;
    }

    void OnDestroy() {
        SaveManager.SaveCheckPointEvent -= Save;
    }

    void Save() {
        Debug.Log("SAVE DEMO!!!!!!!!!!!!!!!!!!!!!!!!");
        SaveManager.instance.Save(66);
    }
}
