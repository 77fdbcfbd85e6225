/*
 * Makes a target slide sideways toward rightTR when speed is positive or leftTR otherwise, one
 * step per fixed update, then disable itself. OnEnable records the position and OnDisable restores
 * it, so finishing a run snaps the target back. Reset sets score, bonus and speed from the
 * manager's rows. The manager starts movement with Move and prepares the next round with
 * InitTarget; projectiles call Hit.
 */
using System.Collections;
using UnityEngine;

public class ShootMiniGame_Target : MonoBehaviour
{
    public float speed;
    public int score;
    public int bonusScore;
    Vector3 oriPos;

    SpriteMask mySprMask;

    public Sprite[] masks;

    Animator myAni;

    /// <summary>
    /// Runs when MoveTarget disables the component, returning the target to its start for the next
    /// round.
    /// </summary>
    private void OnDisable()
    {
        transform.position = oriPos;
    }

    /// <summary>
    /// Runs again when InitTarget re-enables it, so the start position is recorded again.
    /// </summary>
    private void OnEnable()
    {
        oriPos = transform.position;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it needs a manager in
    /// the scene. Example: a target at p3's height and left of rightTR gets score 30, bonus 15,
    /// speed 0.07. A y matching no row leaves the values unchanged.
    /// </summary>
    private void Reset()
    {
        ShootMiniGameManager manager = FindObjectOfType<ShootMiniGameManager>();
        if (transform.position.y == manager.p1.transform.position.y)
        {
            score = 10;
            bonusScore = 5;
            if(transform.position.x < manager.rightTR.transform.position.x)
            {
                speed = .05f;
                return;
            }
            else
            {
                speed = -.05f;
                return;
            }
        }
        if (transform.position.y == manager.p2.transform.position.y)
        {
            score = 20;
            bonusScore = 10;
            if (transform.position.x < manager.rightTR.transform.position.x)
            {
                speed = .05f;
                return;
            }
            else
            {
                speed = -.05f;
                return;
            }
        }
        if (transform.position.y == manager.p3.transform.position.y)
        {
            score = 30;
            bonusScore = 15;
            if (transform.position.x < manager.rightTR.transform.position.x)
            {
                speed = .07f;
                return;
            }
            else
            {
                speed = -.07f;
                return;
            }
        }
        if (transform.position.y == manager.p4.transform.position.y)
        {
            score = 40;
            bonusScore = 20;
            if (transform.position.x < manager.rightTR.transform.position.x)
            {
                speed = .07f;
                return;
            }
            else
            {
                speed = -.07f;
                return;
            }
        }
    }
    void Start()
    {
        FindObjectOfType<ShootMiniGameManager>();
        mySprMask = GetComponentInChildren<SpriteMask>();
        myAni = GetComponent<Animator>(); 
    }

    public void Move()
    {
        StartCoroutine(MoveTarget());
    }

    IEnumerator MoveTarget()
    {
        float distination = speed > 0 ? ShootMiniGameManager.instance.rightTR.transform.position.x : ShootMiniGameManager.instance.leftTR.transform.position.x;

        // Steps until the target passes the destination, so the last step can overshoot by up to
        // one speed.
        while ( speed > 0 ? distination >= transform.position.x : distination <= transform.position.x)
        {
            transform.Translate(Vector3.right * speed);
            yield return new WaitForFixedUpdate();
        }
        this.enabled = false;
    }

    /// <summary>
    /// Indexes beyond masks are ignored.
    /// </summary>
    public void ChangeSpriteMask(int i)
    {
        if(i < masks.Length)
        {
            mySprMask.sprite = masks[i];
        }
    }

    public void Hit()
    {
        myAni.SetTrigger("Hit");
    }

    /// <summary>
    /// Stops any movement, resets the animator to its defaults and re-enables the component.
    /// </summary>
    public void InitTarget()
    {
        StopAllCoroutines();
        myAni.Rebind();
        this.enabled = true;
    }
}
