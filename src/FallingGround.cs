/*
 * Opens a floor tile after something has stood on it long enough. Each frame, unless the
 * FallingHole is mid-fall, it overlaps a tile-sized box and counts players not in flight and
 * FO-tagged objects centred on the tile. A timer starts on the first occupied frame and resets
 * whenever the tile is empty. Once the timer passes collapseTime, the Animator's Open flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallingGround : MonoBehaviour
{
    public Vector3 size = Vector3.one;

    [SerializeField]
    private int hitCount;

    [SerializeField]
    private int prevHitCount = -1;

    [SerializeField]
    private RaycastHit[] hits;

    public List<GameObject> colliders = new List<GameObject>();
    private LayerMask layerMask;

    private Animator myAnimator;

    [SerializeField]
    private float time;
    [SerializeField]
    private float collapseTime = 0.5f;

    public FallingHole fallingHole;


    private void Start()
    {
        fallingHole = GetComponentInChildren<FallingHole>();
        hits = new RaycastHit[4];
        layerMask += 1 << LayerMask.NameToLayer("PlayerBlock");
        layerMask += 1 << LayerMask.NameToLayer("Default");
        myAnimator = GetComponent<Animator>();
    }

    private void Update()
    {
        // While the hole runs a player's fall, counting and the timer are frozen.
        if (fallingHole.fallFalg)
        {
            return;
        }
        if (!GameManager.instance.GetCRTLBlockFlag())
        {
            System.Array.Clear(hits, 0, hits.Length);
            // A zero-distance cast reports colliders overlapping the box at its start, at most
            // four; when the control-block flag is set, the previous frame's hits are counted
            // again.
            Physics.BoxCastNonAlloc(transform.position, size / 2, Vector3.forward, hits, transform.rotation, 0, layerMask);
        }
        colliders.Clear();
        hitCount = 0;
        foreach (var hit in hits)
        {
            if (hit.collider != null)
            {
                // The half-unit distance test counts only objects centred on this tile.
                if(Vector3.Distance(transform.position,hit.collider.transform.position)<0.5f)
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("PlayerBlock") && hit.collider.tag == "Player")
                    {
                        PlayerCharacter playerCharacter = hit.collider.gameObject.GetComponentInParent<PlayerCharacter>();
                        if (!colliders.Contains(hit.collider.gameObject) && playerCharacter
                            && !playerCharacter.isFlight)
                        {
                            hitCount++;
                            colliders.Add(hit.collider.gameObject);
                        }
                    }
                    else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Default") && hit.collider.tag == "FO")
                    {
                        if (!colliders.Contains(hit.collider.gameObject))
                        {
                            hitCount++;
                            colliders.Add(hit.collider.gameObject);
                        }
                    }
                }

            }
        }

        if (hitCount <= 0)
        {
            prevHitCount = -1;
            time = 0;
            if (myAnimator)
            {
                myAnimator.SetBool("Open",false);
            }
        }
        if (hitCount > 0)
        {
            // prevHitCount only marks whether the timer is running; -1 means it is not.
            if (prevHitCount == -1)
            {
                prevHitCount = hitCount;
                time = Time.time;
            }

            // With collapseTime 0.5 and arrival at time 3.0, Open is set on the first frame after
            // 3.5.
            if (time + collapseTime < Time.time)
            {
                if (myAnimator)
                {
                    myAnimator.SetBool("Open", true);
                }

            }
        }
    }

    public void CheckByAni()
    {

    }

}
