// Stand-in for the Photon networking SDK: one in-process game server.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}

public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined
}

public enum DisconnectCause
{
    ExceptionOnConnect
}

public enum ReceiverGroup
{
    All = 1
}

public class TypedLobby
{
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible { get; set; } = true;
    public bool PublishUserId { get; set; }
    public Hashtable CustomRoomProperties { get; set; }
    public string[] CustomRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public string UserId { get; internal set; }
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    public int PlayerCount { get; internal set; }
    public int MaxPlayers { get; internal set; }
}

// A room as the server keeps it; RoomInfo copies of it are what the lobby sees.
public class Room : RoomInfo
{
    public bool IsVisible { get; set; } = true;
    internal string[] LobbyKeys;
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
}

// Stand-in only: carries PhotonNetwork.Instantiate's data on the clone.
public class PhotonView : UnityEngine.MonoBehaviour
{
    public object[] instantiationData;
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public static EventCallback OnEventCall;
    public static bool automaticallySyncScene;
    // Stand-in only: the next ConnectUsingSettings fails.
    public static bool FailNextConnect;

    private static ClientState _state = ClientState.PeerCreated;
    private static Room _room;
    private static PhotonPlayer _player;
    private static int _lastActorId = 1;
    private static readonly List<Room> _rooms = new List<Room>();

    public static ClientState connectionStateDetailed => _state;
    public static bool connectedAndReady => _state == ClientState.ConnectedToMaster || _state == ClientState.JoinedLobby || _state == ClientState.Joined;
    public static bool insideLobby => _state == ClientState.JoinedLobby;
    public static bool inRoom => _state == ClientState.Joined;
    public static Room room => inRoom ? _room : null;
    public static PhotonPlayer player => _player ??= new PhotonPlayer { ID = 1, NickName = string.Empty, UserId = Guid.NewGuid().ToString() };

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    /// <summary>
    /// This counts only the players in rooms this process knows, plus the local client when it is
    /// connected but outside a room, where real Photon reports the server's total.
    /// </summary>
    public static int countOfPlayers => _rooms.Sum(r => r.PlayerCount) + (connectedAndReady && !inRoom ? 1 : 0);

    private static void Send(string method, params object[] args)
    {
        Engine.Later(() => Engine.Broadcast(method, args));
    }

