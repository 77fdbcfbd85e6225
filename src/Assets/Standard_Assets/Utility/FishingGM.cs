/*
 * Runs the fishing minigame. Start frames the camera, waits readyTime, plays the music once,
 * enables the level animator and counts musicTime down on three digit animators, then finishes the
 * minigame. While it runs, InMagnet sends a magnet in for 10 seconds, and Catch adds to the
 * per-colour counters and the three-digit total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FishingGM : MonoBehaviour
{
    public string MusinName;
    public FishingMagnet[] magets;
    public Animator[] circleAni;
    public int redCnt;
    public int blueCnt;
    public int yellowCnt;
    public Text[] score;

    public float readyTime;
    public float musicTime;

    public Animator levelCrtlAni;
    public Animator timer1;
    public Animator timer2;
    public Animator timer3;
    public Animator score1;
    public Animator score2;
    public Animator score3;

    public int playTime;
    public int totalScore;

    IEnumerator Start()
    {
        levelCrtlAni.enabled = false;

        CameraManager.instance.SetCamTarget(gameObject, true);
        CameraManager.instance.ReadyMiniGame();

        yield return new WaitForSeconds(readyTime);
        var music = SoundManager.instance.PlayMusic(MusinName, 1);
        music.loop = false;
        levelCrtlAni.enabled = true;

        playTime = (int)musicTime;

        // The post-decrement shows one less than the loop count. With musicTime 125, the first
        // display is 124 (digits 4, 2, 1) and the last is 0, after about 125 seconds.
        while (playTime-- > 0)
        {
            timer1.SetInteger("Number", playTime % 10);
            timer2.SetInteger("Number", (playTime / 10) % 10);
            timer3.SetInteger("Number", (playTime / 100) % 10);

            yield return new WaitForSeconds(1f);
        }

        CameraManager.instance.FinishMiniGame();
    }

    public void InMagnet(int number)
    {
        StartCoroutine(magets[number].ComeInCor(10));
    }

    public void SetAllAniSpeed(float _speed)
    {
        // Sets the "Speed" parameter on every circle animator.
        foreach(var c in circleAni)
        {
            c.SetFloat("Speed", _speed);
        }
    }

    public void Catch(int _score)
    {
        // Scores 1, 2 and 3 count as red, blue and yellow. Any other value still adds to
        // totalScore without touching a counter.
        switch(_score)
        {
            case 1:
                redCnt++;
                score[0].text = redCnt + "";
                break;
            case 2:
                blueCnt++;
                score[1].text = blueCnt + "";
                break;
            case 3:
                yellowCnt++;
                score[2].text = yellowCnt + "";
                break;
        }

        totalScore += _score;
        // Only three digits are shown, so a total of 1234 displays as 234.
        score1.SetInteger("Number", totalScore % 10);
        score2.SetInteger("Number", (totalScore / 10) % 10);
        score3.SetInteger("Number", (totalScore / 100) % 10);
    }

}
