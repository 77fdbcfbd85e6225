/*
 * Declares seven item kinds, numbered from zero in the order listed.
 */
using UnityEngine;

public enum ItemType
{
    Basic,
    Box,
    Door,
    Stair,
    MainRailTower,
    Vent,
    VentOut,
}
