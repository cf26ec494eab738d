/*
 * Tests island generation, chest numbering and loot, chest opening offline and on the master, and
 * the start of a match with its drop map. Each test builds on the fresh engine that GameTest sets
 * up. The helpers read the resulting scene back: generated sections under the generator object,
 * loose items at the scene root, and named parts found by a depth-first search. Most tests load a
 * scene through Load, which runs one engine step. They then drive time with Engine.Run or
 * Engine.Step and input with the Input presses and clicks.
 */
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class IslandTests : GameTest
{
    /// <summary>
    /// The generated sections are the direct children of the object tagged Game Generator, in child
    /// order; this throws if no active object has that tag.
    /// </summary>
    static List<GameObject> Sections()
    {
        Transform island = GameObject.FindGameObjectWithTag("Game Generator").transform;
        return Enumerable.Range(0, island.childCount).Select(i => island.GetChild(i).gameObject).ToList();
    }

    static List<GameObject> Items()
    {
        // Keeps only root objects whose ItemScript lookup tests true under the engine's
        // object-to-bool rule, so objects without one drop out.
        return SceneManager.GetActiveScene().GetRootGameObjects().Where(o => o.GetComponent<ItemScript>()).ToList();
    }

    static Transform Part(Transform root, string name)
    {
        // Depth-first and root first, so the first match in child order wins; gives null when
        // nothing in the tree has that name.
        return root.name == name ? root : root.Cast<Transform>().Select(child => Part(child, name)).FirstOrDefault(t => t != null);
    }

    static LootChestScript FirstActiveChest()
    {
        // Only objects active in the hierarchy are returned, so chests that a randomizer switched
        // off are skipped; indexing throws if none is active.
        return GameObject.FindGameObjectsWithTag("LootChest")[0].GetComponent<LootChestScript>();
    }

    [Fact]
    public void OneSeedGivesOneIslandOfNineTaggedSections()
    {
        // A wand holder with a child is put into the first level prefab, to check further down
        // that generation leaves the holder's tag and its child's tag and layer alone.
        GameObject wandHolder = new GameObject("Wand Holder") { tag = "Wand" };
        new GameObject("Wand Part").transform.parent = wandHolder.transform;
        wandHolder.transform.parent = Scenes.levels[0].transform;
        Engine.Prefab(wandHolder);

        Load("GameIsland");
        // The second load runs after connecting, and its sections must carry the same names in the
        // same order.
        List<string> firstRun = Sections().Select(s => s.name).ToList();
        PhotonNetwork.ConnectUsingSettings();
        Load("GameIsland");
        List<GameObject> sections = Sections();
        Assert.Equal(firstRun, sections.Select(s => s.name));
        Assert.Equal(9, firstRun.Distinct().Count());
        for (int i = 0; i < 9; i++)
        {
            // Sections lie on a 3×3 grid 400 apart, rows along x by i / 3 and columns along z by i
            // % 3, shifted by -10: i = 0 is at (-410, 0, -410), i = 4 at (-10, 0, -10) and i = 8
            // at (390, 0, 390).
            Assert.Equal(new Vector3(400 * (i / 3 - 1) - 10, 0, 400 * (i % 3 - 1) - 10), sections[i].transform.position);
        }

        int environment = LayerMask.NameToLayer("Environment");
        Transform level1 = sections.First(s => s.name == "Level 1(Clone)").transform;
        foreach (string name in new[] { "Level 1(Clone)", "Ground", "Disco Ball", "Light 1" })
        {
            GameObject part = Part(level1, name).gameObject;
            Assert.True(part.layer == environment && part.tag == "Environment", name);
        }
        Transform chest = Part(level1, "Chest 1.1");
        Assert.Equal(("LootChest", LayerMask.NameToLayer("Level Editor")), (chest.tag, chest.gameObject.layer));
        Transform holder = Part(level1, "Wand Holder");
        // The holder keeps its Wand tag, and its child is still Untagged on layer 0.
        Assert.Equal(("Wand", "Untagged", 0), (holder.tag, holder.GetChild(0).tag, holder.GetChild(0).gameObject.layer));
    }

    [Fact]
    public void MissingAssetsStopGenerationButTestLevelsTopUpTheLevels()
    {
        // Each action empties or shortens one asset list the generator needs; each one alone must
        // log a "You need at least" error and produce no sections.
        var breaks = new Action<Generator>[]
        {
            g => g.levels.RemoveAt(0), g => g.wands.Clear(), g => g.hairStyles.Clear(),
            g => g.hairColors.Clear(), g => g.playerTextures.Clear(),
        };
        foreach (Action<Generator> breakGenerator in breaks)
        {
            SceneManager.LoadScene("GameIsland");
            // The change lands between LoadScene and the Step that follows it.
            breakGenerator(Object.FindObjectOfType<GameGenerator>().generator);
            logs.Clear();
            Engine.Step();
            Assert.Contains(logs, log => log.StartsWith("Error: You need at least one") || log.StartsWith("Error: You need at least nine"));
            Assert.Empty(Sections());
        }

        SceneManager.LoadScene("GameIsland");
        Generator generator = Object.FindObjectOfType<GameGenerator>().generator;
        generator.levels.RemoveAt(8);
        // With level 8 removed, eight levels remain; of the two test levels offered, only one may
        // be taken, so the count comes to 9 and not 10.
        generator.testLevels.AddRange(new[] { Scenes.levels[8], Scenes.levels[0] });
        Engine.Step();
        Assert.Equal(9, generator.levels.Count);
        Assert.Equal(9, Sections().Count);
    }

    [Fact]
    public void ASectionNumbersItsChestsAndKeepsSomeOfThem()
    {
        // The chest counter is static, so numbering starts at 10 and carries on into the next
        // section.
        LootRandomizer.chestIndex = 10;
        GameObject small = new GameObject("Small Section");
        LootRandomizer randomizer = small.AddComponent<LootRandomizer>();
        GameObject outer = null;
        for (int i = 0; i < 6; i++)
        {
            outer = new GameObject("Chest " + i);
            outer.transform.parent = small.transform;
            outer.AddComponent<LootChestScript>();
        }
        GameObject inner = new GameObject("Inner Chest");
        inner.transform.parent = outer.transform;
        // A chest nested under another chest, rather than directly under the section, must keep
        // its index of -1.
        inner.AddComponent<LootChestScript>().chestIndex = -1;
        Engine.Step();
        Assert.Equal(6, randomizer.lootChests.Count(c => c.activeSelf));
        Assert.Equal(-1, inner.GetComponent<LootChestScript>().chestIndex);
        Assert.Equal(Enumerable.Range(10, 6), randomizer.lootChests.Select(c => c.GetComponent<LootChestScript>().chestIndex));

        GameObject section = Object.Instantiate(Scenes.levels[1], Vector3.zero, Quaternion.identity);
        Engine.Step();
        List<LootChestScript> chests = section.transform.Cast<Transform>().Select(t => t.GetComponent<LootChestScript>()).Where(c => c).ToList();
        // The prefab's eight chests continue the count after the six above: 16 to 23.
        Assert.Equal(Enumerable.Range(16, 8), chests.Select(c => c.chestIndex));
        Random.InitState(GameGenerator.GetOldRandomSeed());
        // Repeats the draw: reseeding with the game's seed and taking Random.Range(5, 16), which
        // gives 5 to 15 for ints. That number is capped at the eight chests present.
        Assert.Equal(Math.Min(Random.Range(5, 16), 8), chests.Count(c => c.gameObject.activeSelf));
    }

    [Fact]
    public void ChestsRollTheirItemsFromTheRarityBuckets()
    {
        foreach (LootChestScript prefabChest in Scenes.levels.SelectMany(l => l.transform.Cast<Transform>()).Select(t => t.GetComponent<LootChestScript>()).Where(c => c))
        {
            prefabChest.totalItems = 5;
        }
        // The second child of the first level prefab is marked to hold a gold item; further down
        // it is reached by name as Chest 1.1.
        Scenes.levels[0].transform.GetChild(1).GetComponent<LootChestScript>().guaranteeGoldItem = true;
        Load("Launcher");
        Find<GameGenerator>("Game Generator").SendRandomSeed(12345678);
        PhotonNetwork.ConnectUsingSettings();
        Load("GameIsland");
        foreach (GameObject chestObject in GameObject.FindGameObjectsWithTag("LootChest"))
        {
            List<GameObject> items = chestObject.GetComponent<LootChestScript>().chestItems;
            Assert.Equal(5, items.Count);
            Assert.True(items.Count(i => i.tag == "Potion") <= 2);
            List<GameObject> wands = items.Where(i => i.tag == "Wand").ToList();
            Assert.Equal(wands.Count, wands.Distinct().Count());
        }
        Transform goldChest = Part(Sections().First(s => s.name == "Level 1(Clone)").transform, "Chest 1.1");
        Assert.Equal("Extraordinary Wand", goldChest.GetComponent<LootChestScript>().chestItems[0].name);
        GameObject stray = new GameObject("Stray Chest");
        // A chest placed 5 units above a section's disco ball must be adopted by that section and
        // filled with its own item count.
        stray.transform.position = Part(goldChest.parent, "Disco Ball").position + new Vector3(0, 5, 0);
        LootChestScript strayChest = stray.AddComponent<LootChestScript>();
        strayChest.totalItems = 2;
        Engine.Step();
        Assert.Same(goldChest.parent, stray.transform.parent);
        Assert.Equal(2, strayChest.chestItems.Count);

        Load("Launcher");
        LootChestScript lone = new GameObject("Lone Chest").AddComponent<LootChestScript>();
        logs.Clear();
        Engine.Step();
        Assert.Contains("Error: The Lone Chest chest is not a child of a Level Prefab. Please click on this chest in the Hierarchy and drag it on top of your Level Prefab.", logs);
        Assert.Empty(lone.chestItems);
        // OnValidate must clamp the item count to 2..5: 9 becomes 5, 0 becomes 2, and 4 stays 4.
        foreach (var (set, kept) in new[] { (9, 5), (0, 2), (4, 4) })
        {
            lone.totalItems = set;
            lone.gameObject.SendMessage("OnValidate");
            Assert.Equal(kept, lone.totalItems);
        }
    }

    [Fact]
    public void OfflinePressingEInAChestReleasesAndPushesItsItemsOnce()
    {
        Load("GameIsland");
        LootChestScript chest = FirstActiveChest();
        GameObject player = Object.Instantiate(Scenes.player, chest.transform.position, Quaternion.identity);
        Engine.Stay(chest.gameObject, player.GetComponent<Collider>());
        Input.Press(KeyCode.E);
        // 0.04 s is two steps, enough for the press to be read and the items spawned 1.75 above
        // the chest, still at rest.
        Engine.Run(0.04f);
        List<GameObject> items = Items();
        Assert.Equal(chest.chestItems.Select(i => i.name + "(Clone)"), items.Select(i => i.name));
        Assert.All(items, i => Assert.Equal(chest.transform.position + new Vector3(0, 1.75f, 0), i.transform.position));
        Assert.All(items, i => Assert.Equal(Vector3.zero, i.GetComponent<Rigidbody>().velocity));

        Engine.Run(0.6f);
        for (int i = 0; i < items.Count; i++)
        {
            // Item i leaves at i × 45 - 72 degrees about y from the chest's forward: -72, -27, 18
            // and so on. The speed 450 × 0.02 equals one force of 450 over a 0.02 s step at mass
            // 1.
            Vector3 push = Quaternion.Euler(0, i * 45 - 72, 0) * chest.transform.forward * 450 * 0.02f;
            Assert.Equal(push, items[i].GetComponent<Rigidbody>().velocity);
        }
        Input.Press(KeyCode.E);
        Engine.Run(1);
        // A second press after the chest is open must release nothing more.
        Assert.Equal(items.Count, Items().Count);
    }

    [Fact]
    public void OnTheMasterAChestIndexOpensThatChestWithNetworkItems()
    {
        Online(1);
        Load("GameIsland");
        GameGenerator generator = Object.FindObjectOfType<GameGenerator>();
        LootChestScript chest = FirstActiveChest();
        // No chest has index 9999, so both calls must spawn no items and add no trigger to the
        // chest tested below.
        generator.ChestOpened(9999);
        generator.ForceItemsOutOfChest(9999, new int[0]);
        Assert.Empty(Items());

        generator.ChestOpened(chest.chestIndex);
        List<GameObject> items = Items();
        Assert.Equal(3, items.Count);
        // On the master the items are network objects owned by the scene: no owner, yet IsMine is
        // true, and each has its own view ID.
        Assert.All(items, i => Assert.True(i.GetPhotonView().IsMine && i.GetPhotonView().Owner == null));
        Assert.Equal(items.Count, items.Select(i => i.GetPhotonView().ViewID).Distinct().Count());
        generator.ForceItemsOutOfChest(chest.chestIndex, new int[0]);
        // Two OpenChest triggers are expected, one from ChestOpened and one from
        // ForceItemsOutOfChest for the same index.
        Assert.Equal(new[] { "OpenChest", "OpenChest" }, chest.GetComponent<Animator>().triggers);
    }

    [Fact]
    public void TheMatchOpensTheDropMapAndLandsThePlayerAtThePin()
    {
        Load("GameIsland");
        StartMatch startMatch = Find<StartMatch>("Start Match");
        GameObject mapPanel = GameObject.Find("Map Cam").transform.GetChild(0).gameObject;
        Assert.True(GridHandler.initializing && startMatch.StaticLoadingScreen.activeSelf && !mapPanel.activeSelf);
        Engine.Run(0.2f);
        Assert.False(GridHandler.initializing || startMatch.StaticLoadingScreen.activeSelf);
        Assert.True(mapPanel.activeSelf && startMatch.spawningPlayer);

        Input.Click(1350, 600);
        Engine.Run(20.1f);
        // The click at (1350, 600) picks the drop point; after 20.1 s the player must stand at
        // that spot and a llama must exist.
        Assert.True(Vector3.Distance(new Vector3(390, 150, 60), GameObject.Find("player(Clone)").transform.position) < 0.01f);
        Assert.NotNull(GameObject.Find("Llama(Clone)"));
        Assert.False(mapPanel.activeSelf || startMatch.spawningPlayer);

        Load("GameIsland");
        Engine.Run(21);
        Vector3 landing = GameObject.Find("player(Clone)").transform.position;
        // With no click, the player must still land after 21 s, at height 450 and within 500 of
        // the centre on x and z.
        Assert.True(landing.y == 450 && Math.Abs(landing.x) <= 500 && Math.Abs(landing.z) <= 500, landing.ToString());
    }

    [Fact]
    public void OnlineTheMatchWaitsForTheOtherPlayersToLoad()
    {
        Online(0);
        Load("GameIsland");
        StartMatch startMatch = Find<StartMatch>("Start Match");
        Engine.Run(1);
        Assert.True(startMatch.StaticLoadingScreen.activeSelf);
        PhotonNetwork.CurrentRoom.AddPlayer().CustomProperties["loading"] = true;
        Engine.Run(1);
        Assert.True(startMatch.StaticLoadingScreen.activeSelf);
        // The loading screen stays while any player's loading flag is true; clearing it must
        // release the match within one step.
        PhotonNetwork.CurrentRoom.Players[2].CustomProperties["loading"] = false;
        Engine.Step();
        Assert.False(startMatch.StaticLoadingScreen.activeSelf);
        Assert.True(startMatch.spawningPlayer);
    }
}
