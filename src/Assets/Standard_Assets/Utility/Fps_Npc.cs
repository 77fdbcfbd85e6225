/*
 * Chases the FpsPlayerCrtl object found at Start, setting its NavMeshAgent destination to the
 * player's position every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fps_Npc : MonoBehaviour
{
    GameObject Target;
    UnityEngine.AI.NavMeshAgent navimesh;

    public List<Transform> routeTRs;

    void Start() {
        Target = FindObjectOfType<FpsPlayerCrtl>().gameObject;
        navimesh = GetComponent<UnityEngine.AI.NavMeshAgent>();
    }

    void Update() {
     
        navimesh.SetDestination(Target.transform.position);
    }
}
