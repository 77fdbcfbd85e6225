/*
 * Shows the black overlay while Barabin is the controlled character inside this trigger. Update
 * applies the flag each frame until the door opens. Then this component, its collider and the
 * overlay are all switched off for good.
 */
using UnityEngine;

public class MachineRoom : MonoBehaviour
{
    public DarimoonEmergencyStairDoor door;
    public GameObject black;
    public Collider myCollider;

    bool intoFlag;
    // Start is called before the first frame update
    void Start()
    {
        black.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is applied before the door check, and the door branch then forces the overlay
        // off.
        black.SetActive(intoFlag);
        if (door.isOpen)
        {
            intoFlag = false;
            this.enabled = false;
            myCollider.enabled = false;
            black.SetActive(false);
        }
    }
    /// <summary>
    /// A stay by Barabin's collider sets the flag from whether Barabin is the current player, so
    /// switching characters inside the room hides the overlay.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player" &&
        other.transform.root.name == "Barabin")
        {
            CharacterObject barabin = GameManager.instance.CharacterCache["Barabin"];
            if (PlayControllManager.instance.currentPlayer == barabin)
            {
                intoFlag = true;
            }
            else
            {
                intoFlag = false;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // An exit only clears the flag while Barabin is in control.
        if (!intoFlag)
        {
            return;
        }
        if (other.tag == "Player" &&
        other.transform.root.name == "Barabin")
        {
            CharacterObject barabin = GameManager.instance.CharacterCache["Barabin"];
            if (PlayControllManager.instance.currentPlayer == barabin)
            {
                intoFlag = false;
            }
        }

    }
}
