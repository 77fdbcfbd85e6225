/*
 * Casts a line between each laser pair's start and end points on every physics step. When the line
 * meets a player who lines up with the beam within a small tolerance, it stops that player and
 * shows the finding light. Stop freezes the player and, if no catch is already flagged, starts
 * FindPlayer and disables this component, which halts FixedUpdate. FindPlayer handles the catch in
 * one of two ways. In rhythm mode with more than one life, it respawns the player and re-arms the
 * laser after about a second. Otherwise it sounds the siren, if there is one, and sends enemies to
 * chase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserObject : MonoBehaviour
{
    [System.Serializable]
    public class LaserSet
    {
        public Transform    startTR;
        public Transform    endTR;
        /// <summary>
        /// revisionPos shifts both ends of the cast line away from the transforms, and the
        /// alignment test adds it to the start coordinate too.
        /// </summary>
        public Vector3      revisionPos;

        public GameObject   lazerLine;
    }
    public LaserSet[]   laserSet;
    public LayerMask    layerMask;
    public Animator     animator;

    bool findFlag;
    
    [SerializeField]
    public bool AniCheckFlag = true;
    public bool     isRhytme;
    public bool     isRhytmeInfinite;
    public bool     isCheckedUpper = false;
    /// <summary>
    /// Largest gap, in world units, between the beam's coordinate and the player's that still
    /// counts as a hit. For example, a vertical beam at x 3.0 and a player at x 3.08 differ by
    /// 0.08, so the player is caught.
    /// </summary>
    float    sensitivity = 0.1f;


    public GameObject   originalLight;
    public GameObject   findingLight;

    PlayerCharacter hitplayer;
    void Start()
    {
        animator = GetComponent<Animator>();
        if(animator)
        {
            animator.SetBool("Rhytme", isRhytme);
            animator.SetBool("Infinite", isRhytmeInfinite);
        }

        // findingLight takes originalLight's position and scale and is then hidden, so when it is
        // shown later it appears in the same spot.
        findingLight.transform.position = originalLight.transform.position;
        findingLight.transform.localScale = originalLight.transform.localScale;
        findingLight.SetActive(false);
    }

    void FixedUpdate()
    {
        // Checking stops while a catch is being handled, while AniCheckFlag is off, and once no
        // lives remain.
        if (findFlag || !AniCheckFlag || PlayControllManager.instance.GetLife() <= 0)
            return;

        RaycastHit hit;
        for (int i = 0; i < laserSet.Length; i++)
        {
            Physics.Linecast(laserSet[i].startTR.position + laserSet[i].revisionPos,
                laserSet[i].endTR.position + laserSet[i].revisionPos, out hit, layerMask);
            Debug.DrawLine(laserSet[i].startTR.position + laserSet[i].revisionPos,
                laserSet[i].endTR.position + laserSet[i].revisionPos, Color.blue);
            if (hit.collider && hit.collider.tag == "Player")
            {
                Debug.DrawLine(laserSet[i].startTR.position, hit.collider.transform.position, Color.red);
                var player = hit.collider.transform.root.GetComponentInChildren<PlayerCharacter>();

                if (player)
                {
                    // A player in flight is skipped unless isCheckedUpper is set.
                    if (!isCheckedUpper && player.isFlight)
                        continue;

                    // Equal start and end x means a vertical beam, so alignment is judged on x;
                    // otherwise it is judged on y. Absolute values are compared, so x -2.0 against
                    // a player at 2.05 also matches, with a gap of 0.05.
                    if (laserSet[i].startTR.position.x == laserSet[i].endTR.position.x)
                    {
                        if (Mathf.Abs(Mathf.Abs(laserSet[i].startTR.position.x + laserSet[i].revisionPos.x)
                            - Mathf.Abs(player.transform.position.x)) <= sensitivity)
                        {
                            StartCoroutine(Stop(player));
                        }
                    }
                    else
                    {
                        if (Mathf.Abs(Mathf.Abs(laserSet[i].startTR.position.y + laserSet[i].revisionPos.y) 
                            - Mathf.Abs(player.transform.position.y)) <= sensitivity)
                        {
                            StartCoroutine(Stop(player));
                        }
                    }
                }
            }
        }
    }

    IEnumerator Stop(PlayerCharacter player)
    {
        player.stopFlag = true;
        // A MayoCharacter first has its ability cleared and its animator reset, then waits one
        // physics step before the tumble trigger fires.
        if(player is MayoCharacter)
        {
            player.isAbility1 = false;
            player.myAnimator.SetTrigger("Reset");
            yield return new WaitForFixedUpdate();
        }
        {
            findingLight.SetActive(true);
            player.myAnimator.SetTrigger("Tumble");
        }

        if (!findFlag)
        {
            hitplayer = player;
            findFlag = true;
            StartCoroutine(FindPlayer(hitplayer.gameObject));
        }

        // Disabling the component halts FixedUpdate and runs OnDisable until FindPlayer sets
        // enabled back to true in the rhythm branch.
        enabled = false;
        yield return new WaitForFixedUpdate();
    }

    IEnumerator FindPlayer(GameObject target)
    {
        if(hitplayer)
        {
            SoundManager.instance.PlaySound("Turn off the laser", transform.position);

            // With rhythm mode and more than one life left, the player is respawned and this laser
            // is re-armed. Otherwise the siren branch runs and the laser stays disabled.
            if (isRhytme && PlayControllManager.instance.GetLife() > 1)
            {
                if (PlayControllManager.instance.GetMyGroupLeader(hitplayer) != hitplayer)
                {
                    PlayControllManager.instance.GetOutOfGroup(PlayControllManager.instance.GetMyGroupLeader(hitplayer));
                }
                else
                {
                    // This object's hash code stays in CRTLBlockCallerCodeList from here until the
                    // removal a second later. The siren branch adds the code and does not remove
                    // it.
                    GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());
                }
                
                PlayControllManager.instance.HitRespwan(hitplayer);

                yield return new WaitForSeconds(0.25f);
                findingLight.SetActive(false);

                yield return new WaitForSeconds(0.75f);

                GameManager.instance.CRTLBlockCallerCodeList.Remove(GetHashCode());
                
                findFlag = false;
                enabled = true;
                hitplayer.stopFlag = false;
            }
            else if (!isRhytme || PlayControllManager.instance.GetLife() == 1)
            {
                if (DarimoonSirenEvent.instance)
                {
                    DarimoonSirenEvent.instance.Siren(hitplayer);
                }

                GameManager.instance.CRTLBlockCallerCodeList.Add(GetHashCode());

                yield return new WaitForSeconds(0.25f);
                findingLight.SetActive(false);
                originalLight.SetActive(false);

                EnemyTestCharacter[] enemies = FindObjectsOfType<EnemyTestCharacter>();
                for (int i = 0; i < enemies.Length; i++)
                {
                    if(enemies[i] != this)
                    {
                        enemies[i].Trace(target.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Outside rhythm mode, disabling the laser also hides every beam line.
    /// </summary>
    private void OnDisable()
    {
        if(!isRhytme)
        {
            for (int i = 0; i < laserSet.Length; i++)
            {
                laserSet[i].lazerLine.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unlike UnconditionallyChangeRhytmeLaser, this method leaves the animator untouched when
    /// isRhytmeInfinite is set.
    /// </summary>
    public void ChangeRhytmeLaser()
    {
        isRhytme = true;
        if (!isRhytmeInfinite)
        {
            animator.Rebind();
            animator.SetBool("Rhytme", isRhytme);
        }
    }
    public void UnconditionallyChangeRhytmeLaser()
    {
        isRhytme = true;
        animator.Rebind();
        animator.SetBool("Rhytme", isRhytme);
    }
}
