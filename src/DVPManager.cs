/*
 * Holds hidden keyboard toggles for display settings, each confirmed by playing sound "1" one to
 * four times. Holding LeftControl, K and L together unlocks the toggles for the rest of the
 * component's life. After that, Ctrl+K and Shift+K switch pixel snapping on the first
 * PixelPerfectCamera found, and Ctrl+L and Shift+L switch between a 60 fps cap and vsync.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

public class DVPManager : MonoBehaviour
{
    bool dvm;
    void Update()
    {
        // The unlock runs first, so in a frame where the last of K or L goes down while the other
        // keys are held, Ctrl+K or Ctrl+L also fires.
        if(Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.K) && Input.GetKey(KeyCode.L))
        {
            dvm = true;
        }

        if (dvm)
        {
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.K))
            {
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                FindObjectOfType<PixelPerfectCamera>().pixelSnapping = true;
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.K))
            {
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                FindObjectOfType<PixelPerfectCamera>().pixelSnapping = false;
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.L))
            {
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                // vSyncCount must be 0 for targetFrameRate to take effect.
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60;
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.L))
            {
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                SoundManager.instance.PlaySound("1", Camera.main.transform.position, false);
                // One vertical blank per frame; targetFrameRate is ignored while vsync is on.
                QualitySettings.vSyncCount = 1;
            }
        }
    }
}
