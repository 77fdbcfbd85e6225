/*
 * While the shooting game is playing, holding the A Button plays the shoot animation, spawns a
 * random bullet prefab at the shooter 0.125 s later, and then waits shootingSpeed seconds; Stop
 * ends the loop.
 */
using System.Collections;
using UnityEngine;

public class ShootMiniGame_Shooter : MonoBehaviour
{
    public float shootingSpeed;

    public GameObject[] bulletObj;

    public Animator myAni;

    public IEnumerator ShootCor()
    {
        while (ShootMiniGameManager.instance.GetisPlayingShootingGame())
        {
            yield return new WaitWhile(() => !Input.GetButton("A Button"));
            myAni.SetTrigger("Shoot");
            yield return new WaitForSeconds(0.125f);
            // Integer Random.Range excludes 3, so bulletObj needs at least three entries.
            Instantiate(bulletObj[Random.Range(0, 3)]).transform.position = transform.position;
            Debug.Log("Shoot!!");
            yield return new WaitForSeconds(shootingSpeed);
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
    }
}
