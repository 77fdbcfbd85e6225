/*
 * Runs a target-shooting minigame. Start waits until the cached "Mayo" character stands exactly on
 * matoShooterTR, takes over control and the camera, shows the shooter, then plays rounds forever.
 * Each round launches the configured number of distinct easy, then middle, then hard patterns,
 * starts every target inside them moving and adds their positive scores to TotalScore. Projectiles
 * report hits through the static instance and AddScore, which redraws a three-digit board. Between
 * rounds InitGage clears projectiles, resets targets and pattern flags, and zeroes both scores.
 */
using UnityEngine;

public class ShootMiniGameManager : MonoBehaviour
{
    /// <summary>
    /// Points earned from hits in the current round, shown on ScoreBoard.
    /// </summary>
    private int obtainedScore;
    /// <summary>
    /// Highest score possible this round: the sum of the positive base scores of the targets
    /// launched so far, without bonus.
    /// </summary>
    private int TotalScore;

    public Transform camTR;

    /// <summary>
    /// Their x positions are the end points of target movement; rightTR also picks a target's
    /// direction in its Reset.
    /// </summary>
    public Transform leftTR;
    public Transform rightTR;

    /// <summary>
    /// Row heights; a target whose y equals one exactly gets that row's score and speed in its
    /// Reset.
    /// </summary>
    public Transform p1;
    public Transform p2;
    public Transform p3;
    public Transform p4;

    public Transform matoShooterTR;

    public ShootMiniGame_Shooter shooter;

    [SerializeField]
    public System.Collections.Generic.List<ShootMiniGamePattern> easyPatterns;
    [SerializeField]
    public System.Collections.Generic.List<ShootMiniGamePattern> middlePatterns;
    [SerializeField]
    public System.Collections.Generic.List<ShootMiniGamePattern> hardPatterns;

    /// <summary>
    /// Distinct patterns per tier in each round. Each should be no larger than its list's Count,
    /// because the picking loop only ends after finding that many unused patterns.
    /// </summary>
    public int easyPatternCnt;
    public int middlePatternCnt;
    public int hardPatternCnt;

    /// <summary>
    /// Index 0 shows ones, 1 tens, 2 hundreds; number is indexed by a digit, so it needs ten
    /// sprites.
    /// </summary>
    public SpriteRenderer[] ScoreBoard;
    public Sprite[] number;

    private bool isPlayingShootingGame;

    /// <summary>
    /// 0이 최고점 4가 최악
    /// </summary>
    [Tooltip("0이 최고점 4가 최악")]
    public InteractionObject[] ShootingGameResultEvt;

