/*
 * Plays footstep-like sounds as objects move across grid tiles. A mover calls Sound each step with
 * its direction. The tile tracks one object at a time and calls Enter when that object approaches,
 * Exit when it moves away, and Arrival when it stands on the centre. On first use, Set probes the
 * four neighbouring tiles one unit away, and an edge shared with a neighbour that has the same
 * four sound names stays silent. That makes a run of identical tiles sound like one surface.
 */
using UnityEngine;

public class SoundTile : MonoBehaviour
{
    /// <summary>
    /// Neighbour checks run lazily on the first Sound call, so every tile they look at is already
    /// placed.
    /// </summary>
    bool isSet;
    [SerializeField]
    public TileSound enterSound;
    [SerializeField]
    public TileSound exitSound;
    [SerializeField]
    public TileSound arrivalSound;
    [SerializeField]
    public TileSound passSound;

    GameObject ObjectOnTile;
    /// <summary>
    /// True when the tile one unit in that direction carries the same four sound names.
    /// </summary>
    bool leftSameSound, rightSameSound, upSameSound, downSameSound;
    bool isEnter;

    Collider myCollider;
    LayerMask lmSoundTile;

    private void Set()
    {
        isSet = true;
        gameObject.layer = LayerMask.NameToLayer("SoundTile");
        // Adds the layer bit to the mask; Set runs only once, so the bit is added once.
        lmSoundTile += 1 << LayerMask.NameToLayer("SoundTile");
        myCollider = GetComponent<Collider>();

        RaycastHit hit;
        Physics.Linecast(transform.position, transform.position + Vector3.left, out hit, lmSoundTile);
        Debug.DrawLine(transform.position, transform.position + Vector3.left, Color.blue, 1f);
        if (hit.collider)
        {
            var neighbour = hit.collider.GetComponent<SoundTile>();
            // Every sound name must match, so tiles that share an enter sound but differ in exit
            // sound still count as different surfaces.
            if (neighbour
                && neighbour.enterSound.name == enterSound.name
                && neighbour.exitSound.name == exitSound.name
                && neighbour.arrivalSound.name == arrivalSound.name
                && neighbour.passSound.name == passSound.name)
            {
                leftSameSound = true;
            }
        }

        Physics.Linecast(transform.position, transform.position + Vector3.right, out hit, lmSoundTile);
        Debug.DrawLine(transform.position, transform.position + Vector3.right, Color.blue, 1f);
        if (hit.collider)
        {
            var neighbour = hit.collider.GetComponent<SoundTile>();
            if (neighbour
                && neighbour.enterSound.name == enterSound.name
                && neighbour.exitSound.name == exitSound.name
                && neighbour.arrivalSound.name == arrivalSound.name
                && neighbour.passSound.name == passSound.name)
            {
                rightSameSound = true;
            }
        }

        Physics.Linecast(transform.position, transform.position + Vector3.up, out hit, lmSoundTile);
        Debug.DrawLine(transform.position, transform.position + Vector3.up, Color.blue, 1f);
        if (hit.collider)
        {
            var neighbour = hit.collider.GetComponent<SoundTile>();
            if (neighbour
                && neighbour.enterSound.name == enterSound.name
                && neighbour.exitSound.name == exitSound.name
                && neighbour.arrivalSound.name == arrivalSound.name
                && neighbour.passSound.name == passSound.name)
            {
                upSameSound = true;
            }
        }

        Physics.Linecast(transform.position, transform.position + Vector3.down, out hit, lmSoundTile);
        Debug.DrawLine(transform.position, transform.position + Vector3.down, Color.blue, 1f);
        if (hit.collider)
        {
            var neighbour = hit.collider.GetComponent<SoundTile>();
            if (neighbour
                && neighbour.enterSound.name == enterSound.name
                && neighbour.exitSound.name == exitSound.name
                && neighbour.arrivalSound.name == arrivalSound.name
                && neighbour.passSound.name == passSound.name)
            {
                downSameSound = true;
            }
        }
    }

    public void Sound(GameObject obj, Vector3 moveDirect)
    {
        if (!isSet)
        {
            Set();
        }
        // Distance is measured in x and y only; within 0.01 of the centre the tracked object has
        // arrived. Any other object at the centre is ignored.
        if (Vector2.Distance(transform.position, obj.transform.position) < 0.01f)
        {
            if (ObjectOnTile == obj)
            {
                Arrival(obj, moveDirect);
            }

        }
        else
        {
            // A free tile takes the object only when it is moving toward the tile. Tile x = 3,
            // object x = 2.5, moveDirect.x = 1 gives an offset of 0.5 and a direction of 1, both
            // positive, so Enter fires.
            if(isEnter == false && ObjectOnTile == null)
            {
                if ((transform.position.x - obj.transform.position.x > 0f && moveDirect.x > 0f)
                    || (transform.position.x - obj.transform.position.x < 0f && moveDirect.x < 0f)
                    || (transform.position.y - obj.transform.position.y > 0f && moveDirect.y > 0f)
                    || (transform.position.y - obj.transform.position.y < 0f && moveDirect.y < 0f))
                {
                    ObjectOnTile = obj;
                    isEnter = true;
                    Enter(obj, moveDirect);
                    return;
                }
            }

            // Moving away is the same test with the direction negated. Tile x = 3, object x = 3.5,
            // moveDirect.x = 1 gives -0.5 and -1, both negative, so the tile is freed and Exit
            // fires.
            if (isEnter)
            {
                if((transform.position.x - obj.transform.position.x > 0f && -moveDirect.x > 0f)
                    || (transform.position.x - obj.transform.position.x < 0f && -moveDirect.x < 0f)
                    || (transform.position.y - obj.transform.position.y > 0f && -moveDirect.y > 0f)
                    || (transform.position.y - obj.transform.position.y < 0f && -moveDirect.y < 0f))
                {
                    ObjectOnTile = null;
                    isEnter = false;
                    Exit(obj, moveDirect);
                }
            }
        }
    }

