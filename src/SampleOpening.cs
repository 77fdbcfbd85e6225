/*
 * Loads the scene named in nextSc when NextSc is called.
 */
using UnityEngine;

public class SampleOpening : MonoBehaviour
{
    public string nextSc;
    public void NextSc()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(nextSc);
    }

}
