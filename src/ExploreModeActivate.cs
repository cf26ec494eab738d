/*
 * Loads the scene named GameIsland when ExploreLevels is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExploreModeActivate : MonoBehaviour {

    public void ExploreLevels()
    {
        SceneManager.LoadScene("GameIsland");
    }
}
