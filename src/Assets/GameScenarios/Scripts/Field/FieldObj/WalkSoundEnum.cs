/// <summary>
/// Surface kinds for footstep sounds. NONE comes first, so a default value of 0 means no surface.
/// </summary>
public enum WalkSoundEnum
{
    NONE,
    GROUND,
    GRASS,
    WOOD,
    CEMENT,
    IRON,
    SNOW,
    WATER,
    ICE
}
