/*
 * Declares four balloon corner positions and eight balloon styles, each numbered from zero.
 */
using UnityEngine;

public enum BalloonPosType
{
    leftup,
    rightup,
    leftdown,
    rightdown
}

public enum BalloonType
{
    Basic,
    BasicLong,
    Shout,
    ShoutLong,
    Tele,
    TeleLong,
    Think,
    ThinkLong
}
