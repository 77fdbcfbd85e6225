using UnityEngine;

/// <summary>
/// System messages of field. *Do not change this enum order(It's affect relativity game data).*
/// </summary>
public enum SystemMessages
{
    FIRSTMOVE,
    ABUTTON,
    BBUTTON,
    XBUTTON,
    YBUTTON,
    SELECTANSER,
    CHARACHANGE,
    RUNSFT,
    TOGETHER,
    SEPARATE,
    TABFORMANUAL,
    /// <summary>
    /// New messages go after HALLWAYTUTO so existing values keep their numbers.
    /// </summary>
    HALLWAYTUTO
}
