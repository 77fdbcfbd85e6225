/*
 * Runs the demo title menu. Start frees the cursor, selects the first button, scales the canvas
 * and disables UIManager, and OnDestroy reverses all three. NewGame asks for confirmation before
 * it overwrites save slot 66. LoadGame falls back to StartGame when that slot does not load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DemoLobby : MonoBehaviour
{
    public CanvasScaler canvasScaler;

    public Button[] buttons;
    public GameObject[] exception;
    public GameObject baseObj;

    /// <summary>
    /// This matches the slot number DemoSave writes.
    /// </summary>
    int diskNum = 66;

    IEnumerator Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // The work waits one frame before selecting and scaling.
        yield return null;
        buttons[0].Select();
        CameraManager.instance.SetCamTarget(gameObject, true);
        // The scale comes from the canvas width against 1920. A 3840-wide canvas gives 2.
        canvasScaler.scaleFactor = canvasScaler.GetComponent<RectTransform>().rect.width / 1920f;
        UIManager.instance.enabled = false;
    }

    void OnDestroy()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        UIManager.instance.enabled = true;
    }

    public void NewGame()
    {
        // An existing save shows the confirmation panel instead of starting. Focus moves to
        // buttons[3], and closeException1 returns it to buttons[0].
        if (SaveManager.instance.CheckExistOfSaveData(diskNum))
        {
            exception[0].SetActive(true);
            baseObj.SetActive(false);
            buttons[3].Select();
        }
        else
        {
            StartGame();
        }
    }

    public void closeException1()
    {
        exception[0].SetActive(false);
        baseObj.SetActive(true);
        buttons[0].Select();
    }

    public void LoadGame()
    {
        if (SaveManager.instance.Load(diskNum) != LoadFlag.SUCCESS)
        {
            StartGame();
        }
        else
        {
            GameObject.Find("InGame UI Panel").GetComponent<Animator>().Rebind();
        }
    }
    /// <summary>
    /// Resets life and maximum life to 10, rebinds the in-game UI animator, releases the camera
    /// target and enters the factory scene.
    /// </summary>
    public void StartGame()
    {
        PlayControllManager.instance.SetCurrMaxLife(10);
        PlayControllManager.instance.SetLife(10);
        GameObject.Find("InGame UI Panel").GetComponent<Animator>().Rebind();
        CameraManager.instance.SetCamTarget(null);
        GameManager.instance.EnterScene("DemoFactoryScene", false);

    }

    public void CloseGame()
    {
        Application.Quit();
    }
}
