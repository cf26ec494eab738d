using UnityEngine;
using Photon.Pun;

public class PlayerBase : MonoBehaviourPun
{
    bool spectating;

    /// <summary>
    /// Marks this player as the one the local player is watching.
    /// </summary>
    public void SetSpectating(bool _spectating)
    {
        this.spectating = _spectating;
    }

    public bool IsSpectating()
    {
        return spectating;
    }

    /// <summary>
    /// A player that is not the local one, to point the camera at, or null when there is none.
    /// </summary>
    public static Transform GetNewCameraTargetTransform()
    {
        foreach (GameObject playerObject in GameObject.FindGameObjectsWithTag("Player"))
        {
            PlayerBase playerBase = playerObject.GetComponent<PlayerBase>();
            if (playerBase && playerBase.photonView && !playerBase.photonView.IsMine)
            {
                return playerObject.transform;
            }
        }
        return null;
    }
}
