/*
 * Tests the match on the island: the round ending and the return to the lobby, spectating with the
 * camera following, the storm and player-count HUD, and the disco ball's and llama's animation.
 * Online tests use IslandWithOthers: the first other client is kept loading so the local player
 * never spawns, and only remote avatars stand on the island.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// The island with the other clients' avatars, while one of them is still loading, so the
    /// local player is not spawned.
    /// </summary>
    static List<GameObject> IslandWithOthers(int count)
    {
        List<Player> others = Online(count);
        others[0].CustomProperties["loading"] = true;
        Load("GameIsland");
        // Avatars stand 100 apart along x: 100, 200, 300 and so on.
        return others.Select((p, i) => Avatar(p, new Vector3(100 * (i + 1), 0, 0))).ToList();
    }

    [Fact]
    public void TheRoundEndsOnceAndALocalPlayerWhoIsOutWatchesAnother()
    {
        GameObject other = IslandWithOthers(1)[0];
        GameLogicManager manager = Find<GameLogicManager>("Game Logic");
        Engine.Step();
        // With no local player, a remote avatar must be the one being watched.
        Assert.True(other.GetComponent<PlayerBase>().IsSpectating());
        Assert.False(manager.roundOverDisplay.roundOverPanel.activeSelf);

        // In a room of two, one player defeated must end the round and show the panel.
        Find<DefeatedCounterDisplay>("Game Logic").SetDefeatedPlayersCount(1);
        Engine.Step();
        Assert.True(manager.roundOverDisplay.IsRoundOver() && manager.roundOverDisplay.roundOverPanel.activeSelf);
        manager.roundOverDisplay.roundOverPanel.SetActive(false);
        Engine.Step();
        // A panel closed by hand must stay closed, so the round-over display fires only once.
        Assert.False(manager.roundOverDisplay.roundOverPanel.activeSelf);

        manager.ReturnToLobby();
        Engine.Step();
        Assert.False(PhotonNetwork.IsConnected || PhotonNetwork.InRoom);
        Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ASpectatorStepsThroughThePlayersAndTheCameraFollows()
    {
        List<GameObject> others = IslandWithOthers(3);
        SpectatorController spectator = Find<SpectatorController>("Game Logic");
        Transform pivot = GameObject.Find("Camera Pivot").transform;
        spectator.SpectateAnyPlayer();
        int watched = 0;
        foreach (var (key, step) in new[] { (KeyCode.D, 1), (KeyCode.D, 1), (KeyCode.D, 1), (KeyCode.A, -1), (KeyCode.A, -1) })
        {
            Input.Press(key);
            Engine.Run(0.04f);
            // Adding 3 before the modulo keeps the index non-negative when stepping back: D, D, D,
            // A, A gives 1, 2, 0, 2, 1.
            watched = (watched + step + 3) % 3;
            // Exactly one avatar may be watched at a time, and the camera pivot sits on it.
            Assert.Equal(new[] { watched }, Enumerable.Range(0, 3).Where(i => others[i].GetComponent<PlayerBase>().IsSpectating()));
            Assert.Equal(others[watched].transform.position, pivot.position);
        }
    }

    [Fact]
    public void TheHudShowsTheStormTimerAndThePlayerCounts()
    {
        Load("GameIsland");
        CircleTimeDisplay storm = Find<CircleTimeDisplay>("Game Logic");
        Engine.Step();
        Assert.Equal("", storm.circleTimerGameplayText.text);
        Assert.Equal(storm.waitingColor, storm.backgroundColor.color);
        storm.SetNextStormTime(125.7f);
        storm.SetStormWaiting(false);
        Engine.Step();
        Assert.Equal(("2:05", "2:05"), (storm.circleTimerGameplayText.text, storm.circleTimerSpectatorText.text));
        Assert.Equal(storm.activeColor, storm.backgroundColor.color);
        PhotonNetwork.ConnectUsingSettings();
        // A storm time already past must show 0:00.
        storm.SetNextStormTime((float)PhotonNetwork.Time - 1);
        Engine.Step();
        Assert.Equal("0:00", storm.circleTimerGameplayText.text);

        PlayersRemainingDisplay remaining = Find<PlayersRemainingDisplay>("Game Logic");
        // Offline, the remaining-player count reads -1.
        Assert.Equal(-1, remaining.GetRemainingPlayers());
        PhotonNetwork.Disconnect();
        IslandWithOthers(3);
        remaining = Find<PlayersRemainingDisplay>("Game Logic");
        DefeatedCounterDisplay defeated = Find<DefeatedCounterDisplay>("Game Logic");
        defeated.SetDefeatedPlayersCount(2);
        Engine.Step();
        Assert.Equal(("2", "2"), (defeated.defeatedPlayersCountGameplayText.text, defeated.defeatedPlayersCountSpectatorText.text));
        // The room holds this client and three others, four players; with 2 defeated, 2 remain.
        Assert.Equal(("2", "2"), (remaining.playersRemainingGameplayText.text, remaining.playersRemainingSpectatorText.text));
    }

    [Fact]
    public void TheDiscoBallSpinsFlashesAndTiltsAndTheLlamaChangesColour()
    {
        GameObject ball = Object.Instantiate(Scenes.levels[0].transform.Cast<Transform>().First(t => t.name == "Disco Ball").gameObject, Vector3.zero, Quaternion.identity);
        ball.transform.localScale = new Vector3(2, 2, 2);
        List<Light> lights = ball.GetComponent<DiscoBall>().lights;
        Engine.Step();
        // The ball is scaled by 2 before its first step; each light's range must come out as 15.
        Assert.All(lights, l => Assert.Equal(15, l.range));
        Assert.Equal(new[] { Color.HSVToRGB(0, 1, 1), Color.HSVToRGB(.3f, 1, 1), Color.HSVToRGB(.6f, 1, 1) }, lights.Select(l => l.color));
        Engine.Step();
        Assert.Equal(new[] { 59.75f, 45.25f, 52.75f }, lights.Select(l => l.transform.localEulerAngles.x), new FloatComparer());
        // One more step advances the first light's hue by 0.0025, and the lights tilt to different
        // angles.
        Assert.Equal(Color.HSVToRGB(.0025f, 1, 1).g, lights[0].color.g, 4);
        Engine.Run(0.96f);
        // Two steps plus 0.96 s make 1 s in all, over which the ball turns 45 degrees about y.
        Assert.Equal(45, ball.transform.localEulerAngles.y, 2);

        MeshRenderer llama = Object.Instantiate(Scenes.llama, Vector3.zero, Quaternion.identity).GetComponent<MeshRenderer>();
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        Engine.Step();
        llama.GetPropertyBlock(block, 0);
        Assert.Equal(new Color(1, 0, 0), block.GetColor("_Color"));
        Engine.Run(2);
        llama.GetPropertyBlock(block, 0);
        // The llama starts pure red, and 2 s later its red channel is near 0.5.
        Assert.Equal(0.5f, block.GetColor("_Color").r, 2);
    }

    class FloatComparer : IEqualityComparer<float>
    {
        /// <summary>
        /// Equal within 0.01, to absorb rounding in the Euler angles.
        /// </summary>
        public bool Equals(float a, float b) => System.Math.Abs(a - b) < 0.01f;

        /// <summary>
        /// A constant hash keeps every value in one bucket, so Equals alone decides and near values
        /// are never split by hashing.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }
}
