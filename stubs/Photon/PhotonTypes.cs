// Stand-in for Photon PUN classic 1.x data types (global namespace): PhotonPlayer, Room, RoomOptions, TypedLobby,
// DisconnectCause, PhotonTargets, PunRPC, PhotonMessageInfo, PhotonStream; and ExitGames.Client.Photon's Hashtable and OperationResponse.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    // Photon's Hashtable: a Dictionary whose indexer gives null for a missing key.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public class OperationResponse { }
}

public enum DisconnectCause { ExceptionOnConnect, MaxCcuReached, DisconnectByServerTimeout, DisconnectByClientTimeout }

public enum PhotonTargets { All, Others, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }
}

// Written by the observer on the sending side, read in the same order on the receiving side.
public class PhotonStream
{
    private readonly List<object> data = new List<object>();
    private int read;

    private readonly bool writing;

    internal PhotonStream(bool write) { writing = write; }

    public void Serialize(ref float value)
    {
        if (writing) data.Add(value);
        else value = (float)data[read++];
    }
}

public class PhotonPlayer
{
    // The actor number in the current room; -1 outside a room.
    public int ID { get; internal set; } = -1;
    public string name { get; set; }
    public override string ToString() => $"#{ID:00} '{name}'";
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<(GameObject go, int owner)> instantiated = new List<(GameObject, int)>();
    internal readonly List<(int viewId, string method, object[] args)> buffer = new List<(int, string, object[])>();
    internal readonly double startTime = Time.realtimeSinceStartup;
    internal int nextActor = 1, masterClientId;

    internal Room(string roomName, RoomOptions options)
    {
        name = roomName;
        if (options == null) return;
        open = options.isOpen;
        visible = options.isVisible;
        maxPlayers = options.maxPlayers;
        if (options.customRoomProperties != null)
            foreach (var kv in options.customRoomProperties)
                if (kv.Value != null) customProperties[kv.Key] = kv.Value;
    }

    public string name { get; }
    public bool open { get; set; } = true;
    public bool visible { get; set; } = true;
    // 0 means no limit.
    public int maxPlayers { get; set; }
    public int playerCount => players.Count;
    public Hashtable customProperties { get; } = new Hashtable();
    internal bool IsFull => maxPlayers > 0 && players.Count >= maxPlayers;

    // With expectedValues, the write is a compare-and-set checked when it reaches the "server" (a later frame).
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
        => PhotonNetwork.SetRoomProperties(this, propertiesToSet, expectedValues);
}

public class RoomOptions
{
    public byte maxPlayers;
    public bool isOpen = true;
    public bool isVisible = true;
    public Hashtable customRoomProperties;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