    public void Enter(GameObject obj, Vector3 moveDirect)
    {
        if(enterSound.name != "")
        {
            // A clip started earlier by this tile that is still playing blocks a repeat, which
            // keeps continuous movement from stacking copies.
            if (enterSound.sound == null || (enterSound.sound != null && !enterSound.sound.IsPlaying))
            {
                // Moving +x means the object came from the left, so a same-sound left neighbour
                // silences the entry; the other three directions are mirrored the same way.
                if ((moveDirect.x > 0f && !leftSameSound) || (moveDirect.x < 0f && !rightSameSound) || (moveDirect.y > 0f && !downSameSound) || (moveDirect.y < 0f && !upSameSound))
                {
                    //밟힐 때:
                    Debug.Log("Enter" + enterSound.name);
                    Debug.Log("Enter" + transform.position);
                    Debug.Log("Enter" + SoundManager.instance);
                    // Only CharacterObject and FieldObject movers make sound. The last argument is
                    // false for ENEMY-tagged characters and for objects last pushed by an
                    // EnemyCharacter, and true for all others.
                    if (obj.GetComponent<CharacterObject>())
                    {
                        var tmpsnd = SoundManager.instance.PlaySound(enterSound.name, transform.position, (obj.tag == "ENEMY" ? false : true));
                        if (tmpsnd != null)
                        {
                            // The returned audio is kept so the IsPlaying check above can see it
                            // next time.
                            enterSound.sound = tmpsnd.audio;
                        }
                    }
                    else if (obj.GetComponent<FieldObject>())
                    {
                        var field = obj.GetComponent<FieldObject>();
                        var tmpsnd = SoundManager.instance.PlaySound(enterSound.name, transform.position, (field.lastPushChar is EnemyCharacter) ? false : true);
                        if (tmpsnd != null)
                        {
                            enterSound.sound = tmpsnd.audio;
                        }
                    }
                }
            }
        }
    }

    public void Exit(GameObject obj, Vector3 moveDirect)
    {
        // Here the edge ahead matters: moving +x leaves toward the right, so a same-sound right
        // neighbour plays passSound instead of exitSound.
        bool isExit = (moveDirect.x > 0f && !rightSameSound)
                     || (moveDirect.x < 0f && !leftSameSound)
                     || (moveDirect.y > 0f && !upSameSound)
                     || (moveDirect.y < 0f && !downSameSound);
        TileSound tileSound = isExit ? exitSound : passSound;
        // The chosen sound is skipped when its name is empty, even if the other one is set.
        if(tileSound.name != "")
        {
            if (tileSound.sound == null || (tileSound.sound != null && !tileSound.sound.IsPlaying))
            {
                if (isExit)
                {
                    //떼어질 때
                    if (obj.GetComponent<CharacterObject>())
                    {
                        var tmpsnd = SoundManager.instance.PlaySound(exitSound.name, transform.position, (obj.tag == "ENEMY" ? false : true));
                        if (tmpsnd != null)
                        {
                            exitSound.sound = tmpsnd.audio;
                        }
                    }
                    else if (obj.GetComponent<FieldObject>())
                    {
                        var field = obj.GetComponent<FieldObject>();
                        var tmpsnd = SoundManager.instance.PlaySound(exitSound.name, transform.position, (field.lastPushChar is EnemyCharacter) ? false : true);
                        if (tmpsnd != null)
                        {
                            exitSound.sound = tmpsnd.audio;
                        }
                    }
                }
                else
                {
                    if (obj.GetComponent<CharacterObject>())
                    {
                        var tmpsnd = SoundManager.instance.PlaySound(passSound.name, transform.position, (obj.tag == "ENEMY" ? false : true));
                        if (tmpsnd != null)
                        {
                            passSound.sound = tmpsnd.audio;
                        }
                    }
                    else if (obj.GetComponent<FieldObject>())
                    {
                        var field = obj.GetComponent<FieldObject>();
                        var tmpsnd = SoundManager.instance.PlaySound(passSound.name, transform.position, (field.lastPushChar is EnemyCharacter) ? false : true);
                        if (tmpsnd != null)
                        {
                            passSound.sound = tmpsnd.audio;
                        }
                    }
                    //밟고 지나갈 때
                }
            }
        }
    }

    public void Arrival(GameObject obj, Vector3 moveDirect)
    {
        if(arrivalSound.name != "")
        {
            if (arrivalSound.sound == null || (arrivalSound.sound != null && !arrivalSound.sound.IsPlaying))
            {
                // Uses the same came-from rule as Enter.
                if ((moveDirect.x > 0f && !leftSameSound) || (moveDirect.x < 0f && !rightSameSound) || (moveDirect.y > 0f && !downSameSound) || (moveDirect.y < 0f && !upSameSound))
                {
                    if (obj.GetComponent<CharacterObject>())
                    {
                        var tmpsnd = SoundManager.instance.PlaySound(arrivalSound.name, transform.position, (obj.tag == "ENEMY" ? false : true));
                        if (tmpsnd != null)
                        {
                            arrivalSound.sound = tmpsnd.audio;
                        }
                    }
                    else if (obj.GetComponent<FieldObject>())
                    {
                        var field = obj.GetComponent<FieldObject>();
                        var tmpsnd = SoundManager.instance.PlaySound(arrivalSound.name, transform.position, (field.lastPushChar is EnemyCharacter) ? false : true);
                        if (tmpsnd != null)
                        {
                            arrivalSound.sound = tmpsnd.audio;
                        }
                    }
                }
            }
        }
    }
}
