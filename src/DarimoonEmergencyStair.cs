using System.Collections.Generic;
using UnityEngine;

public class DarimoonEmergencyStair : MonoBehaviour
{
    int i;

    public int goal = 3;
    public string nextSceneName;

    public List<string> playerOrder;

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("PlayerBlock") && other.gameObject.tag == "Player")
        {
            if (other.transform.position == transform.position)
            {
                if (other.GetComponentInParent<PlayerCharacter>() is var player && player)
                {
                    if (!playerOrder.Contains(player.name))
                    {
                        playerOrder.Add(player.name);
                        i++;
                    }
                    Destroy(player.gameObject);
                    if (goal == i)
                    {
                        PlayControllManager.instance.formATeam = playerOrder.ToArray();
                        GameManager.instance.EnterScene(nextSceneName, false);
                    }
                }
            }
        }
    }
}
