/*
 * Serializable pattern entry with its object, delay time and used flag.
 */
using UnityEngine;

[System.Serializable]
public class ShootMiniGamePattern
{
    public bool isUsed;
    public float delayTime;
    public GameObject patterObj;
}
