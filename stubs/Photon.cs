// Stand-in for Photon PUN 2 (Photon.Pun, Photon.Realtime, Photon.Pun.UtilityScripts), written from what
// src/ calls: one room in this process, no network and no cloud. Connecting and joining answer on the
// next frame, as the real client's loop would; other players are only the ones the host lets join.
using System.Linq;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName = "";
        internal int score;
    }

    public class Room
    {
        public string Name;
        public int MaxPlayers;
        public readonly System.Collections.Generic.List<Player> Players = new System.Collections.Generic.List<Player>();
    }

    public class RoomOptions
    {
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public enum DisconnectCause { None }
}

namespace Photon.Pun.UtilityScripts
{
    public static class PunPlayerScores
    {
        public static int GetScore(this Player player) => player.score;
        public static void AddScore(this Player player, int scoreToAdd) => player.score += scoreToAdd;
    }
}

namespace ExitGames.Client.Photon.StructWrapping
{
    /// <summary>Holds the namespace that Leaderboard names; nothing of it is called.</summary>
    static class StructWrapper { }
}

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        public Player Owner;
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;
        public static PhotonView Get(GameObject gameObject) => gameObject.GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
    }

    public static class PhotonNetwork
    {
        public static readonly Player LocalPlayer = new Player();
        public static Room CurrentRoom { get; private set; }
        public static bool IsConnected { get; private set; }
        public static string CloudRegion { get; private set; }
        public static int SendRate, SerializationRate;
        static bool connecting;

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static Player[] PlayerList => CurrentRoom?.Players.ToArray() ?? new Player[0];

        public static bool ConnectUsingSettings() => Connect();

        public static bool ConnectToRegion(string region)
        {
            CloudRegion = region;
            return Connect();
        }

        static bool Connect()
        {
            if (!connecting) Engine.nextFrame.Add(() => { IsConnected = true; Callback("OnConnectedToMaster"); });
            connecting = true;
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            Engine.nextFrame.Add(() =>
            {
                if (CurrentRoom != null) return;
                CurrentRoom = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers };
                CurrentRoom.Players.Add(LocalPlayer);
                Callback("OnCreatedRoom");
                Callback("OnJoinedRoom");
            });
            return true;
        }

        /// <summary>The room, its other players with it, is gone.</summary>
        public static bool LeaveRoom()
        {
            // The room is cleared at once with no OnLeftRoom callback, whereas PUN leaves
            // asynchronously and then calls OnLeftRoom.
            CurrentRoom = null;
            return true;
        }

        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) => Spawn(prefabName, position, rotation, LocalPlayer);

        /// <summary>Builds the prefab the host registered under the name, owned by the given player.</summary>
        public static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, Player owner)
        {
            var instance = Engine.Prefabs[prefabName]();
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.GetComponent<PhotonView>().Owner = owner;
            return instance;
        }

        public static void Destroy(GameObject targetGo) => targetGo.destroyed = true;

        /// <summary>
        /// This always returns 0, while PUN returns the measured round-trip time to the server in
        /// milliseconds.
        /// </summary>
        public static int GetPing() => 0;

        static void Callback(string method)
        {
            foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy).ToArray())
                foreach (var c in o.GetComponents<MonoBehaviourPunCallbacks>().Where(c => c.enabled))
                    Engine.Send(c, method);
        }
    }
}
