/*
 * Declares four movement directions, numbered zero to three in listed order.
 */
using UnityEngine;

public enum MoveDirect
{
    left, right, up, down
}
