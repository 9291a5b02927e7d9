// Stand-in for the gameplay recording plug-in: there is no recorder here, stopping is reported.
using UnityEngine;

public static class UnityEveryplayManager
{
    public static void StopRecord() { Debug.Log("Recording stopped"); }
}
