/*
 * Picks footstep sounds from the scene's SoundTileInfo objects, collected once in Start. WalkSound
 * rounds the position to a whole-number cell, asks each tile for a priority, keeps the lowest
 * non-negative one (the first tile wins ties, values from int.MaxValue - 1 up never win), and
 * plays that tile's walkSound through SoundManager, returning null when no tile matches.
 */
using UnityEngine;

public class PlayerWalkSoundManager : MonoBehaviour
{
    public Vector3Int vecInt;
    public SoundTileInfo[] soundTiles;

    void Start()
    {
        soundTiles = FindObjectsOfType<SoundTileInfo>();
    }

    private SoundInfo soundInfo;
    public SoundInfo WalkSound(Vector3 pos, CharacterObject target, int step)
    {

        SoundTileInfo targetInfo= null;

        Vector3Int tilePos = new Vector3Int(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));

        int bestPriority = int.MaxValue - 1;

        foreach (SoundTileInfo info in soundTiles)
        {
            int priority = info.CheckSoundTile(tilePos);
            if(priority >= 0)
            {
                if (priority < bestPriority)
                {
                    bestPriority = priority;
                    targetInfo = info;
                }
            }
        }

        if (targetInfo != null)
        {
            Debug.Log(targetInfo.walkSound);
            return SoundManager.instance.PlayWalkSound(targetInfo.walkSound, pos, step);
        }

        return null;
    }

}
