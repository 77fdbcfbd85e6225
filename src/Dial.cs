/*
 * Drives a phone keypad popup: MakeCall, run as a coroutine, copies the accepted numbers, opens
 * the keypad and keeps it over the target until isSend becomes true, then plays the close
 * animation. PressButton, PressCandle and PressSend act only while isOpen is set, and each can set
 * isSend to end MakeCall. isCancleACall and currentNumberString hold the outcome, and Init resets
 * them and disables the Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Dial : MonoBehaviour {

    public Text currentNumberText;
    public string currentNumberString="";
    private List<string> numbers = new List<string>();
    public bool isSend = false;
    public bool isCancleACall = false;
    public Animator ani;
    public Button firstButton;
    [SerializeField] private bool isOpen;       

    void Start () {
        ani = GetComponent<Animator>();

        currentNumberText.text = "";
        currentNumberString = "";
        isSend = false;
        isCancleACall = false;
    }

    public void Init() {
        currentNumberText.text = "";
        currentNumberString = "";
        isSend = false;
        isCancleACall = false;
        ani.enabled = false;
    }

    public IEnumerator MakeCall(GameObject targetObj, List<string> _numbers) {
        numbers.Clear();
        numbers.AddRange(_numbers);
        ani.enabled = true;
        ani.Rebind();
        isOpen = true;
        firstButton.enabled = true;
        yield return null;
        firstButton.Select();
        ani.SetTrigger("Open");

        Transform ballonPos = targetObj.transform;
        // GetComponentsInChildren includes the target itself; the last child named BalloonRightUp
        // wins, and without one the keypad follows the target's own transform.
        Transform[] poss = targetObj.GetComponentsInChildren<Transform>();
        foreach (Transform p in poss) {
            if (p.gameObject.name == "BalloonRightUp") {
                ballonPos = p;
            }
        }

        // Only isSend ends this loop; if the target is destroyed the keypad just stops moving.
        while (!isSend) {
            if (targetObj) {
                Vector3 pos = Camera.main.WorldToScreenPoint(ballonPos.position);
                transform.position = new Vector3(pos.x, pos.y, -1);
            }
            yield return null;
        }
        ani.SetTrigger("Close");
        isOpen = false;
        // A caller yielding on MakeCall resumes half a second after the close trigger.
        yield return new WaitForSeconds(0.5f);

    }
    

    public void PressButton(int _num) {
        if (isOpen && currentNumberString.Length < 9) {
            currentNumberString += _num;
            currentNumberText.text = "";

            // Rebuilds the shown text with a dash after every third digit except the ninth, so
            // 1234567 shows as 123-456-7 and nine digits as 123-456-789.
            for (int i = 0; i < currentNumberString.Length; i++) {
                currentNumberText.text += currentNumberString[i];
                
                if ((i + 1) % 3 == 0 && i+1 != 9)
                    currentNumberText.text += "-";
            }


            // Sends as soon as the typed digits equal an entry; entries holding a star never match
            // here.
            foreach (string s in numbers) {
                if (!s.Contains("*") && s == currentNumberString) {
                    if (isOpen || currentNumberString == "")
                        isSend = true;
                }
                    
            }
        }
        

    }
    public void PressCandle() {
        if (isOpen) {
            // With nothing typed, the first entry holding a star turns this into a cancelled call
            // and sends it; with digits typed it only clears them.
            foreach (string s in numbers) {
                if (s.Contains("*")) {
                    if (currentNumberString != "")
                        break;
                    
                    isCancleACall = true;
                    isSend = true;
                    break;
                }
            }
            currentNumberString = "";
            currentNumberText.text = "";
        }
    }
    public void PressSend() {
        if (isOpen) {
            currentNumberString += "*";
            isSend = true;
        }
    }

}
