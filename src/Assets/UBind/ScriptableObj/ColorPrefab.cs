/*
 * Serializable pairing of a color with a prefab, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ColorPrefab
{
    public Color color;
    public GameObject prefab;
}
