/*
 * Watches networked match state every frame. It shows the winner once at most one player remains
 * and switches to spectating when the local player is neither playing, spectating nor spawning. It
 * also handles returning to the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class GameLogicManager : MonoBehaviour
{
    [SerializeField] public PlayersRemainingDisplay playersRemainingDisplay;
    [SerializeField] public RoundOverDisplay roundOverDisplay;
    [SerializeField] public StartMatch startMatch;
    [SerializeField] public SpectatorController spectatorController;

    void Start()
    { 
        
    }

    void Update()
    { 
        if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom != null) {
            // -1 from GetRemainingPlayers is excluded in both checks; the IsRoundOver guard stops
            // ShowWinner repeating each frame.
            if (playersRemainingDisplay.GetRemainingPlayers() != -1 && playersRemainingDisplay.GetRemainingPlayers() <= 1 && !roundOverDisplay.IsRoundOver())
            {
                roundOverDisplay.ShowWinner();
            }
            if (playersRemainingDisplay.GetRemainingPlayers() != -1 && !spectatorController.IsCurrentlyPlaying() && !spectatorController.IsCurrentlySpectatingPlayer() && !startMatch.spawningPlayer) {
                spectatorController.SpectateAnyPlayer();
            }
        }
    }

    public void ReturnToLobby()
    {
        StartCoroutine(TotalDisconnect());
    }

    /// <summary>
    /// Polls once per frame until Photon reports disconnected, then loads build index 0.
    /// </summary>
    IEnumerator TotalDisconnect()
    {
        if (PhotonNetwork.InRoom) { PhotonNetwork.LeaveRoom(true); }
        PhotonNetwork.Disconnect();
        while (PhotonNetwork.IsConnected)
        {
            Debug.Log("waiting");
            yield return null;
        }
        SceneManager.LoadScene(0);
    }
}
