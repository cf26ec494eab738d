using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and network with the start's scenes and prefabs, and
/// collects what the game logs.
/// </summary>
public abstract class GameTest
{
    protected readonly List<string> logs = new List<string>();

    protected GameTest()
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        Scenes.Register();
        Application.logMessageReceivedThreaded += (message, stackTrace, type) => logs.Add(type + ": " + message);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// Connected, in a new room of 9 with this client as master, and the other clients joined.
    /// </summary>
    protected static List<Player> Online(int otherPlayers)
    {
        PhotonNetwork.ConnectUsingSettings();
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 9 }, null);
        List<Player> others = new List<Player>();
        for (int i = 0; i < otherPlayers; i++)
        {
            others.Add(PhotonNetwork.CurrentRoom.AddPlayer());
        }
        return others;
    }

    /// <summary>
    /// Another client's avatar at a place of its own.
    /// </summary>
    protected static GameObject Avatar(Player owner, Vector3 position)
    {
        GameObject avatar = Object.Instantiate(Scenes.player, position, Quaternion.identity);
        avatar.GetPhotonView().Owner = owner;
        return avatar;
    }
}
