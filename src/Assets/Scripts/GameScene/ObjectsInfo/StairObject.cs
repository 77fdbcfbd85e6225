/*
 * Works out the 3D step an object or character takes when it moves onto a stair tile, adding the
 * stair's rise or drop along z to the grid move. direct says which side the stair is entered from,
 * and isDown says whether it climbs or descends; together they fix the offset. The AttempMove
 * overloads share one pattern: refuse some purely vertical requests, build the step, then for
 * pushed objects and characters probe the cell past the stair edge with CheckCollider. The
 * character overload can also start pushing a field object it finds there, and the position-only
 * overload does no probing at all.
 */
using UnityEngine;
public class StairObject : FieldObject
{
    //계단방향
    public bool isDown;
    /// <summary>
    /// Sets which side the stair is entered from. For left, the mover must stand at a smaller x on
    /// the same row and is sent right. For right, it must be at a larger x and is sent left. For
    /// up, it must be below on the same column; for down, above.
    /// </summary>
    public MoveDirect direct;

    //밀어서 가는 형태가 아닐시 계단 끝부분에서 높이에 따른 이동값
    private Vector3 leftMove = new Vector3(1, 0);
    private Vector3 rightMove = new Vector3(-1, 0);
    /// <summary>
    /// upMove and downMove are used by the up and down cases of AttempMove, added to heigt to form
    /// the step.
    /// </summary>
    private Vector3 upMove = new Vector3(0, 1);
    private Vector3 downMove = new Vector3(0, -1);
    /// <summary>
    /// Z part of the step: back when the stair climbs, forward when it descends. Each GetMoveDirect
    /// and AttempMove call overwrites it first, so it only holds the latest call's value.
    /// </summary>
    private Vector3 heigt;

    //계단 위치에 따른 높이값(Map데이터에 따라)
    public Vector3IntDictionary info;

