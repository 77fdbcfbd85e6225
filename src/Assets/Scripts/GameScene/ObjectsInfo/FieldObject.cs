/*
 * A scene object that characters can talk to, use, use an item on or push. Start sets its
 * abilities from its item type, attaches an InteractionObject when it can be talked to, and picks
 * up or adds its colliders. Player Talk, Use and UseItem start events on that InteractionObject.
 * Push starts MoveCoroutine, which here only waits one frame. Pushing code can use CheckCollider
 * to probe ahead without hitting the object's own collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldObject : MonoBehaviour
{
    /// <summary>
    /// Start reads this to set the three capability flags, so changing it after Start has no
    /// effect.
    /// </summary>
    [SerializeField] protected ItemType type;

    [SerializeField] public bool isUsing;
    [SerializeField] public bool isPushing;
    [SerializeField] public bool isTalking;

    [SerializeField] public bool TalkCapability;
    [SerializeField] public bool UseCapability;
    [SerializeField] public bool MoveCapability;
    /// <summary>
    /// The first BoxCollider on the object. CheckCollider turns it off during its linecast, so it
    /// must be set by Start first.
    /// </summary>
    [HideInInspector] public BoxCollider baseCollider;
    protected BoxCollider blockCollider;
    protected InteractionObject interaction;
    public LayerMask moveLm;

    [HideInInspector] public CharacterObject lastPushChar;
    [HideInInspector] public Animator ani;
    protected SpriteRenderer mySpriteRenderer;

    //이동 이펙트
    public bool isLeftInclined;
    public bool isRightInclined;

    [SerializeField]
    private bool ignoreAwakeSoundFlag = false;

    [SerializeField]
    private int ignoreSoundCnt = 0;

    public float _speed;
    public bool isNextinclined;
    public Vector3 lastMoveDirect;

    /// <summary>
    /// A sound is skipped while the flag is set or the count is positive. Each skip lowers the
    /// count and clears the flag, so with a count of 2 the first two animation-event sounds are
    /// dropped and the third plays.
    /// </summary>
    public virtual void PlaySoundByAnimationEvent(string sound)
    {
        if(ignoreAwakeSoundFlag || ignoreSoundCnt > 0)
        {
            ignoreSoundCnt--;
            Debug.Log("Ignore Awake Sound " + name);
            ignoreAwakeSoundFlag = false;
            return;
        }
        SoundManager.instance.PlaySound(sound, transform.position);
    }

    protected virtual void Start()
    {
        // Item types without a case keep whatever capability flags were set in the inspector.
        switch (type)
        {
            case ItemType.Basic:
                TalkCapability = true;
                UseCapability = false;
                MoveCapability = false;
                break;
            case ItemType.Box:
                TalkCapability = true;
                UseCapability = false;
                MoveCapability = true;
                break;
            case ItemType.Door:
                TalkCapability = true;
                UseCapability = false;
                MoveCapability = true;
                break;
            case ItemType.Stair:
                TalkCapability = false;
                UseCapability = false;
                MoveCapability = true;
                break;
            case ItemType.MainRailTower:
                TalkCapability = false;
                UseCapability = false;
                MoveCapability = true;
                break;
            case ItemType.Vent:
                TalkCapability = true;
                UseCapability = true;
                MoveCapability = false;
                break;
            case ItemType.VentOut:
                TalkCapability = true;
                UseCapability = true;
                MoveCapability = false;
                break;
        }

        // The player Talk, Use and UseItem methods do nothing without an InteractionObject, so one
        // is added when the object can be talked to.
        if (TalkCapability)
        {
            interaction = GetComponent<InteractionObject>();
            if (interaction == null)
            {
                interaction = gameObject.AddComponent<InteractionObject>();
            }
        }
        // Component order decides the roles: the first BoxCollider is the base collider, and a
        // second one, if it is exactly the second of two, is the block collider.
        if (GetComponents<BoxCollider>().Length >= 1)
        {
            baseCollider = GetComponents<BoxCollider>()[0];
            if (GetComponents<BoxCollider>().Length == 2)
            {
                blockCollider = GetComponents<BoxCollider>()[1];
            }
            
            // A movable object without a second collider gets a disabled unit-size trigger as its
            // block collider. With no BoxCollider at all, none is added and baseCollider stays
            // unset.
            if (MoveCapability && blockCollider == null)
            {
                blockCollider = gameObject.AddComponent<BoxCollider>();
                blockCollider.size = Vector3.one;
                blockCollider.center = Vector3.zero;
                blockCollider.enabled = false;
                blockCollider.isTrigger = true;
            }
        }
        ani = GetComponentInChildren<Animator>();
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }
    protected virtual void Update()
    {
        if (mySpriteRenderer && MoveCapability)
        {
            // Objects further along z get a lower sorting order and draw behind. For example, z
            // 3.7 floors to 3 and gives order -3, while z -1.2 floors to -2 and gives order 2.
            mySpriteRenderer.sortingOrder = -Mathf.FloorToInt(transform.position.z);
        }
    }
   // 캐릭터와 상호 작용 가능 대화 혹은 사용(스테어 및 boss열쇠 등)
    public virtual bool AttemptTalk(CharacterObject character)
    {
        // True only when the object can be talked to, a character is given, and it is not already
        // talking, in use or being pushed.
        if (TalkCapability)
        {
            //대화가 불가능하거나 찬 상태/ null일 경우 return false;
            if (character == null)
            {
                return false;
            }
            if (isTalking || isUsing || isPushing)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }
    public virtual bool AttemptPush(CharacterObject character)
    {
        return false;
    }
    public virtual void Talk(PlayerCharacter character)
    {
        if (interaction)
        {
            StartCoroutine(interaction.EventOccur(false, character));
        }
    }
    public virtual void Talk(EnemyCharacter character)
    {
    }
    public virtual void Talk(NonPlayerCharacter character)
    {
    }
    public virtual void Use(PlayerCharacter character)
    {
        if (interaction)
        {
            StartCoroutine(interaction.EventOccur(false, character));
        }
    }
    public virtual void Use(EnemyCharacter character)
    {
    }
    public virtual void Use(NonPlayerCharacter character)
    {
    }

    public virtual void UseItem(MainCharacter character)
    {
        if (interaction)
        {
            StartCoroutine(interaction.EventOccurByItem(character.item.id,character));

        }
    }

    /// <summary>
    /// Returns true even when the object cannot move, in which case nothing starts.
    /// </summary>
    public virtual bool Push(PlayerCharacter character)
    {
        if (MoveCapability)
        {
            StartCoroutine(MoveCoroutine(character, character.GetMoveDirect(), character.GetSpeed()));
        }
        return true;
    }

    public virtual bool Push(EnemyCharacter character)
    {
        if (MoveCapability)
        {
            StartCoroutine(MoveCoroutine(character ,character.GetMoveDirect(), character.GetSpeed()));
        }
        return true;
    }

    public virtual bool Push(NonPlayerCharacter character)
    {
        if (MoveCapability)
        {
            StartCoroutine(MoveCoroutine(character, character.GetMoveDirect(),  character.GetSpeed()));
        }
        return true;
    }

    public RaycastHit CheckCollider(Vector3 basePos, Vector3 AddDirect, LayerMask _layerMask)
    {
        // Turning the own collider off keeps the line from hitting this object. If nothing on the
        // mask is hit, the returned hit has no collider.
        baseCollider.enabled = false;
        RaycastHit pushCheck;
        Physics.Linecast(basePos, basePos + AddDirect, out pushCheck, _layerMask);
        Debug.DrawLine(basePos, basePos + AddDirect, Color.red, 1f);
        baseCollider.enabled = true;
        return pushCheck;
    }

    /// <summary>
    /// The base movement only yields one frame and moves nothing.
    /// </summary>
    public virtual IEnumerator MoveCoroutine(CharacterObject _char, Vector3 direct, float speed)
    {
        yield return null;
    }
}
