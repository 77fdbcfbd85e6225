/*
 * Holds one party frame's image references; on Start it takes its own Animator and hides
 * LinkerObj.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyFrame : MonoBehaviour {
    public Animator ani;
    public GameObject LinkerObj;
    public Image myFrame;
    public Image myImg; // char img
    public Image key;
    public Image bossKey;
    public Image waring;

    private void Start() {
        ani = GetComponent<Animator>();
        LinkerObj.SetActive(false);
    }
}
