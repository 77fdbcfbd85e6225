/*
 * Keeps one static PlayerManager; a later copy removes only its own component, not its GameObject.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager instance;

    [SerializeField]
    private StringFriendObjDic firendObjInfo;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
    }
}
