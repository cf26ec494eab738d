/*
 * Finds every chest under this object, numbers the chests and hides them. After calling
 * GameGenerator.SetRandomToOldSeed, it turns a random subset back on.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootRandomizer : MonoBehaviour 
{
    /// <summary>
    /// This counter is shared by all instances and reset by Launcher, so numbering continues across
    /// several randomizers in one scene.
    /// </summary>
    public static int chestIndex = 0;
    public List<GameObject> lootChests;

    void Start()
    {
        lootChests = new List<GameObject>();
        lootChests.Clear();

        GetChests(transform);
        GameGenerator.SetRandomToOldSeed();

        RandomizeLootChests();
    }

    private void GetChests(Transform source)
    {
        // The search stops at a chest, so chests nested inside another chest are not collected.
        foreach (Transform t in source)
        {
            LootChestScript l = t.GetComponent<LootChestScript>();
            if (l)
            {
                l.chestIndex = chestIndex++;
                t.gameObject.SetActive(false);
                lootChests.Add(t.gameObject);
            }
            else if (t.childCount > 0)
            {
                GetChests(t);
            }
        }
    }

    void RandomizeLootChests()
    {
        // Range(5, 16) gives 5 to 15. With 7 or more chests, that many distinct chests are
        // enabled, or all that remain: 10 chests with a pick of 15 enables all 10. With fewer than
        // 7, all are enabled.
        int pickAmount = UnityEngine.Random.Range(5, 16);
        if (lootChests.Count >= 7)
        {
            for (int i = 0; i < pickAmount; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, lootChests.Count);
                lootChests[randomIndex].SetActive(true);
                lootChests.Remove(lootChests[randomIndex]);
                if (lootChests.Count == 0)
                    break;
            }
        }
        else
        {
            for(int i = 0; i < lootChests.Count; i++)
            {
                lootChests[i].SetActive(true);
            }
        }
    }
}
