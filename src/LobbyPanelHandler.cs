using UnityEngine;

public class LobbyPanelHandler : MonoBehaviour
{
    // Make GameObject Variable to reference to whatever panel
    public GameObject joinPanelHolder;
    public GameObject gameplayHolder;
    public GameObject lobbyHolder;
    
    // Set the proper panel to in lobby
    public void SetInLobbyPanelActive()
    {
        // Hides the join panel and shows the gameplay and lobby holders together.
        joinPanelHolder.SetActive(false);
        gameplayHolder.SetActive(true);
        lobbyHolder.SetActive(true);
    }
}
