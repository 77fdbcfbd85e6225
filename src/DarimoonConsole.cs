/*
 * Declares two serializable pairs of head strings, one of which also has a connection flag, plus
 * an empty console component.
 */
using UnityEngine;

[System.Serializable]
public class ConsoleSet
{
    public string head1;
    public string head2;
}

[System.Serializable]
public class ConsoleLine
{
    public bool isConnected;
    public string head1;
    public string head2;
}

public class DarimoonConsole : MonoBehaviour
{

    
}
