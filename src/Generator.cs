/*
 * Holds the asset lists used to generate levels and players. All of them are created in the
 * constructor, and prefabObjects groups the four GameObject lists by reference.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Generator
{
    [ReadOnly]
    public List<List<GameObject>> prefabObjects;
    [ReadOnly]
    public List<GameObject> levels;
    [ReadOnly]
    public List<GameObject> hairStyles;
    [ReadOnly]
    public List<GameObject> wands;
    [ReadOnly]
    public List<GameObject> testLevels;
    [ReadOnly]
    public List<Material> hairColors;
    [ReadOnly]
    public List<Texture> playerTextures;

    public Generator()
    {
        levels = new List<GameObject>();
        hairStyles = new List<GameObject>();
        wands = new List<GameObject>();
        testLevels = new List<GameObject>();
        hairColors = new List<Material>();
        playerTextures = new List<Texture>();

        prefabObjects = new List<List<GameObject>>();
        // hairColors and playerTextures are not GameObject lists, so they are not included in
        // prefabObjects.
        prefabObjects.Add(levels); prefabObjects.Add(hairStyles); prefabObjects.Add(wands); prefabObjects.Add(testLevels);
    }

    public void Clear()
    {
        levels.Clear();
        hairStyles.Clear();
        wands.Clear();
        testLevels.Clear();
        hairColors.Clear();
        playerTextures.Clear();
        // prefabObjects is emptied and then references the same, now empty, lists again.
        prefabObjects.Clear();
        prefabObjects.Add(levels); prefabObjects.Add(hairStyles); prefabObjects.Add(wands); prefabObjects.Add(testLevels);
    }
}
