/*
 * Clears GameManager.isDungeon on start and sets it true when ChangeCondition reports "@데모 엘베아웃끝";
 * the handler detaches on destroy.
 */
using UnityEngine;

public class DemoFactory_DontGetOutOfParty : MonoBehaviour {
    void Start() {
        GameManager.instance.isDungeon = false;
        GameManager.ChangeCondition += CantGetOut;
    }

    void OnDestroy() {
        GameManager.ChangeCondition -= CantGetOut;
    }

    void CantGetOut(string condition) {
        if (condition == "@데모 엘베아웃끝")
            GameManager.instance.isDungeon = true;
    }
}
