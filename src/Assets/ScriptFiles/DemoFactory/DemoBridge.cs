/*
 * Drives a bridge platform up and down through fixed levels and carries any player standing on it.
 * UpBridge and DownBridge each shift the bridge one level, move the players that share its depth
 * by the same amount, play a sound and then call CheckGoalFloor. The player check in MoveWithOther
 * uses the layer mask set in Start, so Start must run before either move.
 */
using UnityEngine;

public class DemoBridge : MonoBehaviour
{
    public SpriteRenderer mySpr;
    public string MovableSound, ImmobileSound;
    public Collider[] colliders;
    public Transform[] AvoidPos;
    void Start(){
        mySpr = GetComponentInChildren<SpriteRenderer>();
        checkPlayerMask = 1 << LayerMask.NameToLayer("PlayerBlock");
    }
    /// <summary>
    /// When the bridge sits at this depth, CheckGoalFloor turns off every collider in colliders.
    /// </summary>
    float goalFloor = -1f;
    float move = 2f;
    public Vector3 size = Vector3.one;
    public Vector3 center = Vector3.one;

    /// <summary>
    /// Moves one level up and returns false at the top. Starting at z 0 it steps up 1 to z -1, then
    /// up 2 to z -2 and z -3, where z &gt; -3 fails.
    /// </summary>
    public bool UpBridge()
    {
        if (transform.position.z > -3f)
        {
            foreach (RaycastHit hit in MoveWithOther())
            {
                // Only players at exactly the bridge's z are carried, and the whole root object is
                // moved by the bridge's own step.
                if (hit.collider && hit.collider.tag == "Player" &&
                hit.transform.position.z == transform.position.z)
                {
                    hit.collider.transform.root.transform.position +=
                    Vector3.up * (transform.position.z != 0 ? move : 1f) + Vector3.back;
                }
            }
            // Raises the draw order one step per level, and DownBridge lowers it by the same step.
            mySpr.sortingOrder += 1;
            transform.position += Vector3.up * (transform.position.z != 0 ? move : 1f) + Vector3.back;
            SoundManager.instance.PlaySound(MovableSound, transform.position, false);
            CheckGoalFloor();
            return true;
        }
        else
        {
            SoundManager.instance.PlaySound(ImmobileSound, transform.position, false);
            return false;
        }

    }
    /// <summary>
    /// Reverses UpBridge. From z -3 it steps down 2 to z -2 and z -1, then down 1 to z 0, where z
    /// &lt; 0 fails.
    /// </summary>
    public bool DownBridge()
    {
        if (transform.position.z < 0f)
        {
            RaycastHit[] checkPlayers = MoveWithOther();
            foreach (RaycastHit hit in checkPlayers)
            {
                if (hit.collider && hit.collider.tag == "Player" &&
                hit.transform.position.z == transform.position.z)
                {

                    hit.collider.transform.root.transform.position -=
                    Vector3.up * (transform.position.z < -1 ? move : 1f) + Vector3.back;
                }
            }
            mySpr.sortingOrder -= 1;
            transform.position -= Vector3.up * (transform.position.z < -1 ? move : 1f) + Vector3.back;
            SoundManager.instance.PlaySound(MovableSound, transform.position, false);
            CheckGoalFloor();
            // When the bridge lands on z 0 with nothing on it before the move, anything now inside
            // the box is moved to a random AvoidPos. This throws if AvoidPos is empty.
            if (transform.position.z == 0 && checkPlayers.Length == 0)
            {
                checkPlayers = MoveWithOther();
                foreach(RaycastHit hit in checkPlayers){
                    Debug.Log(hit);
                    hit.transform.position = AvoidPos[Random.Range(0, AvoidPos.Length)].position;
                }
            }
            return true;
        }
        else
        {
            SoundManager.instance.PlaySound(ImmobileSound, transform.position, false);
            return false;
        }
    }
    private void CheckGoalFloor()
    {
        if (goalFloor == transform.position.z)
        {
            foreach (Collider collider in colliders)
            {
                collider.enabled = false;
            }
        }
        else
        {
            foreach (Collider collider in colliders)
            {
                collider.enabled = true;
            }
        }
    }

    LayerMask checkPlayerMask;
    /// <summary>
    /// Casts the box at center with zero distance, so only colliders in the PlayerBlock layer at
    /// the box itself are returned.
    /// </summary>
    RaycastHit[] MoveWithOther()
    {
        return Physics.BoxCastAll(transform.position + center, size / 2, Vector3.forward, transform.rotation, 0, checkPlayerMask);
    }


    void OnDrawGizmos()
    {
        Gizmos.color = new Color32(255, 255, 0, 210);
        Gizmos.DrawWireCube(transform.position + center, size);
    }
}
