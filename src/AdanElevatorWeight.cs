/*
 * Moves a player off a rising platform and breaks a box beneath it, while layering its sprite by
 * depth. Start caches the sprite renderer and a mask of the PlayerBlock and Default layers, which
 * is used to probe escape cells. CheckUnderPlayer is a coroutine that acts only when isRise is
 * true: it finds a player on the platform's probed cell and walks them to the first usable offset
 * in avoidVector3. CheckUnderBox triggers the Break animation of a box found under the platform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdanElevatorWeight : MonoBehaviour
{
    public Vector3 marginVec = new Vector3();

    public Vector3 size = Vector3.one;

    [SerializeField]
    private int hitCount;

    [SerializeField]
    private int prevHitCount = -1;

    private RaycastHit[] hits;
    private SpriteRenderer mySpriteRenderer;
    private LayerMask layerMask;
    /// <summary>
    /// Offsets are tried in list order; the first empty cell, or the first cell whose box accepts a
    /// push, receives the player.
    /// </summary>
    public List<Vector3> avoidVector3;

    public Transform[] movePosition;

    private void Start()
    {
        hits = new RaycastHit[4];
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        layerMask += 1 << LayerMask.NameToLayer("PlayerBlock");
        layerMask += 1 << LayerMask.NameToLayer("Default");
    }

    private void Update()
    {
        // Higher z draws behind: z 2.3 gives order -2, while z -1.5 floors to -2 and gives order
        // 2.
        mySpriteRenderer.sortingOrder = -Mathf.FloorToInt(transform.position.z);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color32(145, 244, 139, 210);
        Gizmos.DrawWireCube(transform.position, size);
    }

    public IEnumerator CheckUnderPlayer(bool isRise)
    {
        if (isRise)
        {
            RaycastHit hit;
            // The segment runs from one unit toward negative z up to the probed point; with no hit
            // the struct stays default and its collider is null.
            Physics.Linecast(transform.position+marginVec + Vector3.back, transform.position+marginVec,
                out hit, 1 << LayerMask.NameToLayer("PlayerBlock"));
            Debug.DrawLine(transform.position + marginVec + Vector3.back, transform.position + marginVec, Color.cyan, 1f);
            if (hit.collider)
            {
                Debug.Log(name + " Under " + hit.collider.transform.root.name+hit.collider);
                PlayerCharacter playerCharacter = hit.collider.GetComponentInParent<PlayerCharacter>();
                if (playerCharacter)
                {
                    foreach (var vector3 in avoidVector3)
                    {

                        //태우고 올라가는 코드
                        var targetPos = transform.position + vector3 + marginVec;
                        Physics.Linecast(targetPos + Vector3.back, targetPos,
                            out hit, layerMask);
                        Debug.Log(name+"Check Under "+ targetPos);
                        if (hit.collider!=null)
                        {
                            Debug.Log("Move Cha "+targetPos);

                            BoxObject box = hit.collider.GetComponent<BoxObject>();
                            if (box)
                            {
                                // Push direction runs from the player toward the box; only an
                                // accepted push moves the player and ends the search.
                                if(box.AttemptPush(box.transform.position-playerCharacter.transform.position))
                                {
                                    box.Push(playerCharacter, box.transform.position-playerCharacter.transform.position);
                                    yield return StartCoroutine(playerCharacter.AvoidCor(targetPos-playerCharacter.transform.position));
                                    break;
                                }
                            }
                            else
                            {
                                // A blocker that is not a box still moves the player toward this
                                // target, and the loop then goes on to the next offset.
                                yield return StartCoroutine(playerCharacter
                                   .AvoidCor(targetPos - playerCharacter.transform.position));
                            }
                        }
                        else
                        {
                            yield return StartCoroutine(playerCharacter
                               .AvoidCor(targetPos-playerCharacter.transform.position));
                            break;
                        }
                    }
                }

            }

            yield return null;
        }
    }
    public void CheckUnderBox(bool isRise)
    {
        if (isRise)
        {
            RaycastHit hit;
            // Probes from one unit below the platform, one unit along +z, on the Default layer
            // only.
            Physics.Linecast(transform.position + Vector3.down, transform.position + Vector3.down + Vector3.forward,
                out hit, 1 << LayerMask.NameToLayer("Default"));
            Debug.DrawLine(transform.position + Vector3.down, transform.position + Vector3.down + Vector3.forward, Color.cyan, 1f);
            if (hit.collider)
            {
                BoxObject box = hit.collider.GetComponentInParent<BoxObject>();
                if (box)
                {
                    box.ani.SetTrigger("Break");
                }
            }
        }
    }
}
