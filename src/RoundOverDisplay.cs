using UnityEngine;

public class RoundOverDisplay : MonoBehaviour
{
    public GameObject roundOverPanel;
    bool roundOver;

    /// <summary>
    /// Ends the round and shows the round-over panel.
    /// </summary>
    public void ShowWinner()
    {
        roundOver = true;
        roundOverPanel.SetActive(true);
    }

    public bool IsRoundOver()
    {
        return roundOver;
    }
}
