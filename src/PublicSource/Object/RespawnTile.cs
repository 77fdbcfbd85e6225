using UnityEngine;

public class RespawnTile : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player" && other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock")) {
            PlayerCharacter temp = other.gameObject.GetComponentInParent<PlayerCharacter>();
            if(temp) {
                temp.SetRespawnTR(this.transform);
            }
        }
    }
}
