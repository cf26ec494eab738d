/*
 * Spawns a local, non-networked test player when the scene starts, or logs a message if no prefab
 * is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelTester : MonoBehaviour {

    public GameObject testPlayer;

    private void Start()
    {
        if (testPlayer != null)
        {
            // The tutorial scene has its own spawn point; every other scene spawns at height 200,
            // like Launcher's networked spawn.
            if (SceneManager.GetActiveScene().name == "Tutorial Island")
            {
                Instantiate(testPlayer, new Vector3(72, 0, 105), Quaternion.identity);
            }
            else
            {
                Instantiate(testPlayer, new Vector3(0, 200, 0), Quaternion.identity);
            }
        }
        else
        {
            Debug.Log("There is no Test Player. Please attach a Test Player prefab to this script.");
        }
    }
}
