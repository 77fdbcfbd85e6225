/*
 * Each physics step, counts the players standing inside one or two boxes and completes the dungeon
 * puzzle when enough are there. The target count is PlayControllManager.LastNewPlayerNumber, or 3
 * when isLastPuzzle is set. On completion the component disables itself, closes Blocks, calls
 * entryTile.SuccessPuzzle and saves a checkpoint. Camera hold and combining are released, and the
 * team is realigned or the final interaction event runs, only when the entry tile was triggered.
 */
using UnityEngine;

public class YunseulDungeonExitTile : MonoBehaviour
{
    InteractionObject myInteraction;
    RaycastHit[] hits;
    int hitCount;
    public Collider[] Blocks;
    public Vector3 size = Vector3.one;
    public Vector3 sizeExtra = Vector3.zero;
    public Vector3 extraPos = Vector3.zero;
    public YunseulDungeonEntryTile entryTile;
    public bool isLastPuzzle;

    public InteractionObject interaction;


    private void Start()
    {
        foreach (var item in Blocks)
        {
            item.enabled = false;
        }
    }

    private void FixedUpdate()
    {
        // A fresh array each cast leaves unused slots with a null collider, which the loop skips;
        // at most 4 hits are counted per box.
        hits = new RaycastHit[4];
        // A zero-distance cast only reports colliders overlapping the box of the given size at the
        // tile.
        Physics.BoxCastNonAlloc(transform.position, size/2, Vector3.forward, hits, transform.rotation, 0, 1<< LayerMask.NameToLayer("PlayerBlock"));
        hitCount = 0;
        foreach (var item in hits)
        {
            if (item.collider && item.collider.gameObject.tag == "Player")
            {
                hitCount++;
            }
        }

        // The second box, centred at extraPos from the tile, is checked only when sizeExtra is
        // non-zero.
        if (sizeExtra != Vector3.zero)
        {
            hits = new RaycastHit[4];
            Physics.BoxCastNonAlloc(transform.position + extraPos, sizeExtra / 2, Vector3.forward, hits, transform.rotation, 0, 1 << LayerMask.NameToLayer("PlayerBlock"));
            
            foreach (var item in hits)
            {
                if (item.collider && item.collider.gameObject.tag == "Player")
                {
                    Debug.Log(item.collider.transform.parent.name);
                    hitCount++;
                }
            }
        }

        // With 2 players from LastNewPlayerNumber, two Player hits complete a normal puzzle; the
        // last puzzle always needs 3.
        if (
            hitCount > 0 
            && ((!isLastPuzzle  && hitCount == PlayControllManager.instance.LastNewPlayerNumber)
                || (isLastPuzzle && hitCount == 3)))
        {
            // Disabling stops FixedUpdate, so completion happens once.
            enabled = false;
            if (entryTile.endFlag)
            {
                PlayControllManager.instance.isHoldCamByDungeron = false;
                PlayControllManager.instance.isDontCombine = false;
                if (!isLastPuzzle)
                {
                    PlayControllManager.instance.AlignmentMergMaintainCurrentPlayer();
                    GameManager.instance.isDungeon = false;
                }
                else
                {
                    StartCoroutine(interaction.EventOccur(false, null));
                }
            }
            foreach (var item in Blocks)
            {
                item.enabled = true;
            }
            entryTile.SuccessPuzzle();
            SaveManager.instance.SaveCheckPoint();
        }
           
    }

    private void OnDrawGizmos()
    {
        // Draws the cast boxes in the editor: magenta for the main box, red for the extra one.
        Gizmos.color = new Color32(255, 0, 255, 210);
        Gizmos.DrawWireCube(transform.position, size);

        if(sizeExtra != Vector3.zero)
        {
            Gizmos.color = new Color32(255, 0, 0, 210);
            Gizmos.DrawWireCube(transform.position + extraPos, sizeExtra);
        }
    }
}
