// Stand-in for Photon PUN (classic) and its Hashtable: the game's server can't be had here. This
// client is alone in an in-process room and master unless told otherwise; RPCs run the named
// [PunRPC] method on the view's object here; callbacks go by name to every script, as PUN sends
// them. The host's calls AddPlayer and RemovePlayer stand for another member joining or leaving.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonPlayer
{
    public readonly int ID;
    public ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable();
    public PhotonPlayer(int id) { ID = id; }

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable properties)
    {
        foreach (KeyValuePair<object, object> p in properties)
        {
            CustomProperties[p.Key] = p.Value;
        }
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby { }

public class Room
{
    public readonly string Name;
    public readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public int MaxPlayers;
    public bool IsOpen = true, IsVisible = true;
    public Room(string name, int maxPlayers) { Name = name; MaxPlayers = maxPlayers; }
    public int PlayerCount => players.Count;
    public int playerCount => players.Count;
}

public class PhotonView : MonoBehaviour
{
    /// <summary>Runs here at once for every target that includes this client.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient))
        {
            return;
        }
        MonoBehaviour receiver = gameObject.GetComponents<MonoBehaviour>().FirstOrDefault(mb =>
            mb.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Any(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true)));
        if (receiver == null)
        {
            throw new MissingMethodException("No [PunRPC] " + methodName + " on " + gameObject.name);
        }
        Engine.Call(receiver, methodName, parameters);
    }
}

public static class PhotonNetwork
{
    static bool offline;
    static PhotonPlayer masterClient;
    static int nextId = 2;

    public static PhotonPlayer player = new PhotonPlayer(1);
    public static Room room;
    public static bool connected;

    public static bool offlineMode
    {
        get => offline;
        set
        {
            offline = value;
            connected = value || connected;
        }
    }

    public static bool isMasterClient => offline || (room != null && masterClient == player);
    public static PhotonPlayer[] playerList => room == null ? new[] { player } : room.players.ToArray();
    public static PhotonPlayer[] otherPlayers => playerList.Where(p => p != player).ToArray();
    /// <summary>The server's clock: here the engine's unscaled one.</summary>
    public static double time => Time.unscaledTime;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        connected = true;
        Engine.Broadcast("OnConnectedToMaster");
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        room = new Room(roomName, roomOptions.MaxPlayers);
        room.players.Add(player);
        masterClient = player;
        Engine.Broadcast("OnJoinedRoom");
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        masterClient = masterClientPlayer;
        Engine.Broadcast("OnMasterClientSwitched", masterClientPlayer);
        return true;
    }

    public static bool LeaveRoom()
    {
        room = null;
        Engine.Broadcast("OnLeftRoom");
        return true;
    }

    /// <summary>Leaves the room and the server; in offline mode it also turns that mode off.</summary>
    public static void Disconnect()
    {
        offline = false;
        connected = false;
        room = null;
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    /// <summary>Host call: another member joins the room.</summary>
    public static PhotonPlayer AddPlayer(ExitGames.Client.Photon.Hashtable properties)
    {
        PhotonPlayer other = new PhotonPlayer(nextId++);
        other.SetCustomProperties(properties);
        room.players.Add(other);
        Engine.Broadcast("OnPhotonPlayerConnected", other);
        return other;
    }

    /// <summary>Host call: a member leaves; when it was master, the member with the lowest ID becomes master.</summary>
    public static void RemovePlayer(PhotonPlayer other)
    {
        room.players.Remove(other);
        if (masterClient == other)
        {
            masterClient = room.players.OrderBy(p => p.ID).First();
            Engine.Broadcast("OnMasterClientSwitched", masterClient);
        }
        Engine.Broadcast("OnPhotonPlayerDisconnected", other);
    }
}
