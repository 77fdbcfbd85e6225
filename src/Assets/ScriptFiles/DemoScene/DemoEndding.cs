/*
 * Returns to "DemoLobbyScene" through GameManager.EnterScene five seconds after this object
 * starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemoEndding : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(5f);
        GameManager.instance.EnterScene("DemoLobbyScene", false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
