/*
 * Starts UIManager's EndNext or EndPrev coroutine, running it on this object.
 */
using UnityEngine;

public class NoteAnimationFun : MonoBehaviour
{
    public void EndNext()
    {
        StartCoroutine(UIManager.instance.EndNext());
    }
    public void EndPrev()
    {
        StartCoroutine(UIManager.instance.EndPrev());
    }
}