    /// <summary>
    /// Turns direct into a unit grid vector. A value outside the four cases gives Vector3.zero.
    /// </summary>
    public Vector3 GetDirect()
    {
        switch (direct)
        {
            case MoveDirect.left:
                return Vector3.left;
            case MoveDirect.right:
                return Vector3.right;
            case MoveDirect.up:
                return Vector3.up;
            case MoveDirect.down:
                return Vector3.down;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the full stair step without checking any mover's position. Example: direct left,
    /// isDown false gives right + up + back = (1, 1, -1). direct down, isDown true gives down +
    /// forward = (0, -1, 1).
    /// </summary>
    public Vector3 GetMoveDirect()
    {
        if (!isDown)
        {
            heigt = Vector3.back;
        }
        else
        {
            heigt = Vector3.forward;
        }
        switch (direct)
        {
            case MoveDirect.left:
                if (!isDown)
                {
                    return Vector3.right + Vector3.up + heigt;
                }
                else
                {
                    return Vector3.right + Vector3.down + heigt;
                }
            case MoveDirect.right:
                if (!isDown)
                {
                    return Vector3.left + Vector3.up + heigt;
                }
                else
                {
                    return Vector3.left + Vector3.down + heigt;
                }
            case MoveDirect.up:
                return Vector3.up + heigt;
            case MoveDirect.down:
                return Vector3.down + heigt;
        }
        return Vector3.zero;
    }
    //이동요청이 가능한지 계단으로 방향으로 갈 수 있는 값을 리턴
    public Vector3 AttempMove(FieldObject fieldObject, Vector3 _direct)
    {
        // A request with no x part is refused outright when the stair faces right or has the
        // enum's zero value. So on those stairs only sideways requests go on.
        if (_direct.x == 0)
        {
            if (direct == MoveDirect.right || direct == 0)
            {
                return Vector3.zero;
            }
        }
        // If no case below applies, the requested direction is kept unchanged and still goes
        // through the probe.
        Vector3 moveDirect = _direct;
        if (!isDown)
        {
            heigt = Vector3.back;
        }
        else
        {
            heigt = Vector3.forward;
        }
        switch (direct)
        {
            case MoveDirect.left:
                // Positions are compared with exact float equality and ordering, so the object
                // must sit on exactly the stair's row, to the left of it.
                if (fieldObject.transform.position.x < transform.position.x)
                {
                    if (fieldObject.transform.position.y == transform.position.y)
                    {
                        if (!isDown)
                        {
                            moveDirect = Vector3.right + Vector3.up + heigt;
                        }
                        else
                        {
                            moveDirect = Vector3.right + Vector3.down + heigt;
                        }
                    }
                }
                break;
            case MoveDirect.right:
                if (fieldObject.transform.position.x > transform.position.x)
                {
                    if (fieldObject.transform.position.y == transform.position.y)
                    {
                        if (!isDown)
                        {
                            moveDirect = Vector3.left + Vector3.up + heigt;
                        }
                        else
                        {
                            moveDirect = Vector3.left + Vector3.down + heigt;
                        }
                    }
                }
                break;
            case MoveDirect.up:
                if (fieldObject.transform.position.x == transform.position.x)
                {
                    if (fieldObject.transform.position.y < transform.position.y)
                    {
                        moveDirect = upMove + heigt;
                    }
                }
                break;
            case MoveDirect.down:
                if (fieldObject.transform.position.x == transform.position.x)
                {
                    if (fieldObject.transform.position.y > transform.position.y)
                    {
                        moveDirect = downMove + heigt;
                    }
                }
                break;
        }
        // Any nonzero step, stair-adjusted or not, is checked for something standing at the exit
        // cell.
        if (moveDirect != Vector3.zero)
        {
            Collider hit;
            if (isDown )
            {
                // For a descending stair, the probe starts one step forward in z and casts
                // downward, using the inherited moveLm mask.
                hit = CheckCollider(transform.position + Vector3.forward, Vector3.down, moveLm).collider;
                if (hit!=null)
                {
                    // Objects tagged FO, NPC, Player or BREAKABLE block the move and return zero.
                    // A STAIR hit, or any other tag, lets it go through.
                    if (hit.gameObject.tag == "FO")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "NPC")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "Player")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "BREAKABLE")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "STAIR")
                    {
                    }
                }
            }
            else
            {
                // For a climbing stair, the probe starts one step back in z and casts upward.
                hit = CheckCollider(transform.position + Vector3.back, Vector3.up, moveLm).collider;
                if (hit != null)
                {
                    Debug.Log("Hit Stair Block " + hit);
                    if (hit.gameObject.tag == "FO")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "NPC")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "Player")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "BREAKABLE")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "STAIR")
                    {
                    }
                }
            }
        }
        // Reached only when nothing blocked. It turns on the Push animation of the character
        // stored as the object's lastPushChar, then returns the step.
        fieldObject.lastPushChar.myAnimator.SetBool("Push", true);
        return moveDirect;
    }

    /// <summary>
    /// Character version of the same rule. The out hit gives the caller whatever collider the probe
    /// found. It stays null when the move is refused early or the step is zero.
    /// </summary>
    public Vector3 AttempMove(CharacterObject character, Vector3 _direct, out Collider hit)
    {
        hit = null;
        // Cleared first so every early return leaves hit null.
        if (_direct.x == 0)
        {
            if (direct == MoveDirect.right || direct == 0)
            {
                return Vector3.zero;
            }
        }
        Vector3 moveDirect = _direct;
        if (!isDown)
        {
            heigt = Vector3.back;
        }
        else
        {
            heigt = Vector3.forward;
        }
        switch (direct)
        {
            case MoveDirect.left:
                if (character.transform.position.x < transform.position.x)
                {
                    if (character.transform.position.y == transform.position.y)
                    {
                        if (!isDown)
                        {
                            moveDirect = Vector3.right + Vector3.up + heigt;
                        }
                        else
                        {
                            moveDirect = Vector3.right + Vector3.down + heigt;
                        }
                    }
                }
                break;
            case MoveDirect.right:
                if (character.transform.position.x > transform.position.x)
                {
                    if (character.transform.position.y == transform.position.y)
                    {
                        if (!isDown)
                        {
                            moveDirect = Vector3.left + Vector3.up + heigt;
                        }
                        else
                        {
                            moveDirect = Vector3.left + Vector3.down + heigt;
                        }
                    }
                }
                break;
            case MoveDirect.up:
                if (character.transform.position.x == transform.position.x)
                {
                    if (character.transform.position.y < transform.position.y)
                    {
                        moveDirect = upMove + heigt;
                    }
                }
                break;
            case MoveDirect.down:
                if (character.transform.position.x == transform.position.x)
                {
                    if (character.transform.position.y > transform.position.y)
                    {
                        moveDirect = downMove + heigt;
                    }
                }
                break;
        }
        if (moveDirect != Vector3.zero)
        {
            if (isDown)
            {
                // Stairs that face right or have the zero value probe from forward downward. The
                // others probe from the stair's own cell along forward.
                if (direct == 0 || direct == MoveDirect.right)
                {
                    hit = CheckCollider(transform.position + Vector3.forward, Vector3.down, moveLm).collider;
                }
                else
                {
                    hit = CheckCollider(transform.position, Vector3.forward, moveLm).collider;
                }
                if (hit!=null)
                {
                    if (hit.gameObject.tag == "FO")
                    {
                        // A field object at the exit does not block if its AttemptPush accepts
                        // this character. The character then goes into its pushing state and the
                        // stair step is still returned.
                        FieldObject fo = hit.gameObject.GetComponent<FieldObject>();
                        if (fo && fo.AttemptPush(character))
                        {
                             character.myAnimator.SetBool("Push", true);
                             character.isPushing = true;
                             // The coroutine runs on this stair, not on the pushed object, and
                             // moves it along the character's current move direction at the
                             // character's speed.
                             StartCoroutine(fo.MoveCoroutine(character, character.GetMoveDirect(), character.GetSpeed()));
                        }
                        else
                        {
                            return Vector3.zero;
                        }
                    }
                    else if (hit.gameObject.tag == "NPC")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "Player")
                    {


                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "BREAKABLE")
                    {
                        return Vector3.zero;
                    }
                }
            }
            else
            {
                // For climbing stairs, right-facing and zero-value stairs probe from back upward.
                // The others probe from two steps back along forward.
                if (direct == 0 || direct == MoveDirect.right)
                {
                    hit = CheckCollider(transform.position + Vector3.back, Vector3.up, moveLm).collider;
                }
                else
                {
                    hit = CheckCollider(transform.position + Vector3.back + Vector3.back, Vector3.forward, moveLm).collider;
                }
                if (hit!=null)
                {
                    if (hit.gameObject.tag == "FO")
                    {
                        FieldObject fo = hit.gameObject.GetComponent<FieldObject>();
                        if (fo && fo.AttemptPush(character))
                        {
                            character.myAnimator.SetBool("Push", true);
                            character.isPushing = true;
                            // Unlike the descending branch, this passes null instead of the
                            // character and the raw requested direction instead of the character's
                            // move direction.
                            StartCoroutine(fo.MoveCoroutine(null, _direct, character.GetSpeed()));

                        }
                        else
                        {
                            return Vector3.zero;
                        }
                    }
                    else if (hit.gameObject.tag == "NPC")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "Player")
                    {
                        return Vector3.zero;
                    }
                    else if (hit.gameObject.tag == "BREAKABLE")
                    {
                        return Vector3.zero;
                    }
                }
            }
        }

        // Either the stair step, the unchanged request when no case matched, or the step after
        // starting a push.
        return moveDirect;
    }

    /// <summary>
    /// Position-only query with no collision probe, so it returns as soon as a case matches. It
    /// uses the same early refusal of vertical requests as the other overloads.
    /// </summary>
    public Vector3 AttempMove(Vector3 pos, Vector3 _direct)
    {
        if (_direct.x == 0)
        {
            if (direct == MoveDirect.right || direct == 0)
            {
                return Vector3.zero;
            }
        }
        if (!isDown)
        {
            heigt = Vector3.back;
        }
        else
        {
            heigt = Vector3.forward;
        }
        switch (direct)
        {
            case MoveDirect.left:
                if (pos.x < transform.position.x)
                {
                    if (pos.y == transform.position.y)
                    {
                        if (!isDown)
                        {
                            return Vector3.right + Vector3.up + heigt;
                        }
                        else
                        {
                            return Vector3.right + Vector3.down + heigt;
                        }
                    }
                }
                break;
            case MoveDirect.right:
                if (pos.x > transform.position.x)
                {
                    if (pos.y == transform.position.y)
                    {
                        if (!isDown)
                        {
                            return Vector3.left + Vector3.up + heigt;
                        }
                        else
                        {
                            return Vector3.left + Vector3.down + heigt;
                        }
                    }
                }
                break;
            case MoveDirect.up:
                if (pos.x == transform.position.x)
                {
                    if (pos.y < transform.position.y)
                    {
                        return upMove + heigt;
                    }
                }
                // Leaving an up stair with a downward request, from anywhere but the entry cell,
                // returns only the opposite z part. Example: climbing, heigt = back (0,0,-1), so
                // the result is (0,0,1).
                if (_direct.y < 0)
                {
                    return -heigt;
                }
                break;
            case MoveDirect.down:
                if (pos.x == transform.position.x)
                {
                    if (pos.y > transform.position.y)
                    {
                        return downMove + heigt;
                    }
                }
                // The mirror case for a down stair left with an upward request.
                if (_direct.y > 0)
                {
                    return -heigt;
                }
                break;
        }
        // Falls back to the requested direction when no stair rule applies.
        return _direct;
    }
}
