/*
 * Plays Barabin's Act1 animation and waits one second, then moves him alone to the linked tunnel's
 * position and points the camera at him. It waits half a second more before the caller resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 바라빈이 땅을 파서 연결된 굴로 빠져나간다
public class BarabinTunnel : MonoBehaviour
{
    public BarabinTunnel linkedTunnel;

    public IEnumerator Dig(BarabinCharacter barabin)
    {
        barabin.myAnimator.SetTrigger("Act1");
        yield return new WaitForSeconds(1f);
        Debug.Log("Dig Tunnel " + name + " to " + linkedTunnel.name);

        // 혼자 굴로 들어가므로 그룹에서 빠진다
        PlayControllManager.instance.GetOutOfGroup(barabin);
        barabin.transform.position = linkedTunnel.transform.position;
        CameraManager.instance.SetCamTarget(barabin.gameObject);
        yield return new WaitForSeconds(0.5f);
    }
}
