/*
 * Tests that run scenes through the GameTest helpers: Load opens a scene, Find fetches a named
 * component, and Engine steps, runs or quits the game loop. The tests cover the error log file,
 * scene helpers that switch colliders, UI and player spawns, grid building with block placement,
 * and clearing a Generator's lists.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PartsTests : GameTest
{
    /// <summary>
    /// Accepts a node only while it holds no block, so the same node validates before placement and
    /// fails after it.
    /// </summary>
    class FloorBlock : Block
    {
        public override bool Validate(GridNode gridNode, Transform gizmo)
        {
            return gridNode.block == null;
        }
    }

    [Fact]
    public void TheErrorLogKeepsErrorsAndExceptionsUntilTheEnd()
    {
        // The log is deleted first so the text read at the end comes only from this run;
        // File.Delete does not throw when the file is absent.
        string path = Path.Combine(Environment.CurrentDirectory, "log.txt");
        File.Delete(path);
        Load("Launcher");
        ErrorLogger logger = Find<ErrorLogger>("Error Logger");
        Debug.LogError("first error");
        Debug.LogException(new InvalidOperationException("first exception"));
        Debug.Log("plain log");
        Debug.LogWarningFormat("warning {0}", 1);
        ErrorLogger.WriteToLog("written once");
        // Both flags are set before the engine runs; the checks below expect each of the two
        // testing lines exactly once.
        logger.logError = logger.logException = true;
        Engine.Run(0.1f);
        Engine.Quit();

        string log = File.ReadAllText(path);
        Assert.StartsWith("Welcome to the error log!", log);
        Assert.Contains("first error", log);
        Assert.Contains("InvalidOperationException: first exception", log);
        Assert.DoesNotContain("plain log", log);
        Assert.DoesNotContain("warning 1", log);
        // Assert.Single fails on zero or on two or more matching lines, so a repeated write is
        // caught.
        foreach (string once in new[] { "written once", "testing log error handling", "testing exception handling" })
        {
            Assert.Single(log.Split('\n'), line => line.Contains(once));
        }
        // Carriage returns are stripped so the footer matches whether lines end in \r\n or \n.
        Assert.EndsWith("END OF EXECUTION\n////////////////\n\n", log.Replace("\r", ""));
    }

    [Fact]
    public void SceneHelpersActOnlyWhereTheyAreMeantTo()
    {
        Load("Launcher");
        Find<ExploreModeActivate>("Explore").ExploreLevels();
        Engine.Step();
        Assert.Equal("GameIsland", SceneManager.GetActiveScene().name);
        // Append adds the box itself to its direct children, so the root collider is checked as
        // well.
        Assert.All(GameObject.Find("Bounds Box").transform.Cast<Transform>().Append(GameObject.Find("Bounds Box").transform),
            t => Assert.False(t.GetComponent<Collider>().enabled));

        Load("Tutorial Island");
        Assert.Equal(new Vector3(72, 0, 105), GameObject.Find("player(Clone)").transform.position);
        Assert.False(GameObject.Find("Level Editor").GetComponent<LevelEditor>().dummyPlayer.activeSelf);
        GameObject bounds = new GameObject("Bounds Box");
        bounds.AddComponent<TurnOffBounds>();
        bounds.AddComponent<Collider>();
        TutorialIsland tutorial = Find<TutorialIsland>("Tutorial");
        // Index 9 is past the five prompts checked below, and the test expects it to leave every
        // prompt and panel inactive.
        tutorial.ActivateText(9);
        Assert.DoesNotContain(tutorial.prompts.Append(tutorial.barsUI).Append(tutorial.mapUI).Append(tutorial.inventoryUI), o => o.activeSelf);
        // Index 2 should show only prompt 2 and the map panel, and one step later the new bounds
        // collider is enabled.
        tutorial.ActivateText(2);
        Engine.Step();
        Assert.True(bounds.GetComponent<Collider>().enabled);
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, 5).Where(i => tutorial.prompts[i].activeSelf));
        Assert.Equal((false, true, false), (tutorial.barsUI.activeSelf, tutorial.mapUI.activeSelf, tutorial.inventoryUI.activeSelf));

        Load("Launcher");
        // One tester gets a player prefab and one gets none: the first should place a player at
        // (0, 200, 0), and the second should log the missing-player message.
        new GameObject("Tester").AddComponent<LevelTester>().testPlayer = Scenes.player;
        new GameObject("Empty Tester").AddComponent<LevelTester>();
        Engine.Step();
        Assert.Equal(new Vector3(0, 200, 0), GameObject.Find("player(Clone)").transform.position);
        Assert.Contains("Log: There is no Test Player. Please attach a Test Player prefab to this script.", logs);
    }

    [Fact]
    public void ABlockIsBuiltOnAGridNodeAndTheNodeKeepsIt()
    {
        GameObject holder = new GameObject("Grid");
        holder.transform.position = new Vector3(5, 0, 5);
        Grid grid = holder.AddComponent<Grid>();
        GridHandler handler = holder.AddComponent<GridHandler>();
        // InitializeGrid is a coroutine, so 0.2 seconds of engine time pass before the
        // initializing flag is checked.
        handler.StartCoroutine(handler.InitializeGrid());
        Engine.Run(0.2f);
        Assert.False(GridHandler.initializing);
        Assert.Equal(100, grid.nodes.Count);
        Assert.Equal(new Vector3(-40, 0, -40), grid.nodes[0].center);

        FloorBlock block = holder.AddComponent<FloorBlock>();
        block.blockObject = Scenes.llama;
        GridNode node = grid.nodes[11];
        Assert.True(block.Validate(node, holder.transform));
        block.CreateBlock(node, Quaternion.identity);
        // CreateBlock must store its object on the node at the node's center, which is why
        // Validate then returns false.
        Assert.Same(block.createdBlock, node.block);
        Assert.Equal(node.center, node.block.transform.position);
        Assert.False(block.Validate(node, holder.transform));

        Generator generator = new Generator();
        generator.levels.Add(Scenes.levels[0]);
        generator.wands.Add(Scenes.wands[0]);
        generator.Clear();
        Assert.Empty(generator.levels.Concat(generator.wands).Concat(generator.prefabObjects.SelectMany(l => l)));
        // SequenceEqual compares the lists by reference, so prefabObjects must hold these exact
        // four lists in this order for Clear to empty them all.
        Assert.True(generator.prefabObjects.SequenceEqual(new[] { generator.levels, generator.hairStyles, generator.wands, generator.testLevels }));
    }
}
