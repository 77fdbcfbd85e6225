/*
 * Groups the inspector references for one demo audio channel: its clip, the playing Audio, the
 * control buttons, the volume slider and the pause status text.
 */
using UnityEngine;
using UnityEngine.UI;
using Hellmade.Sound;

[System.Serializable]
public struct EazySoundDemoAudioControls
{
    public AudioClip audioclip;
    public Audio audio;
    public Button playButton;
    public Button pauseButton;
    public Button stopButton;
    public Slider volumeSlider;
    public Text pausedStatusTxt;
}