    /// <summary>
    /// The first enabled manager becomes the instance and later copies destroy their GameObject.
    /// </summary>
    public static ShootMiniGameManager instance;
    void OnEnable()
    {
        if (instance && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Example: a total of 137 shows 1, 3, 7 on boards 2, 1, 0; 1137 shows the same, since only the
    /// last three digits fit.
    /// </summary>
    public void AddScore(int _score)
    {
        obtainedScore += _score;

        ScoreBoard[2].sprite = number[(obtainedScore / 100) % 10];
        ScoreBoard[1].sprite = number[(obtainedScore / 10) % 10];
        ScoreBoard[0].sprite = number[obtainedScore % 10];
    }

    public bool GetisPlayingShootingGame()
    {
        return isPlayingShootingGame;
    }

    System.Collections.IEnumerator Start()
    {
        shooter.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);

        CharacterObject mayo = GameManager.instance.CharacterCache["Mayo"];

        // Uses exact Vector3 equality, so the character must land precisely on matoShooterTR.
        yield return new WaitUntil(() => mayo.transform.position == matoShooterTR.position);
        GameManager.instance.CRTLBlockCallerCodeList.Add(this.GetHashCode());
        CameraManager.instance.SetCamTarget(camTR.gameObject, false);
        foreach (var _p in PlayControllManager.instance.GetAllPlayer())
        {
            _p.Init();
            _p.TurnToDirection(Vector3.up);
        }
        mayo.mySpriteRenderer.enabled = false;

        shooter.gameObject.SetActive(true);
        isPlayingShootingGame = true;

        StartCoroutine(shooter.ShootCor());

        // Each pass is one round; the loop has no exit.
        while (true)
        {
            isPlayingShootingGame = true;
            int patternIndex = 0;

            yield return new WaitForSeconds(3f);
            for (int i = 0; i < easyPatternCnt; ++i)
            {
                // A draw that hits a used pattern undoes the increment, so the iteration repeats
                // until an unused one is found.
                patternIndex = Random.Range(0, easyPatterns.Count);
               
                if (easyPatterns[patternIndex].isUsed)
                {
                    i -= 1;
                }
                else
                {
                    Debug.Log($"Pattern {patternIndex} !!!!");
                    easyPatterns[patternIndex].isUsed = true;
                    // With even odds, the easy pattern is moved to (-1, 1, 1) before its targets
                    // start; otherwise it stays where it is.
                    if (Random.Range(0, 2) == 0)
                    {
                        easyPatterns[patternIndex].patterObj.transform.position = new Vector3(-1f, 1f, 1f);
                    }
                    foreach (var _t in easyPatterns[patternIndex].patterObj.GetComponentsInChildren<ShootMiniGame_Target>())
                    {
                        if (_t.score > 0)
                        {
                            TotalScore += _t.score;
                        }
                        _t.Move();
                    }
                    // The next pattern starts after delayTime, whether or not this pattern's
                    // targets have finished moving.
                    yield return new WaitForSeconds(easyPatterns[patternIndex].delayTime);
                }
            }

            // Middle and hard patterns keep the same picking rule but are never relocated.
            for (int i = 0; i < middlePatternCnt; ++i)
            {
                patternIndex = Random.Range(0, middlePatterns.Count);
                if (middlePatterns[patternIndex].isUsed)
                {
                    i -= 1;
                }
                else
                {
                    Debug.Log($"Pattern {patternIndex} !!!!");
                    middlePatterns[patternIndex].isUsed = true;
                    foreach (var _t in middlePatterns[patternIndex].patterObj.GetComponentsInChildren<ShootMiniGame_Target>())
                    {
                        if (_t.score > 0)
                        {
                            TotalScore += _t.score;
                        }
                        _t.Move();
                    }
                    yield return new WaitForSeconds(middlePatterns[patternIndex].delayTime);
                }
            }
            for (int i = 0; i < hardPatternCnt; ++i)
            {
                patternIndex = Random.Range(0, hardPatterns.Count);
                if (hardPatterns[patternIndex].isUsed)
                {
                    i -= 1;
                }
                else
                {
                    Debug.Log($"Pattern {patternIndex} !!!!");
                    hardPatterns[patternIndex].isUsed = true;
                    foreach (var _t in hardPatterns[patternIndex].patterObj.GetComponentsInChildren<ShootMiniGame_Target>())
                    {
                        if (_t.score > 0)
                        {
                            TotalScore += _t.score;
                        }
                        _t.Move();
                    }
                    yield return new WaitForSeconds(hardPatterns[patternIndex].delayTime);
                }
            }

            Debug.Log($"Total Score : {TotalScore}");
            Debug.Log($"Obtained Score : {obtainedScore}");

            // Reset happens only after the hard tier; a fixed step passes before the next round's
            // 3-second wait.
            InitGage();
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Resets the board between rounds. Clearing isHitTarget first makes DestroyThisGameObject
    /// remove projectiles stuck in targets too; InitTarget stops targets and re-enables them, and
    /// the used flags free every pattern for the next round.
    /// </summary>
    void InitGage()
    {
        foreach (var _p in FindObjectsOfType<ShootMiniGame_Projectile>())
        {
            _p.isHitTarget = false;
            _p.DestroyThisGameObject();
        }
        foreach (var _p in FindObjectsOfType<ShootMiniGame_Target>())
        {
            _p.InitTarget();
        }
        for(int i = 0; i < easyPatterns.Count; ++i)
        {
            easyPatterns[i].isUsed = false;
        }
        for (int i = 0; i < middlePatterns.Count; ++i)
        {
            middlePatterns[i].isUsed = false;
        }
        for (int i = 0; i < hardPatterns.Count; ++i)
        {
            hardPatterns[i].isUsed = false;
        }
        TotalScore = 0;
        obtainedScore = 0;
        // Redraws the board as 000.
        AddScore(0);
    }
}
