/*
 * Counts the distinct players who reach the stair, destroying each one as it arrives. When the
 * count reaches goal, the arrival order becomes the team order and the next scene is entered.
 */
using System.Collections.Generic;
using UnityEngine;

public class DarimoonEmergencyStair : MonoBehaviour
{
    int arrivedCount;

    public int goal = 3;
    public string nextSceneName;

    public List<string> playerOrder;

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock") && other.gameObject.tag == "Player")
        {
            // Uses exact position equality, so it only fires once the player block sits exactly on
            // the stair.
            if (other.transform.position == transform.position)
            {
                if (other.GetComponentInParent<PlayerCharacter>() is var player && player)
                {
                    // The name check stops a returning player from being counted twice.
                    if (!playerOrder.Contains(player.name))
                    {
                        playerOrder.Add(player.name);
                        arrivedCount++;
                    }
                    Destroy(player.gameObject);
                    // For example, with goal 3, the third distinct name triggers the scene change.
                    if (goal == arrivedCount)
                    {
                        PlayControllManager.instance.formATeam = playerOrder.ToArray();
                        GameManager.instance.EnterScene(nextSceneName, false);
                    }
                }
            }
        }
    }
}
