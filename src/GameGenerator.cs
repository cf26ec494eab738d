/*
 * Builds the match map from a shared random seed. It places nine distinct level prefabs on a 3 by
 * 3 grid, fixes their layers and tags, and then starts grid initialisation. Awake seeds locally
 * when offline or reuses the static seed when connected. SendRandomSeed broadcasts a seed so every
 * client runs the same Random sequence and gets the same layout. It also routes loot chest RPCs to
 * chests found by chestIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.AI;

public class GameGenerator : MonoBehaviour
{
    [SerializeField]

    public Generator generator;
    public bool generateLevels = true;
    private List<Vector3> levelLocations;

    public List<int> levels;

    public List<GameObject> potions;

    /// <summary>
    /// Static, so the seed outlives scene loads. Awake in a networked level reapplies it, and
    /// SetRandomToOldSeed restarts the sequence from it.
    /// </summary>
    private static int oldSeed;

    private List<LootChestScript> lootChests;

    private PhotonView view;

    public GridHandler gridHandler;

    private void Awake()
    {
        view = GetComponent<PhotonView>();
        lootChests = new List<LootChestScript>();

        // Nothing is generated unless the generator has at least nine levels and one of each
        // player and wand asset.
        if (CheckForAssets()) {
            int randomSeed = GenerateSeed();

            //In a level, room set 
            if(view && PhotonNetwork.IsConnected)
            {
                if (SceneManager.GetActiveScene().name != "Launcher")
                {
                    // In a networked non-Launcher scene, the seed stored by an earlier
                    // SetRandomSeed is reused so this client matches the others.
                    SetRandomSeed(oldSeed);
                    return;
                }
            }

            //using generator, not in photon
            if (!PhotonNetwork.IsConnected)
            {
                if (SceneManager.GetActiveScene().name != "Launcher")
                {
                    SetRandomSeed(randomSeed);
                }
            }
        }
    }

    public void SendRandomSeed(int randomSeed)
    {
        PhotonDebugger.IncrementNumberOfMessages("seed");

        if (!view) { view = GetComponent<PhotonView>(); }
        // OthersBuffered keeps the call on the server so players who join later also receive the
        // seed, then the sender applies it locally.
        view.RPC("SetRandomSeed", RpcTarget.OthersBuffered, randomSeed);
        SetRandomSeed(randomSeed);
    }

    [PunRPC]
    void SetRandomSeed(int randomSeed)
    { 
        oldSeed = randomSeed;
        // The seed must be set before BeginGeneratingLevels, because the level picks draw from
        // Unity's Random in order.
        UnityEngine.Random.InitState(randomSeed);
        BeginGeneratingLevels();
    }
    
    public static int GetOldRandomSeed()
    {
        return oldSeed;
    }

    public static void SetRandomToOldSeed() {
        UnityEngine.Random.InitState(oldSeed);
    }

    public int GenerateSeed()
    {
        int msec = DateTime.Now.Millisecond;
        int secs = DateTime.Now.Second;
        int mins = DateTime.Now.Minute;
        // Concatenates zero-padded minute, second and millisecond: 12 min, 5 s, 37 ms gives
        // "12050037", which parses to 12050037.
        string randomSeed = mins.ToString("00") + secs.ToString("00") + msec.ToString("0000");
        return int.Parse(randomSeed);
    }

    void GenerateLevel()
    {
        levelLocations = new List<Vector3>();
        //generate a 3 by three grid to spawn levels in
        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                // Order is i outer, j inner: (-400,0,-400), (-400,0,0), (-400,0,400), (0,0,-400)
                // and so on.
                levelLocations.Add(new Vector3(400 * i, 0, 400 * j));
            }
        }

        // The levels field becomes a pool of indexes; each pick is removed, so the nine choices
        // are distinct and the unused indexes remain afterwards.
        levels = Enumerable.Range(0, generator.levels.Count).ToList();
        int[] randomLevels = new int[9];

        //generate a list of random levels
        for (int i = 0; i < 9; i++)
        {
            int index = UnityEngine.Random.Range(0, levels.Count);
            randomLevels[i] = levels[index];
            levels.Remove(levels[index]);
        }
        GenerateLevelFromIndexes(randomLevels);
    }

    void BeginGeneratingLevels()
    {
        // Resets the material index before the grid is built.
        MaterialDrainValue.ResetCurrentMaterialIndex();
        if (generateLevels)
        {
            if (SceneManager.GetActiveScene().name != "Launcher")
            {
                GenerateLevel();
            }
        }
        // Grid initialisation starts even when level generation is switched off or the scene is
        // Launcher.
        StartCoroutine(gridHandler.InitializeGrid());
    }

    void GenerateLevelFromIndexes(int[] indexes)
    {
        for (int i = 0; i < 9; i++)
        {
            GameObject level = Instantiate(generator.levels[indexes[i]], levelLocations[i], Quaternion.Euler(Vector3.zero), this.transform);
            SetLayerAndTagRecursively(level, "Environment");
        }
        // Levels are children of this transform, so moving it shifts the whole map by (-10,0,-10).
        this.transform.position = new Vector3(-10, 0, -10);
    }

    /// <summary>
    /// Sets the layer and a tag of the same name on the object and its descendants. Children on the
    /// Level Editor layer, or tagged Wand or Potion, are skipped along with their whole subtrees.
    /// </summary>
    void SetLayerAndTagRecursively(GameObject obj, string layerName)
    {
        int layerNumber = LayerMask.NameToLayer(layerName);
        if (null == obj) { return; }
        obj.layer = layerNumber;
        obj.tag = layerName;

        foreach (Transform child in obj.transform)
        {
            if (null == child || child.gameObject.layer == LayerMask.NameToLayer("Level Editor") || child.gameObject.tag == "Wand" || child.gameObject.tag == "Potion") { continue; }

            SetLayerAndTagRecursively(child.gameObject, layerName);
        }
    }

    bool CheckForAssets()
    {
        if (generator.levels.Count < 9)
        {
            // Tops up the level list from testLevels until it reaches nine; the added entries stay
            // in generator.levels.
            for (int i = 0; i < generator.testLevels.Count; i++)
            {
                generator.levels.Add(generator.testLevels[i]);
                if (generator.levels.Count == 9) { break; }
            }

            if (generator.levels.Count < 9)
            {
                Debug.LogError("You need at least nine (9) levels to generate a map. Please add more levels (Prefab) to the Assets/Levels folder.");
                return false;
            }
        }


        if (generator.wands.Count < 1)
        {
            Debug.LogError("You need at least one (1) wand to generate a map. Please add more wands (Prefab) to the Assets/Wands folder.");
            return false;
        }


        if (generator.hairStyles.Count < 1)
        {
            Debug.LogError("You need at least one (1) hairstyle to generate a player. Please add more hairstyles (Prefab) to the Assets/HairStyles folder.");
            return false;
        }


        if (generator.hairColors.Count < 1)
        {
            Debug.LogError("You need at least one (1) haircolor to generate a player. Please add more haircolors (Material) to the Assets/HairColors folder.");
            return false;
        }


        if (generator.playerTextures.Count < 1)
        {
            Debug.LogError("You need at least one (1) player texture to generate a player. Please add more player textures (Texture) to the Assets/Textures/PlayerTextures folder.");
            return false;
        }
        return true;
    }

    void Update()
    {
    }

    [PunRPC]
    public void ChestOpened(int chestIndex) {
        // Chest lookup is lazy: the list is filled on the first chest RPC, since chests are
        // spawned by the generated levels.
        if (lootChests.Count <= 0) { GetLootChests(); }

        LootChestScript chest = GetChest(chestIndex);

        if (!chest) { return; }

        chest.ReleaseTheItems();
    }

    [PunRPC]
    public void ForceItemsOutOfChest(int chestIndex, int[] viewIDs) {
        if (lootChests.Count <= 0) { GetLootChests(); }

        LootChestScript chest = GetChest(chestIndex);
        if (!chest) { return; }

        chest.ForceItemsOutOfChest(viewIDs);
    }

    private LootChestScript GetChest(int chestIndex) {
        if (lootChests.Count <= 0) {
            Debug.Log("No Chests are in the list");
            return null;
        }
        LootChestScript chest = lootChests.Find(lootChest => lootChest.chestIndex == chestIndex);

        if (!chest) {
            Debug.Log("No chest found with that index");
            return null;
        }

        return chest;
    }

    /// <summary>
    /// Collects chests tagged LootChest that carry a LootChestScript; tagged objects without the
    /// script are ignored.
    /// </summary>
    private void GetLootChests() {
        var objects = GameObject.FindGameObjectsWithTag("LootChest");
        for (var i = 0; i < objects.Length; i++) {
            LootChestScript lc = objects[i].GetComponent<LootChestScript>();
            if (lc) { lootChests.Add(lc); }
        }
    }
}
