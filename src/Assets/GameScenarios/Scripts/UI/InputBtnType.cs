/*
 * Names two button states, down as 1 and up as 2, so the default value 0 matches neither.
 */
using UnityEngine;
using UnityEngine.UI;

public enum InputBtnType
{
    down = 1, up = 2
}
