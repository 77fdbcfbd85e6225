/*
 * Makes a tile on the race course that the pair must jump over. Each frame the tile box-casts its
 * own area for a Player-tagged collider on the PlayerBlock layer, and the pair passes only if the
 * race is jumping both while they overlap and when they leave. Entering while not jumping, or
 * leaving without a jump after a success, crashes the race by setting isCrush and zeroing _speed.
 * Once left behind, the tile stays in its outgoing state until Init.
 */
using UnityEngine;

public class YunseulThreeLeggedRaceTile : MonoBehaviour
{
    YunseulThreeLeggedRace race;
    SpriteRenderer spr;
    LayerMask layerMask;
    bool isHit;
    RaycastHit[] hits;
    Color color;

    public Animator animator;

    [SerializeField]
    bool isIncoming;
    [SerializeField]
    bool isOutgoing;
    [SerializeField]
    bool isSuccess;
    [SerializeField]
    bool isFail;

    public Vector3 size = Vector3.one;

    void Start()
    {
        // With one slot, BoxCastNonAlloc stores at most one hit per frame.
        hits = new RaycastHit[1];
        // layerMask starts at 0, so the mask holds only the PlayerBlock layer.
        layerMask = layerMask + (1 << LayerMask.NameToLayer("PlayerBlock"));
        race = FindObjectOfType<YunseulThreeLeggedRace>();
        spr = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (isFail) return;

        if (isIncoming)
        {
            spr.sortingOrder = -1;
        }
        if (isOutgoing)
        {
            spr.sortingOrder = 0;
            return;
        }

        // A distance of 0 turns the cast into an overlap test over a box of the given size around
        // the tile.
        int hitCount = Physics.BoxCastNonAlloc(transform.position, size / 2f, Vector3.forward, hits, transform.rotation, 0f, layerMask);
        for (int i = 0; i < hitCount; ++i)
        {
            if (hits[i].collider.tag == "Player")
            {
                isIncoming = true;
                if (race.isJump)
                {
                    isSuccess = true;
                }
                else if (!isFail)
                {
                    CameraManager.instance.ShakeCamByForce(1f, 5, 0.08f);
                    race.GetComponent<Animator>().SetTrigger("Miss");
                    race.isCrush = true;
                    race._speed = 0f;
                    animator.SetTrigger("Broken");
                    isFail = true;
                }
            }
        }

        if (isIncoming && hitCount == 0)
        {
            isOutgoing = true;
            // A success recorded earlier, with no jump as the player leaves, still breaks the tile
            // and crashes the race.
            if (!race.isJump && isSuccess && !isFail)
            {
                CameraManager.instance.ShakeCamByForce(1f, 5, 0.08f);
                race.GetComponent<Animator>().SetTrigger("Miss");
                race.isCrush = true;
                race._speed = 0f;
                animator.SetTrigger("Broken");
                isFail = true;
            }
            animator.SetTrigger("Broken");
        }
    }

    /// <summary>
    /// ReStart calls this on every tile, and it needs Start to have run first; clearing
    /// race.isCrush here is enough to unfreeze the race.
    /// </summary>
    public void Init()
    {
        animator.Rebind();
        isIncoming = false;
        isOutgoing = false;
        isSuccess = false;
        isFail = false;
        race.isCrush = false;
    }

    void OnDrawGizmosSelected()
    {
        color = new Color32(145, 244, 139, 210);
        Gizmos.color = color;
        Gizmos.DrawWireCube(transform.position, size);
    }

    void OnDrawGizmos()
    {
        color = new Color32(145, 244, 139, 210);
        Gizmos.color = color;
        Gizmos.DrawWireCube(transform.position, size);
    }
}
