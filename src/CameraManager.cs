/*
 * Follows a target object with an orthographic camera, kept as one persistent instance that other
 * code reaches through instance. SetCamTarget picks the target, redirects it through a
 * CameraTarget on the camera section collider under it, and snaps the camera when that section
 * changes. Update then eases toward the target plus the camDistance offset, and LateUpdate rounds
 * the position to the pixel grid. ShakeCamCoroutine writes camDistance, which Update reads, and a
 * child Animator plays the fade, game-over and mini-game transitions through triggers.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first CameraManager to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static CameraManager instance;
    [SerializeField]
    GameObject targetObj;
    public Vector2 targetPos;
    [SerializeField]
    Vector3 camOriginalDistance;
    [SerializeField]
    float camMoveSpeed;
    [SerializeField]
    float oriCamMoveSpeed;
    Vector3 movePos;
    Vector3 camDistance;

    public int pixelPerUnit = 22;

    public Camera myCam;
    public bool isShakeCam;
    Vector2 posByCam;
    Animator animator;
    AudioListener listener;

    bool fade = true;
    public Collider2D currentSection;

    private void Reset()
    {
        myCam = GetComponent<Camera>();
    }
    private void Awake()
    {
        // Keeps the device screen from dimming or locking while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (instance)
            Destroy(gameObject);
        else
        {
            instance = this;
            listener = GetComponent<AudioListener>();
            listener.enabled = true;
            DontDestroyOnLoad(this);
        }
        animator = GetComponentInChildren<Animator>();

    }
    IEnumerator Start()
    {
        if (targetObj == null)
        {
            Debug.Log("Error: Camera Crtl's Target is null");
        }
        // Remembered so CameraReset can restore this speed.
        oriCamMoveSpeed = camMoveSpeed;

        // Transparent sprites are sorted by position along y and z rather than by distance to the
        // camera.
        myCam.transparencySortMode = TransparencySortMode.CustomAxis;
        myCam.transparencySortAxis = new Vector3(0f, 1f, 1f);

        yield return null;
    }

    public void CameraReset()
    {
        // Works through instance, so calling it on any CameraManager resets the persistent one to
        // follow the current player at the starting speed.
        instance.targetObj = PlayControllManager.instance.currentPlayer.gameObject;
        instance.camMoveSpeed = instance.oriCamMoveSpeed;
    }

    private IEnumerator CheckCollider()
    {
        while (true)
        {


            Camera.main.WorldToScreenPoint(transform.position);

            yield return null;
        }
    }

    public void SetCamTarget(GameObject _targetObj, bool isMove = false)
    {
        // A null target means black out; fade is set so the next non-null target triggers FadeIn.
        if (_targetObj == null)
        {
            fade = true;
            animator.SetTrigger("Black Out");
            return;
        }

        print("Set Cam Target : " + _targetObj);
        targetObj = _targetObj;
        // A linecast from a point to itself returns the CamerSection collider that contains the
        // target's position, if there is one.
        RaycastHit2D hit = Physics2D.Linecast(targetObj.transform.position, targetObj.transform.position, 1 << LayerMask.NameToLayer("CamerSection"));
        if (hit.collider)
        {
            var target = hit.collider.GetComponent<CameraTarget>();
            if (target)
            {
                // The section's CameraTarget overrides what the camera follows; if its target is
                // null, the camera has no target below.
                targetObj = target.target;
            }
        }
        

        // Entering a new section, or having none yet, forces a snap. With currentSection A and the
        // target in B, currentSection becomes B and the camera jumps; with no hit and A set, the
        // section stays A.
        if (currentSection == null || (hit.collider && currentSection != hit.collider))
        {
            currentSection = hit.collider; 
            isMove = true;
        }
            

        if (targetObj)
        {
            if (isMove)
            {
                transform.position = targetObj.transform.position;
            }
            else
            {
                Vector3 pos = transform.position;
                Vector3 viewportPos = Camera.main.WorldToViewportPoint(targetObj.transform.position);
                // Without a snap the camera moves only when the target is off screen, and then
                // only halfway; Update eases the rest.
                if (viewportPos.x <= 0f || viewportPos.x >= 1f || viewportPos.y <= 0f || viewportPos.y >= 1f)
                    transform.position = (pos + targetObj.transform.position) / 2;
            }


            if (fade)
            {
                fade = false;
                FadeIn();
            }
        }
        move = transform.position;
        // Copying the target's position also copied its z, so the camera is pushed back to z =
        // -10.
        transform.position = new Vector3(transform.position.x, transform.position.y, -10);
    }


    public void FadeIn()
    {
        StartCoroutine(WaitLoadInteraction());
    }

    IEnumerator WaitLoadInteraction()
    {
        // Fade In waits until GameManager reports that the scene load has finished.
        yield return new WaitWhile(() => GameManager.instance.isLoadingScene);
        
        animator.SetTrigger("Fade In");
    }

    public void FadeOut()
    {
        animator.SetTrigger("Fade Out");
    }

    public void GameOver()
    {
        animator.SetTrigger("Game Over");
    }

    public void ReadyMiniGame()
    {
        animator.SetTrigger("Ready_Minigame");
    }

    public void FinishMiniGame()
    {
        animator.SetTrigger("Finish_Minigame");
    }

    /// <summary>
    /// Swaps the target only, with no section lookup, snap or fade, so Update glides to it.
    /// </summary>
    public void SetCamTargetJustMove(GameObject _targetObj)
    {
        targetObj = _targetObj;
    }

    public GameObject GetCamTarget()
    {
        return targetObj;      
    }
    public Vector3 pos;
    public Vector3 move;
    public bool prevMoveX;
    private void Update()
    {
        if(Time.timeScale == 0)
        {
            return;
        }

        // Falls back to targetPos when there is no target object; only x and y are kept.
        pos = targetObj ? (Vector2)targetObj.transform.position : targetPos;
        movePos.Set(pos.x, pos.y, -10);
        movePos += camDistance;

        Vector3 viewportPos = Camera.main.WorldToViewportPoint(movePos);
        move =  (movePos - transform.position);
        Vector3.Max(move, -Vector3.one);
        Vector3.Min(move, Vector3.one);
        // More than 10% past any edge of the view, the camera jumps halfway in one frame.
        // Vector2.Lerp drops z to 0, and LateUpdate restores it to -10.
        if (viewportPos.x <= -0.1f || viewportPos.x >= 1.1f || viewportPos.y <= -0.1f || viewportPos.y >= 1.1f)
        {
            transform.position = Vector2.Lerp(movePos, transform.position, 0.5f);
        }
        else
        {
            // Otherwise it covers camMoveSpeed of the remaining gap each frame: with speed 0.1 and
            // a 5-unit gap it moves 0.5, then 0.45. The step depends on frame rate.
            transform.Translate(move * camMoveSpeed);
        }
    }

    public float mm;
    private void LateUpdate()
    {
        // Rounds x and y toward zero to a multiple of 1/pixelPerUnit. With 22 the pixel size is
        // 0.04545: x = 0.1 becomes 0.0909, and x = -0.1 becomes -0.0909 because % keeps the sign.
        float pixelSize = 1 / (float)pixelPerUnit;
        Vector3 v = transform.position;
        transform.position = new Vector3(v.x - (v.x % pixelSize), v.y - (v.y % pixelSize), -10);
    }

    public void ShakeCam(float power, int frame, float Interval)
    {
        // Ignores the request while a shake runs; ShakeCamByForce starts another coroutine
        // regardless.
        if (!isShakeCam)
        {
            StartCoroutine(ShakeCamCoroutine(power, frame, Interval));
        }
    }

    public void ShakeCamByForce(float power, int frame, float Interval)
    {
        StartCoroutine(ShakeCamCoroutine(power, frame, Interval));
    }

    public IEnumerator ShakeCamCoroutine(float power, int frame, float Interval)
    {
        isShakeCam = true;
        int currFrame = 0;
        while (currFrame < frame && isShakeCam == true)
        {
            // Each step shifts the offset by up to power/2 either way on x and y (±0.1 for power
            // 0.2), then restores camOriginalDistance after the waits.
            camDistance.x -= UnityEngine.Random.Range(-power/2, power/2);
            camDistance.y -= UnityEngine.Random.Range(-power/2, power/2);
            yield return new WaitForFixedUpdate(); // 아무래도 시간 차이인듯
            yield return new WaitForSeconds(Interval);
            camDistance = camOriginalDistance;
            currFrame++;
        }
        // The shake ends with the offset at zero.
        camDistance = Vector3.zero;
        isShakeCam = false;
    }

    public IEnumerator ZoomCamCoroutine(float power, int frame, float Interval)
    {
        int currFrame = 0;
        while (currFrame < frame)
        {
            // Size grows by power each step with no reset, so 0.1 over 10 steps leaves the view 1
            // unit larger; a negative power zooms in.
            myCam.orthographicSize += power;
            yield return new WaitForFixedUpdate(); // 아무래도 시간 차이인듯
            yield return new WaitForSeconds(Interval);
            currFrame++;
        }
    }
}
