/*
 * Runs a sweeping camera. Each fixed step it picks a sprite frame from the sight transform's z
 * angle. While its animator is running it scans a cone for targets. When the nearest obstacle hit
 * on the line to a target is tagged Player, it does five things: it stops the animator, turns the
 * sight toward that target on later steps, blocks control, knocks the player down, and starts
 * enemy tracing and the siren. After hitMayo sets isHit, only the sprite selection keeps running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CCTVObject : MonoBehaviour
{
    public float ViewAngle;   // ViewAngle
    public float startAngle = 0;
    public float ViewDistance;   // ViewDistance
    public float limitViewDistance;
    public LayerMask TargetMask;      // LayerMask of the target
    public LayerMask ObstacleMask;  // LayerMask that can block it

    public float lightMoveSpeed = 1;
    public float findMoveSpeed = 3;
    
    public float margin = 20;

    Animator animator;
    bool findFlag;
    public Transform SightTR;

    List<Collider> targets = new List<Collider>();

    public Sprite[] sprites;
    public Sprite[] mayoSprites;
    public SpriteRenderer spr;
    public SpriteRenderer mayoSpr;
    public float rangeMin;        //cctv 감지 범위 최소 각도
    public float rangeMax;        //cctv 감지 범위 최대 각도

    public Transform targetTR;
    public bool isHit;
    public Animator sightAnimator;
    Transform findTargetTR;

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Places the overlay sprite on the main sprite so the mayo frames line up with the camera
        // frames.
        mayoSpr.transform.position = spr.transform.position;
    }

    void FixedUpdate()
    {
        // Splits 180 degrees evenly over the sprite frames, using integer division. For example, 6
        // sprites give 30 degrees per frame. The ternary stops a divide by zero when the array is
        // empty.
        int gap = 180 / (sprites.Length == 0 ? 1 : sprites.Length);

        // For example, rangeMax 150 and a sight angle of 95 give (int)55 / 30 = 1, which selects
        // sprites[4] of 6. The integer division truncates toward zero, so a difference of -20 also
        // yields index 0.
        int index = (int)(rangeMax - SightTR.eulerAngles.z) / gap;

        if (index >= 0 && index < sprites.Length)
        {
            spr.sprite = sprites[sprites.Length - 1 - index];
            // mayoSprites is indexed with the same index, so it needs at least as many entries as
            // sprites once isHit is set.
            if (isHit)
                mayoSpr.sprite = mayoSprites[mayoSprites.Length - 1 - index];
            else
                mayoSpr.sprite = null;
        }

        // Once hit, the camera stops drawing and scanning and only keeps updating its frame.
        if (isHit)
            return;

        DrawView();

        // While the animator runs, the camera is in its idle sweep. Detection disables the
        // animator, so the else branch then follows the found target, and findTargetTR is cleared
        // only while sweeping.
        if (animator.enabled)
        {
            findTargetTR = null;
            FindVisibleTargets();
        }
        else
        {
            if (findTargetTR)
            {
                // Eases the sight so that its up axis points at the target. With findMoveSpeed 3
                // and a 0.02 s step, it moves 6% of the remaining rotation each step.
                SightTR.rotation = Quaternion.Lerp(SightTR.rotation, Quaternion.FromToRotation(Vector3.up, findTargetTR.position - SightTR.position), findMoveSpeed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Angles are measured relative to the sight's z rotation, with 0 pointing along +y. For
    /// example, 90 degrees with the sight at 0 gives (1, 0, 0).
    /// </summary>
    public Vector3 DirFromAngle(float angleInDegrees)
    {
        angleInDegrees -= SightTR.eulerAngles.z;
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), Mathf.Cos(angleInDegrees * Mathf.Deg2Rad), 0);
    }

    public void DrawView()
    {
        // startAngle shifts the whole cone. The centre line drawn below is the unnormalised sum of
        // both edges, so for ViewAngle 90 it is about 1.41 times ViewDistance long.
        Vector3 left = DirFromAngle(-ViewAngle / 2 + startAngle);
        Vector3 right = DirFromAngle(ViewAngle / 2 + startAngle);

        Debug.DrawLine(SightTR.position, SightTR.position + left * ViewDistance, Color.blue);
        Debug.DrawLine(SightTR.position, SightTR.position + right * ViewDistance, Color.blue);
        Debug.DrawLine(SightTR.position, SightTR.position + (left + right) * ViewDistance, Color.blue);
    }

    public void FindVisibleTargets()
    {
        targets.Clear();

        // Collects candidates with a 3D sphere overlap around the sight.
        targets.AddRange(Physics.OverlapSphere(SightTR.position, ViewDistance, TargetMask));

        // Iterates backwards so that RemoveAt does not skip entries. Only targets on the sight's
        // exact z plane are kept.
        for(int i = targets.Count-1; i >= 0; --i)
        {
            if (targets[i].transform.position.z != SightTR.position.z)
            {
                targets.RemoveAt(i);
            }
        }

        for (int i = 0; i < targets.Count; i++)
        {
            Transform target = targets[i].transform;
            Vector3 direction = (target.position - SightTR.position).normalized;
            
            // 시야의 cos 값
            Vector3 leftDir = DirFromAngle((-ViewAngle - margin) / 2);
            // Widens the cone by margin. For example, ViewAngle 60 and margin 20 give edges at ±40
            // degrees. Unlike in DrawView, startAngle is not added here.
            Vector3 rightDir = DirFromAngle((ViewAngle + margin) / 2);
            
            // The edge sum is unnormalised, with length 2·cos(40°) ≈ 1.53 in the example above.
            // The test then passes when the target's angle from the centre has a cosine above
            // 0.866 / 1.53 ≈ 0.566, which is about 55 degrees.
            if (Vector3.Dot(leftDir + rightDir, direction) > Mathf.Cos((Mathf.Deg2Rad * ViewAngle / 2)))
            {
                float distToTarget = Vector3.Distance(SightTR.position, target.position);
                // Targets at or inside limitViewDistance are ignored, so the camera sees a ring,
                // not a full disc.
                if (distToTarget > limitViewDistance) // 조명시야 제외 체크
                {
                    if (distToTarget <= ViewDistance + 0.1f) // 비엇지스 시선범위에 들어온 캐릭터 체크
                    {
                        // RaycastAll returns hits in no set order, so they are sorted by distance.
                        // Only the nearest hit decides, and detection requires it to be tagged
                        // Player, so ObstacleMask must include the player's layer.
                        RaycastHit[] hit = Physics.RaycastAll(SightTR.position, direction, distToTarget, ObstacleMask);
                        System.Array.Sort(hit, (a, b) => a.distance.CompareTo(b.distance));

                        if (hit.Length >= 1 && hit[0].collider.tag == "Player")
                        {
                            Debug.DrawLine(target.position, SightTR.position, Color.cyan, 1f);
                            {
                                //* 감지당하면 조향 방향으로 돌린 후 화면 고정 
                                GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());

                                Debug.DrawLine(SightTR.position, target.position, Color.red);

                                // Disabling the animator switches FixedUpdate to the tracking
                                // branch and stops further scans.
                                animator.enabled = false;
                                findTargetTR = target;
                                // Searches the target's whole hierarchy from its root. Every other
                                // player is given the Surprise trigger.
                                PlayerCharacter player = targets[i].transform.root.GetComponentInChildren<PlayerCharacter>();
                                if (player)
                                {
                                    foreach (var item in FindObjectsOfType<PlayerCharacter>())
                                    {
                                        if (player != item) item.myAnimator.SetTrigger("Surprise");
                                    }
                                    player.stopFlag = true;
                                    player.myAnimator.SetTrigger("Tumble");
                                    player.myAnimator.SetBool("Sit Down", true);
                                    // FindPlayer runs its body only on the first call, because
                                    // findFlag is never cleared here.
                                    StartCoroutine(FindPlayer(player.gameObject));

                                    // The siren is raised only if a siren event exists in the
                                    // scene.
                                    if (DarimoonSirenEvent.instance)
                                    {
                                        DarimoonSirenEvent.instance.Siren(player);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After 0.1 s, it sends every EnemyTestCharacter to trace the detected player.
    /// </summary>
    IEnumerator FindPlayer(GameObject target)
    {
        if (!findFlag)
        {
            findFlag = true;
            yield return new WaitForSeconds(0.1f);
            foreach (EnemyTestCharacter item in FindObjectsOfType<EnemyTestCharacter>())
            {
                if(item!=this)
                    item.Trace(target.gameObject);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Sets isHit, which freezes scanning in FixedUpdate and shows the mayo overlay frames, and
    /// plays the Hit animation on the sight.
    /// </summary>
    public void hitMayo()
    {
        isHit = true;
        sightAnimator.SetTrigger("Hit");
    }
}
