/*
 * Moves a projectile upward each physics step until its trigger meets something. A "SHOOTER_WALL"
 * stops it and sends it behind as a splash. A "SHOOTER_TARGET" makes it stick to the target, award
 * points through the manager's instance, with a bonus for a near-centre hit, and play the target's
 * hit animation. The manager's InitGage clears isHitTarget before calling DestroyThisGameObject.
 */
using UnityEngine;

public class ShootMiniGame_Projectile : MayoBullet
{
    public bool isMove;
    public bool isHitTarget;
    public float speed;

    public int random;

    public Animator myAni;

    Collider2D collider;
    SpriteRenderer mySpr;

    void Start()
    {
        isMove = true;
        // Integer Range excludes its maximum, so this is 0, 1 or 2 and picks the animation variant
        // through "Random".
        random = Random.Range(0, 3);
        myAni = GetComponent<Animator>();
        myAni.SetInteger("Random", random);
        collider = GetComponent<Collider2D>();
        mySpr = GetComponent<SpriteRenderer>();
        mySpr.sortingLayerName = "UnderDefault";
    }

    void FixedUpdate()
    {
        // Translate works in local space by default, so the projectile travels along its own up
        // axis by speed per fixed step.
        if (isMove)
            transform.Translate(Vector2.up * speed);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "SHOOTER_WALL")
        {
            isMove = false;
            myAni.SetTrigger("Spread");
            collider.enabled = false;
            mySpr.sortingLayerName = "Background";
            mySpr.sortingOrder = 1;
        }
        else if(collision.tag == "SHOOTER_TARGET")
        {
            isMove = false;
            myAni.SetTrigger("Fast Spread");
            mySpr.sortingLayerName = "Default";
            mySpr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            // Parenting makes the splash ride along with the moving target.
            transform.parent = collision.transform;
            // Snapping y to the target's y leaves only the horizontal offset in the distance
            // below: an x offset of 0.05 earns score plus bonusScore, one of 0.2 only score.
            transform.position = new Vector3(transform.position.x, collision.transform.position.y, -1f);

            float distance = Vector2.Distance(collision.transform.position, transform.position);

            Debug.Log("DD!!!! : " + distance);

            ShootMiniGame_Target target = collision.GetComponent<ShootMiniGame_Target>();
            if (distance < 0.1f)
            {
                ShootMiniGameManager.instance.AddScore(target.score + target.bonusScore);
            }
            else
            {
                ShootMiniGameManager.instance.AddScore(target.score);
            }
            target.Hit();
            collider.enabled = false;
            isHitTarget = true;
        }
    }

    /// <summary>
    /// Projectiles stuck in a target survive this call unless isHitTarget was cleared first.
    /// </summary>
    public override void DestroyThisGameObject()
    {
        if (!isHitTarget)
        {
            Destroy(this.gameObject);
        }
    }
}
