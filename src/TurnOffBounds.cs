/*
 * Each frame, in the scene named "GameIsland" and also in the editor because of ExecuteInEditMode,
 * disables this object's collider and, on an object named "Bounds Box", each child's collider.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class TurnOffBounds : MonoBehaviour
{
    void Update()
    {
        if(SceneManager.GetActiveScene().name == "GameIsland"){
            if (gameObject.GetComponent<Collider>() && gameObject.GetComponent<Collider>().enabled) {
                gameObject.GetComponent<Collider>().enabled = false;
            }
            if (gameObject.name == "Bounds Box" && transform.childCount > 0) {
                foreach (Transform child in transform) {
                    if (child.GetComponent<Collider>().enabled) {
                        child.GetComponent<Collider>().enabled = false;
                    }
                }
            }
        }
    }
}
