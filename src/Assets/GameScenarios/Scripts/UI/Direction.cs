/*
 * Each Direction is a distinct power of two, so values combine as bit masks, for example left |
 * down = 5.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public enum Direction
{
    left = 1,
    right = 2,
    down = 4,
    up = 8
}
