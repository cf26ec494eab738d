/*
 * Connects to the Photon cloud, puts the player in a room and keeps the shared match start time.
 * Submit uses the typed class code as the AppVersion, which Photon uses to keep players apart.
 * Connect then either joins a random room or connects first and joins from OnConnectedToMaster,
 * and a failed join creates a room instead. OnJoinedRoom spawns the player; on the master client
 * it also sends a game seed. A start time of -1 means no countdown, and SetMatchStartTime,
 * received by RPC, starts or cancels LobbyUI's countdown on each client.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

#pragma warning disable CS0618 // Type or member is obsolete

public class Launcher : MonoBehaviourPunCallbacks
{
    public enum CloudRegion
    {
        USEast,
        USWest,
        Europe,
        CanadaEast
    }

    public CloudRegion cloudRegion;

    #region Public Variables
    public Dictionary<CloudRegion, string> cloudRegionTokens = new Dictionary<CloudRegion, string>()
    {
        { CloudRegion.USEast, "us" },
        { CloudRegion.USWest, "usw" },
        { CloudRegion.Europe, "eu" },
        { CloudRegion.CanadaEast, "cae" }
    };

    #endregion
    #region Private Variables

    private string _gameVersion = "1";

    public GameObject testPlayer;

    public bool testPlay = false;

    public int maxPlayersPerRoom = 9;

    public TMPro.TMP_InputField classIDField;

    public TMPro.TMP_Text joinErrorMessage;

    public LobbyPanelHandler handler;

    public LobbyUI lobbyUI;

    public float matchStartTime = -1;

    public GameGenerator gameGenerator;

    #endregion

    void Awake()
    {
        PhotonNetwork.AutomaticallySyncScene = true;
        // Chests are numbered from this static counter, so it restarts at zero here and chestIndex
        // values in chest RPCs keep pointing at the same chest.
        LootRandomizer.chestIndex = 0;

        // The region has to be fixed before ConnectUsingSettings runs; FixedRegion makes PUN use
        // that region instead of picking the best one.
        if (cloudRegionTokens.TryGetValue(cloudRegion, out string region))
        {
            PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = region;
        }
    }

    public void Connect()
    {
        // When already connected the join happens here; otherwise it waits for
        // OnConnectedToMaster.
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion = _gameVersion;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster() was called by PUN");
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogWarningFormat("OnDisconnected() was called by PUN with reason {0}", cause);
        ErrorLogger.WriteToLog("OnDisconnected() was called by PUN with reason " + cause);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRandomFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom");
        ErrorLogger.WriteToLog("OnJoinRandomFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom");

        // The byte cast keeps only the low eight bits, so 9 stays 9 but values above 255 wrap; a
        // null room name lets the server pick a unique one.
        RoomOptions ro = new RoomOptions();
        ro.MaxPlayers = (byte)maxPlayersPerRoom;
        PhotonNetwork.CreateRoom(null, ro, null);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("Region: " + PhotonNetwork.CloudRegion);
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room.");
        // Test play spawns a plain local prefab and skips both the seed and the networked player.
        if (testPlay == true && testPlayer != null)
        {
            Instantiate(testPlayer, new Vector3(0, 200, 0), Quaternion.identity);
        }
        else
        {
            if(PhotonNetwork.IsMasterClient)
            {
                int seed = gameGenerator.GenerateSeed();
                gameGenerator.SendRandomSeed(seed);
            }
            // PhotonNetwork.Instantiate creates the "player" prefab by name on every client in the
            // room; SendRate is in updates per second.
            PhotonNetwork.Instantiate("player", new Vector3(0, 200, 0), Quaternion.identity, 0);
            PhotonNetwork.SendRate = 7;
        }
    }

    public void Submit()
    {
        _gameVersion = classIDField.text.ToUpper();
        print(_gameVersion);
        // Uppercasing means letter case cannot split players: "abc1234" becomes "ABC1234" and
        // passes with 7 characters, while "abc12" shows the error and does not connect.
        if (_gameVersion.Length < 7)
        {
            joinErrorMessage.gameObject.SetActive(true);
        }
        else
        {
            joinErrorMessage.gameObject.SetActive(false);
            PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion = _gameVersion;
            Connect();
            handler.SetInLobbyPanelActive();
        }
    }

    public float GetMatchStartTime()
    {
        return matchStartTime;
    }

    public void StartMatch()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // AutomaticallySyncScene, set in Awake, makes the other clients load the same scene
            // after the master does.
            PhotonNetwork.LoadLevel("GameIsland");
        }
    }

    public void ResetMatchStartTime()
    {
        matchStartTime = -1.0f;
        PhotonDebugger.IncrementNumberOfMessages("match start time");
        // OthersBuffered skips this client, so the caller must cancel its own countdown, while
        // later joiners still receive the reset.
        photonView.RPC("SetMatchStartTime", RpcTarget.OthersBuffered, -1.0f);
    }

    [PunRPC]
    public void SetMatchStartTime(float startTime)
    {
        LootRandomizer.chestIndex = 0;
        matchStartTime = startTime;

        // -1 is the value ResetMatchStartTime sends to cancel. A start time still in the future
        // starts the countdown; one that has already passed is only stored.
        if(startTime == -1.0f)
        {
            lobbyUI.cancelCountdown = true;
        }
        else if(PhotonNetwork.Time < startTime)
        {
            StartCoroutine(lobbyUI.CountdownToStart());
        }
    }
}
