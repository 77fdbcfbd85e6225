/*
 * Moves a platform one step between a lower and an upper floor, depending on how many players, FO
 * objects and BREAKABLE objects stand inside its box. CheckLoad runs every frame, box-casts the
 * area and re-tallies the riders whenever the hit count changes. When the load is below
 * superimposedLoad it rises; otherwise it descends. Move then switches the floor colliders and the
 * edge colliders for the new floor, freezes riding players, slides the platform, its riders and
 * the optional ElevatorWeight in small steps, snaps everything to whole units and then releases
 * the players. While players are frozen it keeps its hash code in GameManager's block list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdanElevatorObject : MonoBehaviour
{
    /// <summary>
    /// Number of accepted riders from the last tally; compared against superimposedLoad.
    /// </summary>
    public int count = 0;
    
    public int maxFloor = 1;
    /// <summary>
    /// Load threshold. With the defaults (floor 0, maxFloor 1, load 1), an empty platform rises to
    /// floor 1 and one rider sends it back to floor 0.
    /// </summary>
    public int superimposedLoad = 1;
    /// <summary>
    /// Full extent of the detection box. Start shrinks it by half a unit on every axis before it is
    /// used.
    /// </summary>
    public Vector3 size = Vector3.one;    
    
    
    
    public Vector3 center = Vector3.one;    

    /// <summary>
    /// Each flag allows entry from that side on the upper floor (2f) or the lower floor (1f). A
    /// false flag enables the matching thin edge collider, which blocks that side.
    /// </summary>
    public bool incomingDirect_UP_2f = true;
    public bool incomingDirect_DOWN_2f = true;
    public bool incomingDirect_LEFT_2f = true;
    public bool incomingDirect_RIGHT_2f = true;

    public bool incomingDirect_UP_1f = true;
    public bool incomingDirect_DOWN_1f = true;
    public bool incomingDirect_LEFT_1f = true;
    public bool incomingDirect_RIGHT_1f = true;

    /// <summary>
    /// Objects counted as riders in the current tally. prevObjInElva keeps the previous tally so
    /// Move can find an object that stepped off.
    /// </summary>
    private List<GameObject> ObjInElva = new List<GameObject>();
    private List<GameObject> prevObjInElva = new List<GameObject>();
    /// <summary>
    /// Starts at -1 so the first pass always tallies, even with zero hits.
    /// </summary>
    [SerializeField] private int prevHitCount = -1;

    public int currentFloor = 0;
    public int minFloor = 0;

    /// <summary>
    /// 11 steps of 0.090908 add up to about 0.99999, one unit of travel. Move then rounds the
    /// positions to whole units.
    /// </summary>
    [SerializeField] private int moveCnt = 11;
    private float moveDistance = 0.090908f;

    public Animator animator;
    /// <summary>
    /// Delay between steps. 11 steps take about 0.15 s, or longer if frames are slower.
    /// </summary>
    public float frameSpeed = 0.0138887f;
    private float evArrivalWaitTime = 0.5f;

    private LayerMask layerMask;
    private RaycastHit[] hits;

    [SerializeField] int hitCount = 0;
    [SerializeField] bool isMoving = false;
    [SerializeField] private SpriteRenderer[] mySpriteRenderer;

    public BoxCollider box_up;
    public BoxCollider box_down;
    public BoxCollider box_left;
    public BoxCollider box_rigth;

    public List<Collider> upFloorCollider;
    public List<Collider> downFloorCollider;

    private PlayerCharacter breakawayPlayer;
    public AdanElevatorWeight ElevatorWeight;
    public AdanElevatorWeight[] UnderElevators;
    public GameObject[] holesObj;


    public InteractionObject EvtMovingDown;
    private int currCnt;
    void Start()
    {
        size -= Vector3.one/2;
        // The hit buffer grows with the box. A size of (3,3,1) shrinks to (2.5,2.5,0.5), giving
        // (int)5*3 = 15 slots; the default size gives 3 slots.
        hits = new RaycastHit[(int)(size.x + size.y)*3];
        layerMask = layerMask + (1 << LayerMask.NameToLayer("PlayerBlock"));
        layerMask = layerMask + (1 << LayerMask.NameToLayer("Default"));

        RaycastHit hit;
        // For each side that allows entry upstairs, rays start two units back in z, one or two
        // units up and optionally one unit right, and cast forward on the Block layer. The
        // blockers they hit go into upFloorCollider, which Move disables while the platform is
        // upstairs.
        if(incomingDirect_UP_2f == true)
        {
            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.up * 2,Vector3.forward,out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }

            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.right + Vector3.up * 2,Vector3.forward,out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }
        }
        if(incomingDirect_DOWN_2f == true)
        {
            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.up ,Vector3.forward, out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));

            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }

            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.right + Vector3.up ,Vector3.forward, out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }
            
        }
        if(incomingDirect_LEFT_2f == true)
        {
            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.up, Vector3.forward, out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }

            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.up + Vector3.up, Vector3.forward, out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }
        }
        if(incomingDirect_RIGHT_2f == true)
        {
            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.right + Vector3.up, Vector3.forward, out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }

            Physics.Raycast(transform.position + Vector3.back * 2 + Vector3.right + Vector3.up + Vector3.up, Vector3.forward, out hit,Mathf.Infinity,1 << LayerMask.NameToLayer("Block"));
            if(hit.collider && hit.collider.gameObject.layer == LayerMask.NameToLayer("Block"))
            {
                upFloorCollider.Add(hit.collider);
            }
        }
        // Four 0.1-thick strips line the inner edges of the box, offset by center. They are added
        // at runtime, so the public fields are overwritten.
        box_up = gameObject.AddComponent<BoxCollider>();
        box_up.size = new Vector3(size.x,0.1f,1);
        box_up.center = new Vector3(0,size.y/2  - 0.1f, 0) + center;     

        box_down = gameObject.AddComponent<BoxCollider>();
        box_down.size = new Vector3(size.x,0.1f,1);
        box_down.center = new Vector3(0,-size.y/2 + 0.1f, 0) + center;      

        box_left = gameObject.AddComponent<BoxCollider>();
        box_left.size = new Vector3(0.1f,size.y,1);
        box_left.center = new Vector3(-size.x/2 + 0.1f,0, 0) + center;     

        box_rigth = gameObject.AddComponent<BoxCollider>();  
        box_rigth.size = new Vector3(0.1f,size.y,1);
        box_rigth.center = new Vector3(size.x/2 - 0.1f,0, 0) + center;     

        // Floor 도착시 진입 방향도 컨트롤
        // 도착시에 의도치않게 밀려나가는것 방지 && 진입하는 순간에 밀려나가는것 방지

        foreach(Collider p in downFloorCollider)
        {
            // The platform starts on the lower floor, so lower-floor blockers are off and the edge
            // strips follow the 1f flags.
            p.enabled = false;
        }
        if(incomingDirect_UP_1f == true)
        {
            box_up.enabled = false;
        }
        else
        {
            box_up.enabled = true;
        }
        if(incomingDirect_DOWN_1f == true)
        {
            box_down.enabled = false;
        }
        else
        {
            box_down.enabled = true;
        }
        if(incomingDirect_LEFT_1f == true)
        {
            box_left.enabled = false;
        }
        else
        {
            box_left.enabled = true;
        }
        if(incomingDirect_RIGHT_1f == true)
        {
            box_rigth.enabled = false;
        }
        else
        {
            box_rigth.enabled = true;
        }
        StartCoroutine(CheckLoad());      
    }

    void LateUpdate()
    {
        foreach(SpriteRenderer p in mySpriteRenderer)
        {
            // Higher z gives a lower sorting order. For example, z = -3 gives order 3, drawn above
            // z = 0.
            p.sortingOrder = -Mathf.RoundToInt(transform.position.z);
        }

    }

    IEnumerator CheckLoad()
    {
        // Skips one frame before the first box cast.
        yield return null;
        while (true)
        {  
            yield return null;  
            
            if(!isMoving && !GameManager.instance.GetCRTLBlockFlag())
            {
                // Skipped while moving or while GameManager's block flag is set. hitCount then
                // keeps its previous value, so no re-tally happens.
                hitCount = Physics.BoxCastNonAlloc(transform.position + center, size/2, Vector3.forward , hits, transform.rotation,0, layerMask);
            }
            
            if(prevHitCount != hitCount)
            {
                prevHitCount = hitCount;
                count = 0;
                
                prevObjInElva.Clear();
                prevObjInElva.AddRange(ObjInElva);
                
                ObjInElva.Clear();

                // Only hits on the platform's own z plane whose x/y distance from the box centre
                // is at most size.x/2 are counted. Vector2.Distance ignores z.
                for(int i = 0 ; i < hitCount ; i++)
                {
                    if(hits[i].collider != null && hits[i].transform.position.z == transform.position.z && (Vector2.Distance(transform.position + center, hits[i].collider.gameObject.transform.position)) <= size.x/2)
                    {
                            
                        if(hits[i].collider.tag == "Player" && hits[i].collider.gameObject.layer == LayerMask.NameToLayer("PlayerBlock"))
                        {
                            PlayerCharacter p = hits[i].collider.gameObject.GetComponentInParent<PlayerCharacter>();
                            // A player is counted by its root object, so several colliders of one
                            // character count once. A player with isFlight set is not counted.
                            if(!ObjInElva.Contains(hits[i].transform.root.gameObject) && p && p.isFlight == false)
                            {
                                // The two branches add the player the same way. Together they skip
                                // the player only when the floor range leaves no move in either
                                // direction.
                                if(currentFloor < maxFloor)
                                {
                                    ObjInElva.Add(hits[i].transform.root.gameObject);
                                    count++;
                                }
                                else if(currentFloor > minFloor)
                                {
                                    ObjInElva.Add(hits[i].transform.root.gameObject);
                                    count++;
                                }
                            }
                        }
                        else if(hits[i].collider.tag == "FO" && hits[i].collider.gameObject.layer == LayerMask.NameToLayer("Default"))
                        {
                            if(!ObjInElva.Contains(hits[i].transform.gameObject))
                            {
                                ObjInElva.Add(hits[i].transform.gameObject);
                                count++;
                            }
                        }      
                        else if(hits[i].collider.tag == "BREAKABLE" && hits[i].collider.gameObject.layer == LayerMask.NameToLayer("Default"))
                        {
                            if(!ObjInElva.Contains(hits[i].transform.gameObject))
                            {
                                ObjInElva.Add(hits[i].transform.gameObject);
                                count++;
                            }
                        }              

                    }
                    
                }

                // This overwrites the raw hit count with the filtered count. Whenever some hits
                // are filtered out, the next frame's hitCount differs from it and the tally runs
                // again.
                prevHitCount = count;

                // The floor index changes before Move runs. CheckLoad waits for Move to finish, so
                // two moves never overlap.
                if(count < superimposedLoad)
                {
                    if(currentFloor < maxFloor)
                    {
                        currentFloor++;
                        yield return StartCoroutine(Move(true));
                    }
                }
                else if(count >= superimposedLoad)
                {
                    if(currentFloor > minFloor)
                    {
                        currentFloor--;
                        if(EvtMovingDown)
                        {
                            // Runs in parallel with the descent rather than being awaited.
                            StartCoroutine(EvtMovingDown.EventOccur());
                        }
                        yield return StartCoroutine(Move(false));   
                    }
                }   
                yield return null;
            }
            
        }
    }

    IEnumerator Move(bool isRise)
    {
        isMoving = true;

        // Rising turns off the upstairs blockers, turns on the downstairs ones and applies the 2f
        // entry flags. Descending does the reverse with the 1f flags.
        if(isRise)
        {
            
            foreach(Collider p in upFloorCollider)
            {
                p.enabled = false;
            }
            foreach(Collider p in downFloorCollider)
            {
                p.enabled = true;
            }
            if(incomingDirect_UP_2f == true)
            {
                box_up.enabled = false;
            }
            else
            {
                box_up.enabled = true;
            }
            if(incomingDirect_DOWN_2f == true)
            {
                box_down.enabled = false;
            }
            else
            {
                box_down.enabled = true;
            }
            if(incomingDirect_LEFT_2f == true)
            {
                box_left.enabled = false;
            }
            else
            {
                box_left.enabled = true;
            }
            if(incomingDirect_RIGHT_2f == true)
            {
                box_rigth.enabled = false;
            }
            else
            {
                box_rigth.enabled = true;
            }
        }
        else
        {
            foreach(Collider p in upFloorCollider)
            {
                p.enabled = true;
            }
            foreach(Collider p in downFloorCollider)
            {
                p.enabled = false;
            }
            if(incomingDirect_UP_1f == true)
            {
                box_up.enabled = false;
            }
            else
            {
                box_up.enabled = true;
            }
            if(incomingDirect_DOWN_1f == true)
            {
                box_down.enabled = false;
            }
            else
            {
                box_down.enabled = true;
            }
            if(incomingDirect_LEFT_1f == true)
            {
                box_left.enabled = false;
            }
            else
            {
                box_left.enabled = true;
            }
            if(incomingDirect_RIGHT_1f == true)
            {
                box_rigth.enabled = false;
            }
            else
            {
                box_rigth.enabled = true;
            }
        }

        // Every rider with a PlayerCharacter in its parents is frozen through stopFlag and
        // Init(false) for the whole move.
        List<PlayerCharacter> breakAwayPlayers = new List<PlayerCharacter>();
        
        for(int i =  0 ; i <ObjInElva.Count; i++)
        {
            PlayerCharacter player = ObjInElva[i].gameObject.GetComponentInParent<PlayerCharacter>();
            if(player)
            {
                breakAwayPlayers.Add(player);
                player.Init(false);
                player.stopFlag = true;
            }
        }

        if(breakAwayPlayers.Count > 0)
        {
            GameManager.instance.CRTLBlockCallerCodeList.Add(this.GetHashCode());
        }
        
        
        if(!isRise)
        {
            List<PlayerCharacter> objectsUnderPlayer = new List<PlayerCharacter>();

            foreach (PlayerCharacter player in breakAwayPlayers)
            {
                // On descent, group members of a riding player who are not riding are sent back
                // with a Surprise trigger. They are collected first and removed from the group in
                // a second loop, so myGroup is not changed while it is being read.
                List<PlayerCharacter> myGroup = PlayControllManager.instance.GetMyGroup(player);
                objectsUnderPlayer.Clear();
                foreach (var itemInGroup in myGroup)
                {
                    if(!breakAwayPlayers.Contains(itemInGroup))
                    {
                        itemInGroup.isMoveBack = true;
                        itemInGroup.myAnimator.SetTrigger("Surprise");
                        objectsUnderPlayer.Add(itemInGroup);
                    }
                }
                foreach (var itemInGroup in objectsUnderPlayer)
                {
                    PlayControllManager.instance.GetOutOfGroup(itemInGroup);
                }
            }
        }

        // Both calls pass true, because each runs only in the branch where its argument evaluates
        // to true.
        if(!isRise)
        {
            foreach (AdanElevatorWeight elevaWiegth in UnderElevators)
            {
                StartCoroutine(elevaWiegth.CheckUnderPlayer(!isRise));
            }    
        }
        else
        {
            if(ElevatorWeight)
            {
                StartCoroutine(ElevatorWeight.CheckUnderPlayer(isRise)); 
            }
        }

        // 한칸 내려갈때 홀 없앰
        if(!isRise)    
        {
            // Hole colliders stay off while the platform is down or moving down, and are turned
            // back on only after a rise has finished.
            foreach(GameObject hole in holesObj)
            {
                Collider collider = hole.GetComponentInChildren<Collider>();
                if(collider)
                {
                    collider.enabled = false;
                }
            }
        }

        foreach (PlayerCharacter breakAwayPlayer in breakAwayPlayers)
        {
            // Clears each frozen player's stored path and, if the player was pushing, sets it to
            // move back.
            breakAwayPlayer.prevPath.Clear();

            breakAwayPlayer.myAnimator.SetTrigger("Tumble");
            if(breakAwayPlayer.isPushing)
            {
                breakAwayPlayer.isMoveBack = true;
            }
        }

        // 이동 메인루틴
        currCnt = 0;       

        // The platform moves one unit in y and one in z in opposite senses: (0,1,-1) up and
        // (0,-1,1) down.
        Vector3 direct = isRise ? new Vector3(0,1,-1) : new Vector3(0,-1,1);

        for(int i = 0 ; i <ObjInElva.Count ; i++)
        {
            Debug.Log(ObjInElva[i].transform.position);
            // Riders are snapped to whole x/y and to the platform's z before the steps, so the 11
            // small steps end near whole numbers.
            ObjInElva[i].transform.position = new Vector3(Mathf.RoundToInt(ObjInElva[i].transform.position.x), Mathf.RoundToInt(ObjInElva[i].transform.position.y), transform.position.z);
        }

        if(animator)
        {
            animator.SetTrigger("Move");
        }

        // The post-increment makes currCnt run from 1 to 11 inside the loop.
        while(currCnt++ < moveCnt)
        {
            yield return new WaitForSeconds(frameSpeed);
            transform.Translate(0, direct.y * moveDistance,direct.z*moveDistance);

            if(ElevatorWeight)
            {
                // The weight steps by the same amount in the opposite direction.
                ElevatorWeight.transform.Translate(0, -direct.y * moveDistance,-direct.z*moveDistance);
            }

            for(int i = 0 ; i <ObjInElva.Count ; i++)
            {
                ObjInElva[i].transform.Translate(0, direct.y * moveDistance, direct.z*moveDistance);
            }
            // moveCnt/2 is 5 by integer division, so the weight checks and the camera shake happen
            // on the fifth step.
            if(moveCnt/2 == currCnt)
            {
                if(ElevatorWeight)
                    ElevatorWeight.CheckUnderBox(isRise); 
                foreach (AdanElevatorWeight elevaWiegth in UnderElevators)
                {
                    elevaWiegth.CheckUnderBox(!isRise);
                }  
                
                if(ObjInElva.Count > 0)
                {
                    CameraManager.instance.ShakeCam(2,3,0.1f);
                }
            }
        }
        // Rounding removes the about 0.00001 shortfall of the 11 steps. Riders take the platform's
        // new z.
        transform.position = new Vector3(Mathf.RoundToInt(transform.position.x),Mathf.RoundToInt(transform.position.y),Mathf.RoundToInt(transform.position.z));
        if(ElevatorWeight)
        {
            ElevatorWeight.transform.position = new Vector3(Mathf.RoundToInt(ElevatorWeight.transform.position.x),Mathf.RoundToInt(ElevatorWeight.transform.position.y),Mathf.RoundToInt(ElevatorWeight.transform.position.z));
        }

        for(int i = 0 ; i <ObjInElva.Count ; i++)
        {
            ObjInElva[i].transform.position = new Vector3(Mathf.RoundToInt(ObjInElva[i].transform.position.x),Mathf.RoundToInt(ObjInElva[i].transform.position.y),transform.position.z);
        }
        
        foreach (PlayerCharacter breakAwayPlayer in breakAwayPlayers)
        {
            // A frozen player that ended at least one unit from the box centre in x/y is moved one
            // unit in y toward the centre.
            if(Vector2.Distance(transform.position + center, breakAwayPlayer.transform.position) >= 1)
            {
                breakAwayPlayer.myAnimator.SetTrigger("Surprise");
                if(breakAwayPlayer.transform.position.y <  (transform.position + center).y)
                {
                    breakAwayPlayer.transform.position = new Vector3(breakAwayPlayer.transform.position.x,breakAwayPlayer.transform.position.y + 1,breakAwayPlayer.transform.position.z);
                }
                if(breakAwayPlayer.transform.position.y >  (transform.position + center).y)
                {
                    breakAwayPlayer.transform.position = new Vector3(breakAwayPlayer.transform.position.x,breakAwayPlayer.transform.position.y - 1,breakAwayPlayer.transform.position.z);
                }
                
            }
        }

        // An object is treated as having left only when the previous tally has exactly one more
        // entry than the current one. Any other difference only logs.
        if(prevObjInElva.Count == ObjInElva.Count +1)
        {
            foreach(GameObject p in prevObjInElva)
            {
                
                if(!ObjInElva.Contains(p))
                {
                    //  1칸 올라갈 때에만 제대로 집계된다.
                    if(p.tag == "Player")
                    {
                        PlayerCharacter player =  p.GetComponent<PlayerCharacter>();   
                        if(player)
                        {
                            PlayControllManager.instance.GetOutOfGroup(player);
                        }
                        
                    } 
                }
            }
        }
        else
        {
            Debug.Log("Error: No One in Elva ");
        }


        
        if(isRise)
        foreach(GameObject hole in holesObj)
        {
            Collider collider = hole.GetComponentInChildren<Collider>();
            if(collider)
            {
                collider.enabled = true;
            }
        }
        // Clearing isMoving lets CheckLoad box-cast again while the players are still frozen
        // during the arrival wait.
        isMoving = false;
        yield return new WaitForSeconds(evArrivalWaitTime);
        foreach (PlayerCharacter breakAwayPlayer in breakAwayPlayers)
        {
            breakAwayPlayer.prevPath.Clear();
            breakAwayPlayer.stopFlag = false;
            breakAwayPlayer.Init(false);
        }


        // Removing the hash code ends this platform's entry in the block list that was added
        // before the move.
        GameManager.instance.CRTLBlockCallerCodeList.Remove(this.GetHashCode());
        

        yield return null;
    }

    /// <summary>
    /// Draws the shrunk detection box at its offset in the editor.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = new Color32(255, 255, 0, 210);
        Gizmos.DrawWireCube(transform.position + center, size);
    }
}
