/*
 * A scene singleton siren. Its first Siren call alerts the scene, and because isOne is never
 * cleared, later calls do nothing. The call schedules a restart after 0.3 s and knocks the target
 * down.
 */
using UnityEngine;

public class DarimoonSirenEvent : MonoBehaviour
{
    public static DarimoonSirenEvent instance;
    public string SirenSoundName = "Siren";

    public Animator[] sirenAnis;
    bool isOne;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
        }

    }

    public void Siren(CharacterObject target)
    {
        if (!isOne)
        {
            isOne = true;
            // Invoke calls Restart by name after 0.3 s, and Restart calls HitAndRestart with null.
            Invoke("Restart", 0.3f);
            // Every player other than the target plays Surprise.
            foreach (var item in FindObjectsOfType<PlayerCharacter>())
            {
                if (target != item)
                    item.myAnimator.SetTrigger("Surprise");
            }
            if (target)
            {
                target.myAnimator.SetTrigger("Tumble");
                target.myAnimator.SetBool("Sit Down", true);
                target.stopFlag = true;
            }

            // The rest shakes the camera, focuses it on the target, plays the siren sound at the
            // current player's position, triggers every siren animator and makes every enemy trace
            // the target.
            CameraManager.instance.ShakeCam(2, 10, 0.01f);
            CameraManager.instance.SetCamTarget(target.gameObject);
            SoundManager.instance.PlaySound(SirenSoundName, PlayControllManager.instance.currentPlayer.transform.position, true);
            foreach (var item in sirenAnis)
            {
                item.SetTrigger("Siren");
            }

            foreach (var item in FindObjectsOfType<EnemyTestCharacter>())
            {
                item.Trace(target.gameObject);
            }
        }
    }
    void Restart()
    {
        PlayControllManager.instance.HitAndRestart(null);
    }

}
