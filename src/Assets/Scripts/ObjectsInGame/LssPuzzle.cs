/*
 * Empty component: its Start and Update do nothing and it keeps no state.
 */
using UnityEngine;

public class LssPuzzle : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
