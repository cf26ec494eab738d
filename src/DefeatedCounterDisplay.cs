/*
 * Writes a stored defeated-players count to up to two text labels every frame. The count changes
 * only through SetDefeatedPlayersCount, and a label that is not assigned is skipped.
 */
using UnityEngine;
using TMPro;

public class DefeatedCounterDisplay : MonoBehaviour
{
    public TMP_Text defeatedPlayersCountGameplayText;
    public TMP_Text defeatedPlayersCountSpectatorText;
    int defeatedPlayersCount;

    void Update()
    {
        if(defeatedPlayersCountGameplayText) {
            defeatedPlayersCountGameplayText.SetText(defeatedPlayersCount + "");
        }
        if (defeatedPlayersCountSpectatorText) {
            defeatedPlayersCountSpectatorText.SetText(defeatedPlayersCount + "");
        }
    }

    public int GetDefeatedPlayersCount() {
        return defeatedPlayersCount;
    }

    public void SetDefeatedPlayersCount(int _defeatedPlayersCount) {
        this.defeatedPlayersCount = _defeatedPlayersCount;
    }
}
