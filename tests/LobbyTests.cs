/*
 * Tests the launcher and lobby: class-code validation and joining a class room, the master's
 * countdown that closes the room and loads the island, and handing the countdown over when the
 * master changes. Each test submits a code through the Submit helper, which runs one step, and
 * reads the launcher's and lobby UI's state.
 */
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : GameTest
{
    static Launcher Submit(string classCode)
    {
        Launcher launcher = Find<Launcher>("Launcher");
        launcher.classIDField.text = classCode;
        launcher.Submit();
        Engine.Step();
        return launcher;
    }

    [Fact]
    public void JoiningAClassConnectsToItsOwnRoomAndSpawnsThePlayer()
    {
        Load("Launcher");
        Launcher launcher = Submit("abc123");
        // A code such as abc123 is refused: the error is shown and no connection is made.
        Assert.True(launcher.joinErrorMessage.gameObject.activeSelf);
        Assert.False(PhotonNetwork.IsConnected);

        Submit("class12");
        Assert.False(launcher.joinErrorMessage.gameObject.activeSelf);
        // The accepted code, upper-cased, becomes the app version, which keeps each class in its
        // own rooms.
        Assert.Equal("CLASS12", PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion);
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.Equal(9, PhotonNetwork.CurrentRoom.MaxPlayers);
        Assert.False(launcher.handler.joinPanelHolder.activeSelf);
        Assert.True(launcher.handler.gameplayHolder.activeSelf && launcher.handler.lobbyHolder.activeSelf);
        int seed = GameGenerator.GetOldRandomSeed();
        // The seed must read as minutes, seconds and milliseconds packed as mmssmmmm. For example,
        // 5300042 gives 5300042 / 1000000 = 5 minutes, 530 % 100 = 30 seconds and 42 ms.
        Assert.True(seed / 1000000 < 60 && seed / 10000 % 100 < 60 && seed % 10000 < 1000, seed + " is not mmssmmmm");
        GameObject player = GameObject.Find("player(Clone)");
        Assert.Equal(new Vector3(0, 200, 0), player.transform.position);
        Assert.True(player.GetPhotonView().IsMine);

        PhotonNetwork.Reset();
        Load("Launcher");
        launcher = Find<Launcher>("Launcher");
        // With testPlay set, the chosen test prefab (here the llama) spawns at the same point
        // instead of the usual player.
        launcher.testPlay = true;
        launcher.testPlayer = Scenes.llama;
        Submit("class12");
        Assert.Equal(new Vector3(0, 200, 0), GameObject.Find("Llama(Clone)").transform.position);
        Assert.Null(GameObject.Find("player(Clone)"));
    }

    [Fact]
    public void TheMastersCountdownClosesTheRoomAndLoadsTheIsland()
    {
        Load("Launcher");
        Launcher launcher = Submit("class12");
        LobbyUI lobby = Find<LobbyUI>("Lobby UI");
        Room room = PhotonNetwork.CurrentRoom;
        room.AddPlayer();
        Engine.Step();
        Assert.Equal("Players 2/9", lobby.playerCount.text);

        Input.Press(KeyCode.M);
        Engine.Run(0.04f);
        Assert.True(lobby.coutdownTimer.gameObject.activeSelf);
        Assert.Equal("20", lobby.coutdownTimer.text);
        // Starting the countdown closes and hides the room so no one joins mid-start.
        Assert.False(room.IsOpen || room.IsVisible);
        Assert.False(lobby.hostStartButton.activeSelf);
        Assert.True(lobby.hostCancelButton.activeSelf);

        Input.Press(KeyCode.M);
        Engine.Run(0.04f);
        Assert.False(lobby.countingDown);
        Assert.False(lobby.coutdownTimer.gameObject.activeSelf);
        Assert.True(room.IsOpen && room.IsVisible);
        // Cancelling resets the shared start time to -1 and reopens the room.
        Assert.Equal(-1, launcher.GetMatchStartTime());
        Assert.True(lobby.hostStartButton.activeSelf);

        lobby.Host();
        Engine.Run(19);
        Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
        // After 19 s the scene is still the launcher; after another 1.1 s, past the 20 s count,
        // the island must be loaded behind the loading screen.
        Engine.Run(1.1f);
        Assert.True(lobby.StaticLoadingScreen.activeSelf);
        Assert.Equal("GameIsland", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OnlyTheMasterHostsAndANewMasterRestartsTheCountdown()
    {
        Load("Launcher");
        Launcher launcher = Submit("class12");
        LobbyUI lobby = Find<LobbyUI>("Lobby UI");
        Player other = PhotonNetwork.CurrentRoom.AddPlayer();
        PhotonNetwork.SetMasterClient(other);
        Input.Press(KeyCode.M);
        // While another client is master, M must start nothing, and neither host button shows.
        Engine.Step();
        Assert.False(lobby.countingDown);
        Assert.False(lobby.hostStartButton.activeSelf || lobby.hostCancelButton.activeSelf);

        // The other master's buffered start reaches this client.
        launcher.SetMatchStartTime((float)PhotonNetwork.Time + 20);
        Engine.Run(5);
        float firstStart = launcher.GetMatchStartTime();
        PhotonNetwork.CurrentRoom.RemovePlayer(other);
        Engine.Step();
        Assert.True(PhotonNetwork.IsMasterClient && lobby.countingDown);
        // When the master leaves, this client becomes master and restarts a full 20 s count from
        // now, later than the start it received before.
        Assert.Equal((float)PhotonNetwork.Time + 20, launcher.GetMatchStartTime(), 2);
        Assert.True(launcher.GetMatchStartTime() > firstStart);
    }
}
