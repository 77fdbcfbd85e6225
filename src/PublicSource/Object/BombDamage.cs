/*
 * Logs physics collision and trigger entries on this object to the Unity console.
 */
using UnityEngine;

public class BombDamage : MonoBehaviour
{
    
    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Enter Colldider " + collision.collider);
    }
    /// <summary>
    /// Called instead of OnCollisionEnter when either collider is a trigger.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {   
        Debug.Log("Enter Trigger " + other);
    }
}
