/*
 * Shows only the tutorial prompt whose index is passed in and turns on the one HUD panel that goes
 * with it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TutorialIsland : MonoBehaviour
{

    public GameObject barsUI;
    public GameObject mapUI;
    public GameObject inventoryUI;
    public List<GameObject> prompts;

    public void ActivateText(int prompt) {
        for (int i = 0; i < prompts.Count; i++) {
            prompts[i].SetActive(i == prompt);
        }
        // Prompt 1 shows the bars, 2 the map, 3 or 4 the inventory; any other value, such as 0 or
        // an index past the list, hides all three panels.
        if (prompt == 1) {
            barsUI.SetActive(true);
            mapUI.SetActive(false);
            inventoryUI.SetActive(false);
        }
        else if (prompt == 2) { 
            barsUI.SetActive(false);
            mapUI.SetActive(true);
            inventoryUI.SetActive(false); 
        }
        else if (prompt == 3 || prompt == 4) {
            barsUI.SetActive(false);
            mapUI.SetActive(false);
            inventoryUI.SetActive(true);
        }
        else {
            barsUI.SetActive(false);
            mapUI.SetActive(false);
            inventoryUI.SetActive(false);
        }
    }


}
