/*
 * Copies this object's state into foSaveData whenever SaveManager raises SaveEvent, subscribing in
 * Awake and unsubscribing in OnDestroy so destroyed objects are no longer called. ApplySaveData
 * restores position and follow target from NPC save data.
 */
using UnityEngine;

public class SaveFieldObject : MonoBehaviour
{
    public FieldObjectSaveData foSaveData;

    private void Awake()
    {
        SaveManager.SaveEvent += SetSaveData;
    }

    private void OnDestroy()
    {
        SaveManager.SaveEvent -= SetSaveData;
    }

    private void SetSaveData()
    {
        FieldObject myFieldObject = this.GetComponent<FieldObject>();

        foSaveData.name = this.name;
        foSaveData.hashCode = this.GetHashCode();
        foSaveData.isEnabled = this.enabled;
        foSaveData.position = this.transform.position;
        foSaveData.leftInclined = myFieldObject.isLeftInclined;
        foSaveData.rightInclined = myFieldObject.isRightInclined;

        // Ice and water flags are written only for a BoxObject; other field objects keep whatever
        // values foSaveData already held.
        if (myFieldObject is BoxObject)
        {
            foSaveData.onIce = (myFieldObject as BoxObject).isOnIce;
            foSaveData.intoWater = (myFieldObject as BoxObject).isIntoWater;
        }
    }
    public void ApplySaveData(NpcSaveData _npcSaveData)//GameManager에서 게임 로드시 저장되어있는 정보로 관련 컴포넌트를 초기화 해주는 메서드
    {
        NonPlayerCharacter myNonPlayerCharacter = this.GetComponent<NonPlayerCharacter>();

        this.transform.position = _npcSaveData.position;
        // The follow target is looked up by name, and GameObject.Find returns null if no active
        // object has that name.
        myNonPlayerCharacter.SetFollowTarget(GameObject.Find(_npcSaveData.followTarget));
    }
}
