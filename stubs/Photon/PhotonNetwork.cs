// Stand-in for Photon PUN (Photon.Pun): one client in this process, whose server keeps its rooms in
// memory. Not Photon's code: a plain replacement written from this project's calls. Callbacks reach
// the enabled MonoBehaviourPunCallbacks at once, inside the call that causes them; there is no other
// network client, so what is sent to others runs nowhere.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        static readonly List<Room> rooms = new List<Room>();

        public static bool AutomaticallySyncScene;

        public static ServerSettings PhotonServerSettings = new ServerSettings();

        public static int SendRate = 30;

        public static Player LocalPlayer { get; private set; } = new Player(-1);

        public static bool IsConnected { get; private set; }

        public static Room CurrentRoom { get; private set; }

        public static bool InRoom => CurrentRoom != null;

        public static bool IsMasterClient => InRoom && CurrentRoom.MasterClient == LocalPlayer;

        public static string CloudRegion => IsConnected ? PhotonServerSettings.AppSettings.FixedRegion : null;

        /// <summary>
        /// The server's clock: here the engine's.
        /// </summary>
        public static double Time => UnityEngine.Time.unscaledTime;

        public static void ConnectUsingSettings()
        {
            IsConnected = true;
            Callback(c => c.OnConnectedToMaster());
        }

        /// <summary>
        /// Joins an open, visible, not full room of the same AppVersion, else fails.
        /// </summary>
        public static void JoinRandomRoom()
        {
            Room room = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && r.PlayerCount < r.MaxPlayers && r.appVersion == PhotonServerSettings.AppSettings.AppVersion);
            if (room == null)
            {
                Callback(c => c.OnJoinRandomFailed(32760, "No match found"));
                return;
            }
            Join(room);
        }

        public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            Room room = new Room(roomOptions.MaxPlayers, PhotonServerSettings.AppSettings.AppVersion);
            rooms.Add(room);
            Join(room);
        }

        static void Join(Room room)
        {
            LocalPlayer = room.AddPlayer();
            CurrentRoom = room;
            Callback(c => c.OnJoinedRoom());
        }

        public static void LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) { return; }
            CurrentRoom.RemovePlayer(LocalPlayer);
            if (CurrentRoom.PlayerCount == 0) { rooms.Remove(CurrentRoom); }
            CurrentRoom = null;
        }

        public static void Disconnect()
        {
            LeaveRoom();
            IsConnected = false;
            Callback(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static void LoadLevel(string levelName)
        {
            SceneManager.LoadScene(levelName);
        }

        /// <summary>
        /// A copy of the prefab that Resources gives for the name, owned by this client.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            return Spawn(prefabName, position, rotation, LocalPlayer);
        }

        /// <summary>
        /// A copy owned by the room: it is the master client's.
        /// </summary>
        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            return Spawn(prefabName, position, rotation, null);
        }

        static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, Player owner)
        {
            GameObject copy = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
            copy.GetPhotonView().Owner = owner;
            return copy;
        }

        public static bool SetMasterClient(Player masterClientPlayer)
        {
            CurrentRoom.MasterClient = masterClientPlayer;
            return true;
        }

        /// <summary>
        /// Back to a client that is not connected and a server with no rooms, for tests.
        /// </summary>
        public static void Reset()
        {
            rooms.Clear();
            CurrentRoom = null;
            IsConnected = false;
            LocalPlayer = new Player(-1);
            PhotonServerSettings = new ServerSettings();
        }

        static void Callback(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (MonoBehaviourPunCallbacks target in Engine.Components<MonoBehaviourPunCallbacks>().Where(c => c.awoken && c.enabled).ToArray())
            {
                callback(target);
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        public virtual void OnJoinRandomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }
    }
}
