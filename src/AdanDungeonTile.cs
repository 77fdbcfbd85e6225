/*
 * Works as a pressure plate. Each frame it linecasts one unit along z onto its own position and
 * counts as pressed while a Player- or FO-tagged collider sits on it, swapping the sprite and
 * playing a sound only when it becomes pressed. The door can set isDoorOpen, after which the tile
 * keeps the pressed sprite and disables itself.
 */
using UnityEngine;

public class AdanDungeonTile : MonoBehaviour
{
    private RaycastHit[] hits;
    private LayerMask layerMask;
    [HideInInspector] public bool isPress;
    [HideInInspector] public bool isDoorOpen;

    public SpriteRenderer spriteRenderer;
    public Sprite sprite1;
    public Sprite sprite2;
    void Start()
    {
        hits = new RaycastHit[4];
        layerMask = layerMask + (1 << LayerMask.NameToLayer("PlayerBlock"));
        layerMask = layerMask + (1 << LayerMask.NameToLayer("Default"));

        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if(isDoorOpen)
        {
            spriteRenderer.sprite = sprite2;
            enabled = false;
            return;
        }
        RaycastHit hit;

        Physics.Linecast(transform.position + Vector3.forward,transform.position,out hit ,layerMask);
        Debug.DrawLine(transform.position + Vector3.forward,transform.position,Color.cyan,1);

        if(hit.collider) 
        {
            if(hit.collider.tag == "Player" || hit.collider.tag == "FO")
            {
                // Unity's Vector3 equality allows only a tiny tolerance, so an object still
                // sliding between cells does not press the tile.
                if(hit.collider.transform.position == transform.position)
                {
                    if(!isPress)
                    {
                        spriteRenderer.sprite = sprite2;

                        isPress = true;
                        SoundManager.instance.PlaySound("SFX-SwitchOn",transform.position );
                    }
                    return;
                }
            }
        }

        // The sprite is reset only when the tile leaves the pressed state, not on every idle
        // frame.
        if(isPress)
        {
            spriteRenderer.sprite = sprite1;
        }

        isPress = false; 

    }
}
