using System;
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What Unity loads from the project's scene and prefab files, built in code with the values that
/// the inspector gives them: the scenes in build order and the prefabs, also as Resources. Art is
/// left blank.
/// </summary>
public static class Scenes
{
    public static GameObject player;
    public static GameObject llama;
    public static List<GameObject> levels = new List<GameObject>();
    public static List<GameObject> wands = new List<GameObject>();
    static List<GameObject> potions = new List<GameObject>();
    static GameObject hairStyle;

    public static void Register()
    {
        // Prefabs come first: the scene builders hand out the player, llama, levels, wands,
        // potions and hair style, and a scene is built only when it loads.
        BuildPrefabs();
        Engine.AddScene("Launcher", BuildLauncher);
        Engine.AddScene("GameIsland", BuildGameIsland);
        Engine.AddScene("Tutorial Island", BuildTutorialIsland);
    }

    static void BuildPrefabs()
    {
        // Built like a scene object, then Prefab takes it and its children out of the scene, so it
        // never wakes and only serves as a copy source.
        player = new GameObject("player") { tag = "Player" };
        player.AddComponent<PlayerBase>();
        player.AddComponent<PhotonView>();
        player.AddComponent<Collider>();
        Prefab(player, "player");

        llama = new GameObject("Llama");
        llama.AddComponent<Llama>();
        llama.AddComponent<MeshRenderer>();
        Prefab(llama, null);

        // Clearing keeps the lists at one set of prefabs when Register runs again after
        // Engine.Reset, which empties Resources but not these static fields.
        wands.Clear();
        // One wand per Rarity value, each also loadable by the path "Wands/" plus its name.
        foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
        {
            GameObject wand = Item(rarity + " Wand", "Wand");
            // Relies on the wand field being filled when the component is added, as Unity's
            // serializer does.
            wand.AddComponent<WandScript>().wand.rarity = rarity;
            wands.Add(Prefab(wand, "Wands/" + wand.name));
        }
        potions.Clear();
        foreach (string kind in new[] { "Health", "Mana", "Speed", "Shield" })
        {
            GameObject potion = Item(kind + " Potion", "Potion");
            potion.AddComponent<DisplayPotion>();
            potions.Add(Prefab(potion, "Potions/" + potion.name));
        }

        // No resource path: like the llama and the levels, it is reached only through the
        // references handed out below.
        hairStyle = Prefab(new GameObject("Short Hair"), null);

        levels.Clear();
        // Nine sections, "Level 1" to "Level 9"; list position 0 holds level 1.
        for (int level = 1; level <= 9; level++)
        {
            levels.Add(Prefab(Section(level), null));
        }
    }

    static GameObject Item(string name, string tag)
    {
        GameObject item = new GameObject(name) { tag = tag };
        item.AddComponent<ItemScript>();
        item.AddComponent<Rigidbody>();
        item.AddComponent<PhotonView>();
        return item;
    }

    /// <summary>
    /// A level section: ground and eight chests in a ring of 100 around its centre. Chests are made
    /// in the Level Editor layer, so they keep their LootChest tag when the section is tagged.
    /// </summary>
    static GameObject Section(int level)
    {
        GameObject section = new GameObject("Level " + level) { tag = "Environment" };
        section.AddComponent<LootRandomizer>();
        Child(section, "Ground");
        // Ring positions, rounded: i = 1 gives angle π/4 and (71, 0, 71); i = 2 gives (100, 0, 0);
        // i = 8 gives angle 2π and (0, 0, 100).
        for (int i = 1; i <= 8; i++)
        {
            GameObject chest = Child(section, "Chest " + level + "." + i);
            chest.tag = "LootChest";
            chest.layer = LayerMask.NameToLayer("Level Editor");
            double angle = i * Math.PI / 4;
            chest.transform.position = new Vector3((float)Math.Round(100 * Math.Sin(angle)), 0, (float)Math.Round(100 * Math.Cos(angle)));
            chest.AddComponent<LootChestScript>().totalItems = 3;
            chest.AddComponent<Animator>().events["OpenChest"] = "ReleaseTheItems";
            chest.AddComponent<Collider>();
        }
        // Only the first section has the disco ball, its three lights and the edge guard.
        if (level == 1)
        {
            GameObject disco = Child(section, "Disco Ball");
            // 20 units above the centre; Child starts it at the section's position.
            disco.transform.position = new Vector3(0, 20, 0);
            DiscoBall ball = disco.AddComponent<DiscoBall>();
            for (int i = 1; i <= 3; i++)
            {
                ball.lights.Add(Child(disco, "Light " + i).AddComponent<Light>());
            }
            Child(section, "Edge Guard").AddComponent<LevelEdgeGuard>();
        }
        return section;
    }

