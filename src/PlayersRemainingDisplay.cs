using UnityEngine;
using Photon.Pun;
using TMPro;

public class PlayersRemainingDisplay : MonoBehaviour
{
    public TMP_Text playersRemainingGameplayText;
    public TMP_Text playersRemainingSpectatorText;
    public DefeatedCounterDisplay defeatedCounterDisplay;

    /// <summary>
    /// The text is rewritten every frame, and an empty field is skipped.
    /// </summary>
    void Update()
    {
        int remainingPlayers = GetRemainingPlayers();
        if (playersRemainingGameplayText) {
            playersRemainingGameplayText.SetText(remainingPlayers + "");
        }
        if (playersRemainingSpectatorText) {
            playersRemainingSpectatorText.SetText(remainingPlayers + "");
        }
    }

    /// <summary>
    /// The room's players less the defeated ones; -1 outside a room.
    /// </summary>
    public int GetRemainingPlayers() {
        if (!PhotonNetwork.InRoom) {
            return -1;
        }
        return PhotonNetwork.CurrentRoom.PlayerCount - defeatedCounterDisplay.GetDefeatedPlayersCount();
    }
}
