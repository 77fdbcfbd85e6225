/*
 * Tracks which player characters are inside a vent. While the character under control is among
 * them, it shows the vent tilemap and its cover objects, switches the music mixer and dims the
 * global 2D light. One coroutine, started by AddPlayer, waits for the current player to be listed
 * and applies the vent view. It keeps the view until control moves elsewhere or that player
 * leaves, then restores the normal view and repeats while anyone remains. RemoePlayer restores
 * everything and stops the coroutine once the list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Experimental.Rendering.Universal;

public class VentilationShaft : MonoBehaviour
{
    /// <summary>
    /// Handle to the running coroutine. Null means none is running, so AddPlayer starts a new one
    /// only then.
    /// </summary>
    Coroutine inVSCor = null;

    public GameObject VentilationShaftTileMapObj;
    public GameObject VisualBlockage;
    public GameObject BlackTilemap;
    public Animator myAnimator;

    public List<PlayerCharacter> playersInVent = new List<PlayerCharacter>();

    public AudioMixerGroup mixerGroup;

    void Start()
    {
        VentilationShaftTileMapObj.SetActive(false);
        VisualBlockage.SetActive(false);
        BlackTilemap.SetActive(false);
    }

    public void AddPlayer(PlayerCharacter character)
    {
        playersInVent.Add(character);

        if (inVSCor == null)
        {
            inVSCor = StartCoroutine(InVentilationShaft());
        }
    }

    public void RemoePlayer(PlayerCharacter character)
    {
        if (playersInVent.Contains(character))
            playersInVent.Remove(character);

        if (playersInVent.Count == 0)
        {
            if (inVSCor != null)
                StopCoroutine(inVSCor);
            inVSCor = null;

            VentilationShaftTileMapObj.SetActive(false);
            VisualBlockage.SetActive(false);
            BlackTilemap.SetActive(false);

            SoundManager.instance.ResetMusicMixer();

            // Sets the light back to the intensity also used when the coroutine leaves the vent
            // view; the vent view uses 0.5.
            GameObject.Find("Global Light 2D").GetComponent<Light2D>().intensity = 1.2f;
        }
    }
    IEnumerator InVentilationShaft()
    {
        while(playersInVent.Count > 0)
        {
            PlayerCharacter target = null;
            // Polls on each physics step until the controlled character is one of those in the
            // vent.
            while (true)
            {
                var cur = PlayControllManager.instance.currentPlayer;
                bool break_flag = false;
                foreach (var player in playersInVent)
                {
                    if(player == cur)
                    {
                        target = player;
                        break_flag = true;
                        break;
                    }
                }
                if (break_flag)
                    break;
                yield return new WaitForFixedUpdate();
            }

            SoundManager.instance.ChangeMusicMixer(mixerGroup);

            VentilationShaftTileMapObj.SetActive(true);
            VisualBlockage.SetActive(true);
            BlackTilemap.SetActive(true);

            // The controlled character's sprite is shown while the vent view is active.
            target.mySpriteRenderer.enabled = true;
            GameObject.Find("Global Light 2D").GetComponent<Light2D>().intensity = 0.5f;

            // Holds the vent view until control switches to another character or this one is
            // removed.
            while ((target == PlayControllManager.instance.currentPlayer) && playersInVent.Contains(target))
            {
                yield return null;
            }

            VentilationShaftTileMapObj.SetActive(false);
            VisualBlockage.SetActive(false);
            BlackTilemap.SetActive(false);

            // After the view ends, the sprite stays visible only if the character has left the
            // vent, so an occupant who is no longer controlled is hidden.
            target.mySpriteRenderer.enabled = !playersInVent.Contains(target);

            SoundManager.instance.ResetMusicMixer();
            GameObject.Find("Global Light 2D").GetComponent<Light2D>().intensity = 1.2f;

            yield return null;
            target = null;
        }
    }
}
