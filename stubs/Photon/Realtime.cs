// Stand-in for Photon's realtime layer (Photon.Realtime): settings, rooms and players kept by the
// in-memory server of the Photon.Pun stand-in. Not Photon's code: a plain replacement written from
// this project's calls. AddPlayer and RemovePlayer are the host's: another client joins or leaves.
using System.Collections.Generic;
using System.Linq;

namespace Photon.Realtime
{
    public class AppSettings
    {
        public string FixedRegion;
        public string AppVersion;
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
    }

    public class TypedLobby
    {
    }

    public enum DisconnectCause
    {
        DisconnectByClientLogic
    }

    public class Player
    {
        public Player(int actorNumber)
        {
            ActorNumber = actorNumber;
        }

        public int ActorNumber { get; }

        public Dictionary<object, object> CustomProperties { get; } = new Dictionary<object, object>();
    }

    public class Room
    {
        internal readonly string appVersion;
        int lastActorNumber;

        internal Room(byte maxPlayers, string appVersion)
        {
            MaxPlayers = maxPlayers;
            this.appVersion = appVersion;
        }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        public int PlayerCount => Players.Count;

        public byte MaxPlayers { get; set; }

        public bool IsOpen { get; set; } = true;

        public bool IsVisible { get; set; } = true;

        internal Player MasterClient { get; set; }

        /// <summary>
        /// Another client joins; the first one in is the master.
        /// </summary>
        public Player AddPlayer()
        {
            Player player = new Player(++lastActorNumber);
            Players[player.ActorNumber] = player;
            MasterClient ??= player;
            return player;
        }

        /// <summary>
        /// A client leaves; if it was the master, the lowest actor number takes over.
        /// </summary>
        public void RemovePlayer(Player player)
        {
            Players.Remove(player.ActorNumber);
            if (MasterClient == player)
            {
                MasterClient = Players.Count == 0 ? null : Players[Players.Keys.Min()];
            }
        }
    }
}
