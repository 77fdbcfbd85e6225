/// <summary>
/// Six named values; SUCCESS comes first, so it is the enum's default, zero.
/// </summary>
public enum MoveError
{
    SUCCESS,
    FAR,
    BLOCK,
    DONTUSE,
    DEFFENTHEIGHT,
    NOPATH
}
