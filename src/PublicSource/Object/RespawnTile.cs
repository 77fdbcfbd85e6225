/*
 * Sets this tile's transform as the respawn point when a Player-tagged collider on the PlayerBlock
 * layer enters its trigger.
 */
using UnityEngine;

public class RespawnTile : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player" && other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock")) {
            PlayerCharacter player = other.gameObject.GetComponentInParent<PlayerCharacter>();
            if(player) {
                player.SetRespawnTR(this.transform);
            }
        }
    }
}
