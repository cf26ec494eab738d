using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the network messages sent under each label.
/// </summary>
public static class PhotonDebugger
{
    static Dictionary<string, int> messageCounts = new Dictionary<string, int>();

    public static void IncrementNumberOfMessages(string label)
    {
        messageCounts.TryGetValue(label, out int count);
        messageCounts[label] = ++count;
        Debug.Log("Photon messages sent for " + label + ": " + count);
    }
}
