/*
 * One spread of the note book, hidden at start along with all its entries. It listens to
 * GameManager.AddMemoryEvent, and when an added memory matches a key in NoteInfos, that entry
 * shows and the page becomes enabled. Once enabled, UIManager's page turning can reach it.
 * UIManager also reparents its page transforms and switches its buttons on and off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPage : MonoBehaviour
{
    public bool isEnabled = false;
    public Transform myPageTR;
    public string tab;
    public Transform leftPageTR;
    public Transform rightPageTR;
    public StringGameObjectDic NoteInfos;
    public UnityEngine.UI.Button[] btns;
    public Animator leftAni, rightAni;
    
    /// <summary>
    /// Editor reset fills the page transforms from child Images named "Page Left" and "Page Right".
    /// </summary>
    private void Reset() {
        myPageTR = transform;
        foreach (Image image in GetComponentsInChildren<Image>())
        {
            if(image.name == "Page Left") leftPageTR = image.transform;
            else if(image.name == "Page Right") rightPageTR = image.transform;
        }
    }
    void Awake() {
        GameManager.AddMemoryEvent += CheckMemory;
        leftAni = leftPageTR.GetComponent<Animator>();
        rightAni = rightPageTR.GetComponent<Animator>();
        btns = GetComponentsInChildren<Button>();
        gameObject.SetActive(false);
        foreach (KeyValuePair<string, GameObject> NoteInfo in NoteInfos)
        {
            NoteInfo.Value.SetActive(false);
        }
    }
    void OnDestroy() {
        GameManager.AddMemoryEvent -= CheckMemory;
    }

    private void CheckMemory(string memory) {
        if(NoteInfos.ContainsKey(memory)) {
            NoteInfos[memory].SetActive(true);
            isEnabled = true;
        }
    }

    public void TurnOffBtn() {
        foreach (Button btn in btns)
        {
            btn.enabled = false;
        }
    }
    /// <summary>
    /// The first button is selected so controller navigation starts on the page.
    /// </summary>
    public void TurnONBtn() {
        foreach (Button btn in btns)
        {
            btn.enabled = true;
        }
        if(btns.Length > 0)
        btns[0].Select();
    }


}