    static GameObject Prefab(GameObject prefab, string resource)
    {
        Engine.Prefab(prefab);
        // A null resource leaves the prefab reachable only by reference, not by Resources.Load.
        if (resource != null)
        {
            Resources.Add(resource, prefab);
        }
        return prefab;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Parent first, then the parent's position, so a child starts at its parent's origin;
        // callers move it afterwards.
        child.transform.parent = parent.transform;
        child.transform.position = parent.transform.position;
        return child;
    }

    static TMP_Text Text(GameObject parent, string name, string text = "")
    {
        TMP_Text component = Child(parent, name).AddComponent<TMP_Text>();
        component.text = text;
        return component;
    }

    static GameObject Inactive(GameObject gameObject)
    {
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Each call adds a new generator to the scene being built; its lists share the same prefab
    /// objects.
    /// </summary>
    static GameGenerator BuildGameGenerator()
    {
        GameObject holder = new GameObject("Game Generator") { tag = "Game Generator" };
        GameGenerator gameGenerator = holder.AddComponent<GameGenerator>();
        holder.AddComponent<PhotonView>();
        gameGenerator.gridHandler = holder.AddComponent<GridHandler>();
        holder.AddComponent<Grid>();
        gameGenerator.generator.levels.AddRange(levels);
        gameGenerator.generator.wands.AddRange(wands);
        gameGenerator.generator.hairStyles.Add(hairStyle);
        gameGenerator.generator.hairColors.Add(new Material { name = "Brown Hair" });
        gameGenerator.generator.playerTextures.Add(new Texture { name = "Robe" });
        gameGenerator.potions.AddRange(potions);
        return gameGenerator;
    }

    static void BuildLauncher()
    {
        Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
        launcher.gameObject.AddComponent<PhotonView>();
        GameObject joinPanel = new GameObject("Join Panel");
        launcher.classIDField = Child(joinPanel, "Class Code").AddComponent<TMP_InputField>();
        launcher.joinErrorMessage = Text(joinPanel, "Join Error", "A class code has at least 7 characters.");
        Inactive(launcher.joinErrorMessage.gameObject);
        GameObject gameplay = Inactive(new GameObject("Gameplay"));
        GameObject lobby = new GameObject("Lobby");

        LobbyUI lobbyUI = new GameObject("Lobby UI").AddComponent<LobbyUI>();
        lobbyUI.coutdownTimer = Text(lobby, "Countdown");
        Inactive(lobbyUI.coutdownTimer.gameObject);
        lobbyUI.playerCount = Text(lobby, "Player Count");
        lobbyUI.hostStartButton = Child(lobby, "Start Button");
        lobbyUI.hostCancelButton = Child(lobby, "Cancel Button");
        // The lobby and gameplay start hidden and the join panel shown, so the launcher opens on
        // the join panel.
        Inactive(lobby);
        lobbyUI.StaticLoadingScreen = Inactive(new GameObject("Loading Screen"));
        LobbyPanelHandler handler = lobbyUI.gameObject.AddComponent<LobbyPanelHandler>();
        handler.joinPanelHolder = joinPanel;
        handler.gameplayHolder = gameplay;
        handler.lobbyHolder = lobby;
        new GameObject("Explore").AddComponent<ExploreModeActivate>();

        // One handler and one generator are shared by the launcher and the lobby UI, and those two
        // point at each other.
        launcher.handler = lobbyUI.handler = handler;
        launcher.lobbyUI = lobbyUI;
        lobbyUI.launcher = launcher;
        launcher.gameGenerator = lobbyUI.gameGenerator = BuildGameGenerator();
        new GameObject("Error Logger").AddComponent<ErrorLogger>();
    }

    static void BuildGameIsland()
    {
        BuildGameGenerator();
        StartMatch startMatch = new GameObject("Start Match").AddComponent<StartMatch>();
        startMatch.playerPrefab = player;
        startMatch.llamaPrefab = llama;
        // Unlike the launcher's, this loading screen starts active.
        startMatch.StaticLoadingScreen = new GameObject("Loading Screen");

        // Looks straight down; one screen pixel is one unit, so the whole island is in view.
        GameObject mapCam = new GameObject("Map Cam") { tag = "Map Cam" };
        mapCam.transform.position = new Vector3(0, 500, 0);
        mapCam.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera camera = mapCam.AddComponent<Camera>();
        // Integer division: 1080 / 2 = 540, so the view spans 1080 units high and 1920 wide.
        camera.orthographicSize = Screen.height / 2;
        mapCam.AddComponent<MapScript>().mapPanel = Inactive(Child(mapCam, "Map Panel"));

        GameObject pivot = new GameObject("Camera Pivot") { tag = "Camera Pivot" };
        Child(pivot, "Main Camera").AddComponent<BasicCameraBehaviour>();

        GameObject gameLogic = new GameObject("Game Logic");
        GameLogicManager manager = gameLogic.AddComponent<GameLogicManager>();
        DefeatedCounterDisplay defeated = gameLogic.AddComponent<DefeatedCounterDisplay>();
        defeated.defeatedPlayersCountGameplayText = Text(gameLogic, "Defeated");
        defeated.defeatedPlayersCountSpectatorText = Text(gameLogic, "Spectator Defeated");
        manager.playersRemainingDisplay = gameLogic.AddComponent<PlayersRemainingDisplay>();
        manager.playersRemainingDisplay.defeatedCounterDisplay = defeated;
        manager.playersRemainingDisplay.playersRemainingGameplayText = Text(gameLogic, "Players Remaining");
        manager.playersRemainingDisplay.playersRemainingSpectatorText = Text(gameLogic, "Spectator Players Remaining");
        manager.roundOverDisplay = gameLogic.AddComponent<RoundOverDisplay>();
        manager.roundOverDisplay.roundOverPanel = Inactive(Child(gameLogic, "Round Over"));
        manager.startMatch = startMatch;
        manager.spectatorController = gameLogic.AddComponent<SpectatorController>();
        CircleTimeDisplay storm = gameLogic.AddComponent<CircleTimeDisplay>();
        storm.circleTimerGameplayText = Text(gameLogic, "Storm Timer");
        storm.circleTimerSpectatorText = Text(gameLogic, "Spectator Storm Timer");
        storm.backgroundColor = Child(gameLogic, "Storm Background").AddComponent<Image>();
        storm.waitingColor = new Color(1, 0.8f, 0);
        storm.activeColor = new Color(0.8f, 0, 0.8f);

        GameObject bounds = new GameObject("Bounds Box");
        bounds.AddComponent<TurnOffBounds>();
        bounds.AddComponent<Collider>();
        // All four walls sit at the box's origin, since Child gives them no offset.
        for (int i = 1; i <= 4; i++)
        {
            Child(bounds, "Wall " + i).AddComponent<Collider>();
        }
        new GameObject("Error Logger").AddComponent<ErrorLogger>();
    }

    static void BuildTutorialIsland()
    {
        TutorialIsland tutorial = new GameObject("Tutorial").AddComponent<TutorialIsland>();
        string[] prompts = { "Welcome to the island!", "These bars show your health and mana.", "Press M for the map.", "Your wands are in the inventory.", "Drink potions from the inventory." };
        foreach (string prompt in prompts)
        {
            // Count is read before Add, so the names run from "Prompt 0" to "Prompt 4".
            tutorial.prompts.Add(Text(tutorial.gameObject, "Prompt " + tutorial.prompts.Count, prompt).gameObject);
        }
        tutorial.barsUI = Child(tutorial.gameObject, "Bars UI");
        tutorial.mapUI = Child(tutorial.gameObject, "Map UI");
        tutorial.inventoryUI = Child(tutorial.gameObject, "Inventory UI");
        // The test player is the prefab itself, not a copy.
        new GameObject("Level Tester").AddComponent<LevelTester>().testPlayer = player;
        LevelEditor editor = new GameObject("Level Editor").AddComponent<LevelEditor>();
        // A bare object with no components.
        editor.dummyPlayer = new GameObject("Dummy Player");
    }
}
