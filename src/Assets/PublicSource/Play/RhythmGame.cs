/*
 * Fires beat-timed animation triggers while a music track plays. RhythmGame gets seconds per beat
 * from bpm and copies saved beat timings from ES3 into its BombBeat list. It then starts the music
 * through SoundManager. Each frame it moves the beat counter t from the audio time and raises the
 * static BaetFuncEvent with the beat index. Each BombBeat handles that event and plays its "Bomb"
 * trigger on listed beats. StartRhytmeStage must succeed and isWait must be false before any beat
 * fires.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class BombBeat {
   public GameObject target;
   private Animator animator;
   [SerializeField]private int currentIndex = 0;

    public List<int> GetTiming() { return timing; }

    public List<int> timing = new List<int>();
    
    /// <summary>
    /// Every instance subscribes here, including the copies ES3 builds while loading, which is why
    /// Load unsubscribes those copies.
    /// </summary>
    public BombBeat() {
        RhythmGame.BaetFuncEvent += CheckBeat;
    }

    ~BombBeat() {
        RhythmGame.BaetFuncEvent -= CheckBeat;
    }

    /// <summary>
    /// Must run before Bomb can fire; with no target the animator stays null and Bomb does nothing.
    /// </summary>
    public void Init() {
        if(target) {
            animator = target.GetComponent<Animator>();
        }
    }

   /// <summary>
   /// _time is a beat index; with duplicate entries IndexOf takes the first match.
   /// </summary>
   public bool CheckBeat(int _time) {
        if(timing.Contains(_time)) {
            currentIndex = timing.IndexOf(_time);
            Bomb();
            return true;
        }
        return false;
   }

   public void Bomb() {
        if(animator) {
            Debug.Log("!");
            animator.SetTrigger("Bomb");
        }
   }
}


public class RhythmGame : MonoBehaviour
{
    public string saveLoadName;
    public string musicName;
    public int bpm;
    [HideInInspector]public float beatTime = 0;
    [HideInInspector]public float zeroTime = -1;


    /// <summary> 
    /// int : 현재 Beat의 시간
    /// return : CheckBeat true 아닌 경우 false임
    /// </summary>
    public delegate bool BaetFunc(int _time);

    /// <summary>
    /// Bomb 같은 비트에서 반응해야 할 것들 등록할 것
    /// ex) BaetFuncEvent += RythmeGame.CheckBeat(time int)
    /// </summary>
    public static event BaetFunc BaetFuncEvent;
    

    public AudioSource audioSource;
    /// <summary>
    /// Index of the last fired beat; -1 means none yet, so beat 0 comes next.
    /// </summary>
    public int t = -1;
    public bool isWait = true;
    private bool isStartStage = false;
    [SerializeField] public List<BombBeat> BombBeats;
    [SerializeField] private float prev = 0, total = 0;
    public int beatCount = 0;
    public bool GetStageStared() { return isStartStage; }

    

    //Load
    public void Load() {
        SoundManager soundManager = FindObjectOfType<SoundManager>();
        // At 120 bpm beatTime is 0.5 s, so a 90 s clip gives beatCount 180.
        beatTime = 60f / bpm;
        // When musicName is not in the dictionary, Load returns before touching any timings.
        if(soundManager.musicDictionary.ContainsKey(musicName)) {
            beatCount = (int)(soundManager.musicDictionary[musicName].audioClip.length / this.beatTime);
        }
        else return;
        if(ES3.KeyExists(saveLoadName)) {
            List<BombBeat> list = ES3.Load<List<BombBeat>>(saveLoadName);
            int index = 0;
            foreach (var bomb in BombBeats)
            {
                bomb.timing.Clear();
            }
            foreach (var item in list)
            {
                item.timing.Sort();
                BaetFuncEvent -= item.CheckBeat; // 불러온 것은 타이밍만 옮긴다
            }
            // Loaded lists are copied by position; extra loaded entries are dropped, slots with no
            // entry stay empty after the clear above, and beats at or past beatCount are skipped.
            foreach (var item in list)
            {
                if(BombBeats.Count <= index) break;
                foreach (var timing in item.timing)
                {
                    if(timing < beatCount) {
                        BombBeats[index].timing.Add(timing);
                    }
                }
                index++;
            } 
        }
    }




    // Start is called before the first frame update
    void Start()
    {
        beatTime = 60f / bpm;
    }

    public void StartRhytmeStage() {
        // A second call after a successful start does nothing; if PlayMusic fails, isStartStage
        // stays false, so Update idles and a later call can retry.
        if(isStartStage) return;
        Load();
        foreach (var bomb in BombBeats)
        {
            bomb.Init();
        }
        SoundManager.instance.StopNoFadeOut();
        audioSource = SoundManager.instance.PlayMusic(musicName, 1);
        if(audioSource) {
            audioSource = SoundManager.instance.CurrentMusic.AudioSource;
            beatCount = (int)(audioSource.clip.length / beatTime);
            isStartStage = true;
        }else {
            Debug.LogError("Error Rhytme Music");
        }
    }


    // Update is called once per frame
    void Update()
    {
        if(isWait) return;
        if(isStartStage) {
            if(audioSource.time < t *beatTime) t = -1; // 곡이 처음으로 되감겼다
            if(audioSource.isPlaying)
            if(audioSource.time >= (t+1) *beatTime) {
                // 한 박자보다 긴 프레임이면 지나간 박자는 건너뛴다 (곡 끝의 남은 박자에서는 되감길 때까지 기다린다)
                if((int)(audioSource.time / beatTime) < beatCount) t = Mathf.Max(t, (int)(audioSource.time / beatTime) - 1);
                // At most one beat fires per frame. With beatTime 0.5, t 3 and time 2.7: catch-up
                // sets t to 4, 2.7 - 2.5 = 0.2 is under a beat, so t becomes 5 and beat 5 is sent.
                if(audioSource.time - (t+1) *beatTime < beatTime) {
                    t++;
                    if(Time.fixedTime != 0) {
                        BaetFuncEvent(t);
                    }
                    // Past the last beat t restarts at -1, so the next pass starts at beat 0.
                    if(t >= beatCount) {
                        t = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The event is static and outlives this component, so each BombBeat handler is removed here.
    /// </summary>
    void OnDestroy() {
        foreach (var bomb in BombBeats) BaetFuncEvent -= bomb.CheckBeat;
    }
}
