/*
 * Runs a boss stage on a beat grid. Start holds the camera on this object, works out seconds per
 * beat, counts the beats in the music clip, starts the music at startBeat and skips pattern
 * entries that are already past. Update then moves t forward one beat each time playback passes t
 * * beatTime. On each beat it activates the next PlayBossPatterns object and deactivates the next
 * StopBossPatterns object whose Beat equals t. Each index only moves forward on an exact match, so
 * both lists must be sorted by strictly increasing Beat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BossPattern
{
    public int Beat;
    public GameObject PatternObj;
}

public class BossStageSetting : MonoBehaviour
{
    public AudioSource audioSource;
    public List<BossPattern> PlayBossPatterns;
    public List<BossPattern> StopBossPatterns;

    [Space(10)]
    public int indexS = 0;
    public int indexE = 0;
    bool isEnd;

    public int t = -1;

    public float bpm;
    [HideInInspector]
    public float beatTime;
    public int C;


    public int beatCount;

    public string musicName;
    public int startBeat;
    public int stopIndex;
    IEnumerator Start()
    {
        yield return null;
        PlayControllManager.instance.isHoldCamByDungeron = true;
        CameraManager.instance.SetCamTarget(gameObject, false);
        SoundManager sm = FindObjectOfType<SoundManager>();

        // bpm is a float, so this is real division: 120 bpm gives 0.5 s per beat, and a 90 s clip
        // then gives beatCount 180.
        beatTime = 60 / bpm;

        if (sm.musicDictionary.ContainsKey(musicName))
        {
            beatCount = (int)(sm.musicDictionary[musicName].audioClip.length / beatTime);
        }

        yield return null;

        audioSource = SoundManager.instance.PlayMusic(musicName, 0);
        // startBeat 8 at 0.5 s per beat seeks to 4 s and sets t to 7. The first Update check (7 *
        // 0.5 = 3.5) passes at once and moves t to 8.
        audioSource.time = startBeat * beatTime;

        t = startBeat - 1;

        // Counts the entries with Beat <= t. An entry on exactly startBeat is left for Update to
        // fire.
        foreach (var PlayPattern in PlayBossPatterns)
        {
            if (PlayPattern.Beat > t)
                break;

            indexS++;
        }

        foreach (var StopPattern in StopBossPatterns)
        {
            if (StopPattern.Beat > t)
                break;

            indexE++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isEnd || audioSource == null)
            return;

        if (audioSource.isPlaying)
        {
            // At most one beat is handled per frame, so a long frame catches up over the following
            // frames.
            if (audioSource.time >= t * beatTime)
            {
                t++;
                // Integer division groups beats in tens; beat 25 gives 2.
                C = t / 10;

                if (indexS < PlayBossPatterns.Count && PlayBossPatterns[indexS].Beat == t)
                {
                    PlayBossPatterns[indexS].PatternObj.SetActive(true);
                    indexS++;
                }

                if (indexE < StopBossPatterns.Count && StopBossPatterns[indexE].Beat == t)
                {
                    StopBossPatterns[indexE].PatternObj.SetActive(false);
                    indexE++;
                }

                if (t >= beatCount)
                {
                    isEnd = true;
                    t = -1;
                }

                // When t reaches stopIndex, logs an error and pauses the editor.
                if(stopIndex == t)
                {
                    Debug.LogError("!!!!!!!!!!!!!!!!!");
                    Debug.Break();
                }
            }
        }
    }

    void LateUpdate()
    {
    }
}