    /// <summary>
    /// gameVersion is ignored here, while real Photon keeps clients with different versions apart
    /// on the server.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (_state != ClientState.PeerCreated)
        {
            return false;
        }
        if (FailNextConnect)
        {
            FailNextConnect = false;
            Engine.Later(() =>
            {
                Engine.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                Engine.Broadcast("OnDisconnectedFromPhoton");
            });
            return true;
        }
        _state = ClientState.ConnectingToMasterserver;
        Engine.Later(() =>
        {
            _state = ClientState.ConnectedToMaster;
            Engine.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (_state == ClientState.PeerCreated)
        {
            return;
        }
        LeaveCurrentRoom();
        _state = ClientState.PeerCreated;
        Send("OnDisconnectedFromPhoton");
    }

    public static bool JoinLobby()
    {
        if (_state != ClientState.ConnectedToMaster && _state != ClientState.JoinedLobby)
        {
            return false;
        }
        Engine.Later(() =>
        {
            _state = ClientState.JoinedLobby;
            Engine.Broadcast("OnJoinedLobby");
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby)
        {
            return false;
        }
        _state = ClientState.ConnectedToMaster;
        Send("OnLeftLobby");
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        if (!insideLobby)
        {
            return new RoomInfo[0];
        }
        return _rooms.Where(r => r.IsVisible).Select(r =>
        {
            RoomInfo info = new RoomInfo { Name = r.Name, PlayerCount = r.PlayerCount, MaxPlayers = r.MaxPlayers };
            foreach (string key in r.LobbyKeys ?? new string[0])
            {
                if (r.CustomProperties.ContainsKey(key))
                {
                    info.CustomProperties[key] = r.CustomProperties[key];
                }
            }
            return info;
        }).ToArray();
    }

    /// <summary>
    /// typedLobby and RoomOptions.PublishUserId are ignored here.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (_state != ClientState.ConnectedToMaster && _state != ClientState.JoinedLobby)
        {
            return false;
        }
        roomOptions ??= new RoomOptions();
        string name = roomName ?? Guid.NewGuid().ToString();
        ClientState before = _state;
        _state = ClientState.Joining;
        Engine.Later(() =>
        {
            if (_rooms.Any(r => r.Name == name))
            {
                _state = before;
                Engine.Broadcast("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            Room created = new Room
            {
                Name = name,
                MaxPlayers = roomOptions.MaxPlayers,
                IsVisible = roomOptions.IsVisible,
                LobbyKeys = roomOptions.CustomRoomPropertiesForLobby
            };
            foreach (KeyValuePair<object, object> pair in roomOptions.CustomRoomProperties ?? new Hashtable())
            {
                created.CustomProperties[pair.Key] = pair.Value;
            }
            _rooms.Add(created);
            Enter(created);
            Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (_state != ClientState.ConnectedToMaster && _state != ClientState.JoinedLobby)
        {
            return false;
        }
        ClientState before = _state;
        _state = ClientState.Joining;
        Engine.Later(() =>
        {
            Room found = _rooms.FirstOrDefault(r => r.Name == roomName);
            string error = found == null ? "Game does not exist" : found.MaxPlayers > 0 && found.PlayerCount >= found.MaxPlayers ? "Game full" : null;
            if (error != null)
            {
                _state = before;
                Engine.Broadcast("OnPhotonJoinRoomFailed", (object)new object[] { (short)(found == null ? 32758 : 32765), error });
                return;
            }
            Enter(found);
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    private static void Enter(Room target)
    {
        _room = target;
        target.Players.Add(player);
        target.PlayerCount++;
        _state = ClientState.Joined;
    }

    private static void LeaveCurrentRoom()
    {
        if (_room == null)
        {
            return;
        }
        _room.Players.Remove(player);
        _room.PlayerCount--;
        if (_room.PlayerCount <= 0)
        {
            _rooms.Remove(_room);
        }
        _room = null;
    }

    /// <summary>
    /// becomeInactive is ignored here, and the player is always taken out of the room at once.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!inRoom)
        {
            return false;
        }
        LeaveCurrentRoom();
        _state = ClientState.ConnectedToMaster;
        Engine.Later(() =>
        {
            Engine.Broadcast("OnLeftRoom");
            Engine.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!inRoom)
        {
            return false;
        }
        // Only ReceiverGroup.All reaches anyone here, and then only the local OnEventCall, while
        // real Photon also sends the event to the other players in the room.
        if (options != null && options.Receivers == ReceiverGroup.All)
        {
            int sender = player.ID;
            Engine.Later(() => OnEventCall?.Invoke(eventCode, eventContent, sender));
        }
        return true;
    }

    /// <summary>
    /// Unlike PhotonNetwork.Instantiate, this neither needs a room nor creates the object on other
    /// clients, group is ignored, and a prefab without a PhotonView gets one added instead of being
    /// refused.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab at Resources/" + prefabName);
            return null;
        }
        GameObject clone = UnityEngine.Object.Instantiate(prefab, position, rotation);
        (clone.GetComponent<PhotonView>() ?? clone.AddComponent<PhotonView>()).instantiationData = data;
        return clone;
    }

    // Stand-in only: a room made by another player, seen in the lobby with all of props.
    public static void AddRemoteRoom(string name, Hashtable props, int playerCount, int maxPlayers)
    {
        Room remote = new Room { Name = name, PlayerCount = playerCount, MaxPlayers = maxPlayers };
        foreach (KeyValuePair<object, object> pair in props ?? new Hashtable())
        {
            remote.CustomProperties[pair.Key] = pair.Value;
        }
        remote.LobbyKeys = remote.CustomProperties.Keys.Select(k => k.ToString()).ToArray();
        _rooms.Add(remote);
    }

    // Stand-in only: another player joins the current room.
    public static void AddRemotePlayer(string nickName)
    {
        Engine.Later(() =>
        {
            if (_room == null)
            {
                return;
            }
            PhotonPlayer other = new PhotonPlayer { ID = ++_lastActorId, NickName = nickName, UserId = Guid.NewGuid().ToString() };
            _room.Players.Add(other);
            _room.PlayerCount++;
            Engine.Broadcast("OnPhotonPlayerConnected", other);
        });
    }

    // Stand-in only: another player leaves the current room.
    public static void RemoveRemotePlayer(string nickName)
    {
        Engine.Later(() =>
        {
            PhotonPlayer other = _room?.Players.FirstOrDefault(p => p != _player && p.NickName == nickName);
            if (other == null)
            {
                return;
            }
            _room.Players.Remove(other);
            _room.PlayerCount--;
            Engine.Broadcast("OnPhotonPlayerDisconnected", other);
        });
    }
}
