/*
 * Shows speech balloons next to characters and types dialogue into them. Each of the four corner
 * BallonObjs finds its UI parts in Awake. Talk, run as a coroutine, picks one by BalloonPosType
 * and the target's matching marker child, stores it in currentBallonObj, opens it and walks the
 * dialogue split on '@'. BREAK segments start a new page, AUTO segments pause, and other segments
 * are revealed one character per step by hiding the rest inside transparent rich-text color tags.
 * A waiting talk ends on Submit or A Button; otherwise EraseLetters closes the balloon after
 * waitTime, and isTalk stays true until the balloon is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BallonObjs
{
    public GameObject obj;
    [HideInInspector]
    public Animator ani;
    [HideInInspector]
    public Text NameText;
    [HideInInspector]
    public Text DialogueText;
    [HideInInspector]
    public Image onePixel;
    [HideInInspector]
    public RectTransform rect;
    [HideInInspector]
    public Image DownFrame;
    [HideInInspector]
    public Image UpFrame;
    [HideInInspector]
    public Button nextButton;
    [HideInInspector]
    public Button[] selectionButton;

    /// <summary>
    /// Finds parts by their order under obj, obj itself included: the first Text is the name and
    /// the second the dialogue, the first Image is the one whose RectTransform Talk resizes, then
    /// come the down and up frames. selectionButton holds every Button, nextButton among them. The
    /// method ends by hiding the balloon.
    /// </summary>
    public void Set()
    {
        ani = obj.GetComponent<Animator>();
        NameText = obj.GetComponentsInChildren<Text>()[0];
        DialogueText = obj.GetComponentsInChildren<Text>()[1];
        nextButton = obj.GetComponentInChildren<Button>();
        onePixel = obj.GetComponentsInChildren< Image>()[0];
        rect = onePixel.GetComponent<RectTransform>();
        DownFrame = obj.GetComponentsInChildren<Image>()[1];
        UpFrame = obj.GetComponentsInChildren<Image>()[2];
        selectionButton = obj.GetComponentsInChildren<Button>();
        obj.SetActive(false);
    }
}
public class DialogueBallon : MonoBehaviour
{
    #region variable

    /// <summary>
    /// Divides Talk's speed into the per-letter delay, so a speed of 0.12 gives 0.05 seconds per
    /// character.
    /// </summary>
    public float speedTempo = 2.4f;
    public BallonObjs RightUpBallon;
    public BallonObjs LeftUpBallon;
    public BallonObjs RightDownBallon;
    public BallonObjs LeftDownBallon;

    public BallonObjs currentBallonObj;

    [SerializeField] private Sprite bdFrame;
    [SerializeField] private Sprite buFrame;
    [SerializeField] private Sprite tdFrame;
    [SerializeField] private Sprite tuFrame;
    [SerializeField] private Sprite sdFrame;
    [SerializeField] private Sprite suFrame;
    [SerializeField] private Sprite cdFrame;
    [SerializeField] private Sprite cuFrame;

    [HideInInspector]
    public bool isTalk;

    #endregion

    #region function

    protected void Awake()
    {
        RightUpBallon.Set();
        LeftUpBallon.Set();
        RightDownBallon.Set();
        LeftDownBallon.Set();
    }
    private void OnDestroy()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// isWait makes page breaks and the end wait for a button press; otherwise pages pause on a
    /// timer and the balloon closes waitTime seconds after the last letter.
    /// </summary>
    public IEnumerator Talk(string _dialogue, GameObject targetObj, bool isWait , float waitTime, BalloonPosType balloonPosType, float speed)
    {
        yield return new WaitForSeconds(0.125f);
        isTalk = true;

        Transform ballonPos = null;
        // Built once and reused for every letter.
        var letterDelay = new WaitForSeconds(speed / speedTempo);

        string effectType = "";
        // Targets missing from CharacterCache get an empty voice type and keep whatever name text
        // the balloon already shows.
        if (GameManager.instance.CharacterCache.ContainsKey(targetObj.name))
        {
            effectType =  GameManager.instance.CharacterCache[targetObj.name].GetVoiceType();
        }

        // Scans the target and its children; the last marker matching the requested corner wins.
        Transform[] poss = targetObj.GetComponentsInChildren<Transform>();
        foreach (Transform p in poss)
        {
            if (balloonPosType == BalloonPosType.leftup && p.gameObject.name == "BalloonLeftUp")
            {
                ballonPos = p;
                currentBallonObj = LeftUpBallon;
            }
            else if (balloonPosType == BalloonPosType.rightup && p.gameObject.name == "BalloonRightUp")
            {
                ballonPos = p;
                currentBallonObj = RightUpBallon;
            }
            else if (balloonPosType == BalloonPosType.leftdown && p.gameObject.name == "BalloonLeftDown")
            {
                ballonPos = p;
                currentBallonObj = LeftDownBallon;
            }
            else if (balloonPosType == BalloonPosType.rightdown && p.gameObject.name == "BalloonRightDown")
            {
                ballonPos = p;
                currentBallonObj = RightDownBallon;
            }
        }
        // Without a matching marker, the right-up balloon sits on the target's own position.
        if (ballonPos == null)
        {
            ballonPos = targetObj.transform;
            currentBallonObj = RightUpBallon;
        }

        currentBallonObj.obj.SetActive(true);
        currentBallonObj.obj.transform.position = ballonPos.position;

        currentBallonObj.nextButton.gameObject.SetActive(false);
        currentBallonObj.DialogueText.text = "";

        currentBallonObj.ani.SetBool("Open", true);
        // Gives the open animation time before any text appears.
        yield return new WaitForSeconds(0.3f);

        currentBallonObj.onePixel.transform.localScale = new Vector3(1, 1, 1);
        // 92 is the one-line height; each automatic line break further down adds 40.
        currentBallonObj.rect.sizeDelta = new Vector2(currentBallonObj.rect.sizeDelta.x, 92);
        // 'Hi@BREAK@Bye' yields the segments Hi, BREAK and Bye.
        string[] letters = _dialogue.Split('@');
        if (targetObj && GameManager.instance.CharacterCache.ContainsKey(targetObj.name))
        {
            currentBallonObj.NameText.text = GameManager.instance.CharacterCache[targetObj.name].GetName();
        }
        bool isStart = true;
        int more = 1;
        for (int i = 0; i < letters.Length; i++)
        {
            // An empty segment ends the dialogue, so 'a@@b' never shows b, and a trailing '@'
            // simply ends it.
            if (letters[i].Length == 0)
                break;
            else if (letters[i] == "BREAK")
            {
                // Page break: wait for Submit or A Button while no UI is open, or 0.5 s outside
                // DVL mode, then clear the text. Reset fires only once an automatic line break has
                // grown the balloon.
                if (isWait)
                {
                    currentBallonObj.nextButton.gameObject.SetActive(true);
                    yield return new WaitUntil(() => (Input.GetButtonDown("Submit") || Input.GetButtonDown("A Button")) && !GameManager.instance.isOpenUI);

                }
                else
                {

                    if (!GameManager.instance.GetDVLMode())
                    {
                        yield return new WaitForSeconds(0.5f);
                    }


                }

                if (isWait)
                    currentBallonObj.nextButton.gameObject.SetActive(false);

                currentBallonObj.DialogueText.text = "";

                if (!isStart)
                    currentBallonObj.ani.SetTrigger("Reset");



                if (!GameManager.instance.GetDVLMode())
                {
                    yield return new WaitForSeconds(0.5f);
                }



            }
            else if (letters[i].Contains("AUTO"))
            {
                // 'AUTO:1.5' pauses 1.5 seconds; any segment containing AUTO without exactly one
                // parsable value after a colon pauses 0.5 seconds. DVL mode skips both.
                string[] auto = letters[i].Split(':');
                float autoTime = 0.5f;

                if (auto.Length == 2 && float.TryParse(auto[1], out autoTime))
                {
                    if (!GameManager.instance.GetDVLMode())
                    {
                        yield return new WaitForSeconds(autoTime);
                    }
                        



                }
                else
                {
                    if (!GameManager.instance.GetDVLMode())
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                        
                }
            }
            else {
                // Segments are non-empty here, so index 0 exists; a leading newline is dropped so
                // the page doesn't start blank.
                if (letters[i][0] == '\n')
                {
                    letters[i] = letters[i].Remove(0, 1);
                }

                // Finds the first '<' and the first '</'; with no '<' the segment is treated as
                // plain text.
                int tagstart = letters[i].IndexOf("<", 0);
                int tagFirstEnd = letters[i].IndexOf("</", 0);

                bool notag = (tagstart == -1);
                int tagCnt = 0;
                // One voice sound opens the segment, and another plays for each non-space
                // character.
                SoundManager.instance.PlayVoiceSound(effectType, targetObj.transform.position);

                for (int j = 0; j < letters[i].Length; j++)
                {
                    if (letters[i][j] != ' ')
                        SoundManager.instance.PlayVoiceSound(effectType, targetObj.transform.position);

                    if (notag)
                    {
                        // Everything after character j goes inside a transparent color tag, so
                        // 'Hello' at j=1 becomes He<color=#00000000>llo</color>. Only He shows,
                        // while the hidden letters keep their place and the line doesn't reflow.
                        currentBallonObj.DialogueText.text = letters[i].Insert(j + 1, "<color=#00000000>") + "</color>";

                    }
                    else
                    {

                        bool NoTagInside = false;
                        // On reaching the first closing tag, tagFirstEnd moves to the next '</'
                        // and j skips past tagCnt '>' characters; if one is missing, the whole
                        // segment is shown as is.
                        if (j == tagFirstEnd)
                        {
                            tagFirstEnd = letters[i].IndexOf("</", j + 1);
                            for (int k = 0; k < tagCnt; k++)
                            {
                                int tagLastIndex = letters[i].IndexOf(">", j);
                                if (tagLastIndex < 0)
                                {
                                    NoTagInside = true;
                                    break;
                                }
                                j = tagLastIndex + 1;
                            }
                        }
                        


                        if (!NoTagInside && j < letters[i].Length && tagFirstEnd != -1)
                        {
                            // At an opening tag, counts opening tags until the next '<' starts a
                            // closing one and puts j on the first letter inside. For
                            // '<b><i>x</i></b>' at j=0, tagstart 3 and tagFirstEnd 7 differ, so j
                            // becomes 3 and tagCnt 2; then both are 7, and j ends at 6, on x.
                            if (letters[i][j] == '<')
                            {
                                tagCnt = 1;

                                Debug.Log("tagCnt1 : " + tagCnt + "// " + j + letters[i][j].ToString() + letters[i][j + 1].ToString() + letters[i][j + 2].ToString() + letters[i][j + 3].ToString());

                                tagstart = letters[i].IndexOf("<", j + 1);
                                tagFirstEnd = letters[i].IndexOf("</", j + 1);
                                while (tagstart != tagFirstEnd)
                                {
                                    j = letters[i].IndexOf(">", j) + 1;

                                    tagCnt++;
                                    Debug.Log("new tag");
                                    tagstart = letters[i].IndexOf("<", j + 1);
                                    tagFirstEnd = letters[i].IndexOf("</", j + 1);
                                }

                                j = letters[i].IndexOf(">", j) + 1;

                            }
                            Debug.Log("tagCnt2 : " + tagCnt);

                            // Hides the text from j up to the first closing tag, shifting that
                            // index by the length of the inserted opening tag.
                            string inputText = letters[i].Insert(j, "<color=#00000000>").Insert(tagFirstEnd + "<color=#00000000>".Length, "</color>");
                            int _tagFirstEnd = tagFirstEnd;

                            // Steps through tagCnt+1 closing-tag starts to the '>' of the last
                            // one, then wraps everything after it in a second color tag, so text
                            // past the tagged run stays hidden too.
                            for (int k = 0; k <= tagCnt; k++)
                            {
                                _tagFirstEnd = inputText.IndexOf("</", _tagFirstEnd + 1);
                                Debug.Log("Find </ " + _tagFirstEnd + inputText[_tagFirstEnd].ToString() + inputText[_tagFirstEnd + 1].ToString() + inputText[_tagFirstEnd + 1 + 1].ToString());
                            }

                            _tagFirstEnd = inputText.IndexOf(">", _tagFirstEnd);

                            Debug.Log("뒤에 더 있는 경우 .." + _tagFirstEnd);
                            currentBallonObj.DialogueText.text = inputText.Insert(_tagFirstEnd + 1, "<color=#22000000>") + "</color>";

                        }
                        else if (!NoTagInside && j < letters[i].Length)
                        {
                            // 마지막 닫는 태그 뒤의 글자는 태그 없는 줄처럼 출력
                            currentBallonObj.DialogueText.text = letters[i].Insert(j + 1, "<color=#00000000>") + "</color>";
                        }
                        else
                        {
                            currentBallonObj.DialogueText.text = letters[i];
                        }

                    }

                    //자동개행
                    if (j != letters[i].Length-1 && j < letters[i].Length && letters[i][j] == '\n')
                    {
                        // A revealed newline that isn't the segment's last character grows the
                        // balloon. more starts at 1, so the first newline sets the height to
                        // 92+40*2=172 and the next to 212. It also lets later page breaks fire
                        // Reset.
                        isStart = false;
                        if (!GameManager.instance.GetDVLMode())
                        {
                            currentBallonObj.ani.SetTrigger("More");
                            yield return new WaitForSeconds(0.2f);
                        }
                        else
                        {
                            currentBallonObj.ani.SetTrigger("More");
                        }
                            
                        
                        currentBallonObj.rect.sizeDelta = new Vector2(currentBallonObj.rect.sizeDelta.x, 92 + 40 * ++more);
                    }
                        

                    // In DVL mode the whole segment appears without per-letter delays.
                    if (!GameManager.instance.GetDVLMode())
                        yield return letterDelay;


                }
            }
            
        }

        currentBallonObj.ani.SetBool("Open", false);


        if (isWait)
        {
            currentBallonObj.nextButton.gameObject.SetActive(true);
            yield return new WaitUntil(() => (Input.GetButtonDown("Submit") || Input.GetButtonDown("A Button")) && !GameManager.instance.isOpenUI);

            currentBallonObj.DialogueText.text = "";
            currentBallonObj.nextButton.gameObject.SetActive(false);
            currentBallonObj.ani.SetTrigger("Close");
            yield return new WaitForSeconds(0.2f);
            isTalk = false;
            currentBallonObj.obj.SetActive(false);
        }
        else
        {
            Debug.Log("WIIII"+waitTime);
            // Started on this component, so Talk ends here and a caller yielding on it resumes
            // while the balloon is still up; isTalk stays true until EraseLetters hides it.
            StartCoroutine(EraseLetters(waitTime));
        }
        Debug.Log("end Talk ballon");
    }

    /// <summary>
    /// Pins the balloon's sizing rect to a marker while the target exists, then hides the balloon.
    /// </summary>
    protected IEnumerator BallonPosCor(GameObject targetObj, Transform ballonPos)
    {

        Vector3 pos = Camera.main.WorldToScreenPoint(ballonPos.position);

        while (targetObj)
        {
            pos = Camera.main.WorldToScreenPoint(ballonPos.position);
            if (targetObj) {
                // Converts to a position relative to the screen centre in canvas units: on a
                // 1920x1080 screen with scale factor 2, screen point (1160, 740) becomes (100,
                // 100).
                currentBallonObj.rect.anchoredPosition = new Vector3((pos.x- Screen.width/2) / GameManager.instance.GetCanvasScaleFactor(), (pos.y - Screen.height/2) / GameManager.instance.GetCanvasScaleFactor(), -1);

            }
            yield return new WaitForFixedUpdate();
        }

        currentBallonObj.obj.SetActive(false);

    }
    /// <summary>
    /// Waits, clears the text, plays Close and hides the balloon 0.2 s later. A passed position
    /// coroutine is stopped first; Talk passes none.
    /// </summary>
    private IEnumerator EraseLetters(float waitTime, Coroutine ballonPosCor = null)
    {
        yield return new WaitForSeconds(waitTime);

        if (ballonPosCor != null)
        {
            StopCoroutine(ballonPosCor);
            currentBallonObj.DialogueText.text = "";
        }
            

        currentBallonObj.DialogueText.text = "";

        currentBallonObj.ani.SetTrigger("Close");
        yield return new WaitForSeconds(0.2f);
        isTalk = false;
        currentBallonObj.obj.SetActive(false);
    }

    #endregion
}
