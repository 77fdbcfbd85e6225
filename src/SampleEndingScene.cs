/*
 * Sets audio through SoundManager and destroys the GameManager object when the scene starts.
 */
using UnityEngine;

public class SampleEndingScene : MonoBehaviour
{
    void Start()
    {
        SoundManager.instance.AudioVolumeChanged(0, 2);
        Destroy(GameManager.instance.gameObject);
    }
}
