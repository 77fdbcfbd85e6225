/*
 * Copies the character sprite's sorting order onto its silhouette every frame, keeping both drawn
 * at the same depth.
 */
using UnityEngine;

public class CharacterOfSilhouette : MonoBehaviour
{
    public SpriteRenderer mySpriteRenderer;
    public SpriteRenderer mySilhouetteSpriteRenderer;
    void Update()
    {
        mySilhouetteSpriteRenderer.sortingOrder = mySpriteRenderer.sortingOrder;
    }
}
