// Stand-in for PUN classic 1.x PhotonNetwork, all in process: there is no server and this client is the only player.
// Offline mode as PUN does it; online, connecting and room operations answer on a later frame (held while isMessageQueueRunning is false).
// Callbacks are sent by name to every active MonoBehaviour, as PUN does. Everything resets on EngineLoop.Resetting.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    private enum State { Disconnected, Connecting, Busy, Master, InRoom }

    // Photon's error codes for failed joins.
    private const short GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758, GameIdAlreadyExists = 32766, NoRandomMatchFound = 32760;

    private static State state;
    private static bool offline, queueRunning = true;
    private static int epoch, instantiations;
    private static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    private static readonly List<(int epoch, Action action)> held = new List<(int, Action)>();
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static (int owner, object[] data, int id)? instantiating;

    static PhotonNetwork() { EngineLoop.Resetting += ResetState; }

    private static void ResetState()
    {
        epoch++;
        state = State.Disconnected;
        offline = false;
        queueRunning = true;
        autoJoinLobby = true;
        room = null;
        player = new PhotonPlayer();
        instantiating = null;
        rooms.Clear();
        held.Clear();
        views.Clear();
    }

    public static bool autoJoinLobby = true;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer();
    public static string playerName { get => player.name; set => player.name = value; }
    public static Room room { get; private set; }
    public static bool connected => state >= State.Master;
    public static bool connecting => state == State.Connecting;
    public static bool inRoom => room != null;
    public static bool isMasterClient => offline || (room != null && room.masterClientId == player.ID);
    // Seconds since the room was made, on the loop's clock; 0 outside a room.
    public static double time => room == null ? 0 : Time.realtimeSinceStartup - room.startTime;

    public static bool isMessageQueueRunning
    {
        get => queueRunning;
        set
        {
            queueRunning = value;
            if (value && held.Count > 0) EngineLoop.Post(Flush);
        }
    }

    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            LeaveRoomLocal();
            epoch++;
            offline = value;
            state = value ? State.Master : State.Disconnected;
            if (value) Send("OnConnectedToMaster");
        }
    }

    /// <summary>
    /// The gameVersion argument is ignored here. PUN uses it to keep clients of different versions
    /// apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }
        if (state != State.Disconnected)
        {
            Debug.LogWarning($"ConnectUsingSettings() failed. Can only connect while disconnected (state: {state}).");
            return false;
        }
        state = State.Connecting;
        Deliver(() =>
        {
            state = State.Master;
            Send("OnConnectedToPhoton");
            ArriveAtMaster();
        });
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            LeaveRoomLocal();
            offline = false;
            state = State.Disconnected;
            epoch++;
            Send("OnDisconnectedFromPhoton");
            return;
        }
        if (state == State.Disconnected) return;
        LeaveRoomLocal();
        state = State.Disconnected;
        epoch++;
        Deliver(() => Send("OnDisconnectedFromPhoton"));
    }

    // Stand-in-own, for tests and the host's `net off`: the connection is lost (OnConnectionFail, or OnFailedToConnectToPhoton while connecting), then OnDisconnectedFromPhoton.
    public static void StandInDropConnection(DisconnectCause cause)
    {
        if (offline || state == State.Disconnected) return;
        bool wasConnecting = state == State.Connecting;
        epoch++;
        Send(wasConnecting ? "OnFailedToConnectToPhoton" : "OnConnectionFail", cause);
        LeaveRoomLocal();
        state = State.Disconnected;
        Send("OnDisconnectedFromPhoton");
    }

    // Stand-in-own, for tests: an open room that another client made (that client is not in this process), which this one may join by name.
    public static void StandInCreateRoom(string roomName, Hashtable customRoomProperties = null) =>
        rooms[roomName] = new Room(roomName, new RoomOptions { isOpen = true, isVisible = false, maxPlayers = 4, customRoomProperties = customRoomProperties });

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0)
    {
        if (!ReadyForRoom("JoinRandomRoom")) return false;
        if (offline) return EnterOfflineRoom(null, null);
        state = State.Busy;
        Deliver(() =>
        {
            var found = rooms.Values.FirstOrDefault(r => r.open && r.visible && !r.IsFull
                && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => Equals(r.customProperties[kv.Key], kv.Value))));
            if (found != null) EnterRoom(found, false);
            else Fail("OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found");
        });
        return true;
    }

    /// <summary>
    /// The typedLobby argument is ignored, so every room is listed together. PUN lists the room in
    /// the given lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null) => RoomOperation("CreateRoom", roomName, roomOptions, true, false);

    public static bool JoinRoom(string roomName) => RoomOperation("JoinRoom", roomName, null, false, true);

    /// <summary>
    /// The group argument is ignored here. In PUN it sets the interest group that the object's
    /// updates go to.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        if (room == null)
        {
            Debug.LogError($"Failed to Instantiate prefab: {prefabName}. Client should be in a room.");
            return null;
        }
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError($"Failed to Instantiate prefab: {prefabName}. It must be in Resources and have a PhotonView.");
            return null;
        }
        int id = ++instantiations;
        var outer = instantiating;
        instantiating = (player.ID, data, id);
        GameObject go;
        try { go = Object.Instantiate(prefab, position, rotation); }
        finally { instantiating = outer; }
        // Views that did not wake (inactive children) get their ids here.
        foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
            if (view.instantiationId != id) Assign(view, player.ID, data, id);
        room.instantiated.Add((go, player.ID));
        EngineMessages.Send(go, "OnPhotonInstantiate", new PhotonMessageInfo(player, time, go.GetComponent<PhotonView>()));
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo == null ? null : targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject: it is null or has no PhotonView.");
            return;
        }
        if (!view.isMine && !isMasterClient)
        {
            Debug.LogError($"Failed to 'network-remove' GameObject {targetGo.name}: the client is neither its owner nor the master client.");
            return;
        }
        Remove(targetGo);
    }

    /// <summary>
    /// Any caller may destroy any player's objects here. PUN refuses, with an error, unless the
    /// player is the local one or this client is the master client.
    /// </summary>
    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (room == null || targetPlayer == null) return;
        foreach (var entry in room.instantiated.Where(i => i.owner == targetPlayer.ID).ToList()) Remove(entry.go);
    }

    // ---- stand-in internals ----

    private static bool ReadyForRoom(string operation)
    {
        if (state == State.Master) return true;
        Debug.LogError($"{operation} failed: the client must be connected to the master server and not in a room (state: {state}).");
        return false;
    }

    private static bool RoomOperation(string operation, string roomName, RoomOptions options, bool create, bool join)
    {
        if (!ReadyForRoom(operation)) return false;
        if (offline) return EnterOfflineRoom(roomName, options);
        if (!create && string.IsNullOrEmpty(roomName))
        {
            Debug.LogError($"{operation} failed: a room name is needed.");
            return false;
        }
        state = State.Busy;
        Deliver(() =>
        {
            var name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            rooms.TryGetValue(name, out var existing);
            if (existing != null && join)
            {
                if (!existing.open) Fail("OnPhotonJoinRoomFailed", GameClosed, "Game closed");
                else if (existing.IsFull) Fail("OnPhotonJoinRoomFailed", GameFull, "Game full");
                else EnterRoom(existing, false);
            }
            else if (existing == null && create) EnterRoom(rooms[name] = new Room(name, options), true);
            else if (create) Fail("OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
            else Fail("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
        });
        return true;
    }

    private static bool EnterOfflineRoom(string roomName, RoomOptions options)
    {
        EnterRoom(new Room(string.IsNullOrEmpty(roomName) ? "offline room" : roomName, options), true);
        return true;
    }

    private static void EnterRoom(Room r, bool created)
    {
        room = r;
        player.ID = r.nextActor++;
        r.players.Add(player);
        if (r.players.Count == 1) r.masterClientId = player.ID;
        state = State.InRoom;
        if (created) Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    private static void Fail(string callback, short code, string message)
    {
        state = State.Master;
        Send(callback, (object)new object[] { code, message });
    }

    // Connected to the master server: OnConnectedToMaster, then the lobby when autoJoinLobby is set.
    private static void ArriveAtMaster()
    {
        int e = epoch;
        Send("OnConnectedToMaster");
        if (!autoJoinLobby || e != epoch) return;
        Send("OnJoinedLobby");
        Send("OnReceivedRoomListUpdate");
    }

    // Leaving the room destroys what this client instantiated in it, as PUN's clean-up does.
    private static void LeaveRoomLocal()
    {
        var r = room;
        if (r == null) return;
        room = null;
        foreach (var entry in r.instantiated.ToList()) if (entry.go != null) Object.Destroy(entry.go);
        r.instantiated.Clear();
        r.players.Remove(player);
        if (r.players.Count == 0)
        {
            r.buffer.Clear();
            if (rooms.TryGetValue(r.name, out var listed) && listed == r) rooms.Remove(r.name);
        }
        player.ID = -1;
    }

    private static void Remove(GameObject go)
    {
        if (room != null)
        {
            room.instantiated.RemoveAll(i => ReferenceEquals(i.go, go));
            if (go != null)
            {
                var ids = go.GetComponentsInChildren<PhotonView>(true).Select(v => v.viewID).ToList();
                room.buffer.RemoveAll(b => ids.Contains(b.viewId));
            }
        }
        if (go != null) Object.Destroy(go);
    }

    internal static void SetRoomProperties(Room r, Hashtable props, Hashtable expected)
    {
        if (r != room || props == null) return;
        var changed = new Hashtable();
        foreach (var kv in props) changed[kv.Key] = kv.Value;
        bool compareAndSet = expected != null && expected.Count > 0;
        // A plain write is applied to the local copy at once; a compare-and-set waits for the "server".
        if (!compareAndSet) Merge(r, changed);
        Deliver(() =>
        {
            if (r != room) return;
            if (compareAndSet)
            {
                if (!expected.All(kv => Equals(r.customProperties[kv.Key], kv.Value)))
                {
                    Send("OnCustomPropertiesCasFailed");
                    return;
                }
                Merge(r, changed);
            }
            Send("OnPhotonCustomRoomPropertiesChanged", changed);
        });
    }

    private static void Merge(Room r, Hashtable changed)
    {
        foreach (var kv in changed)
            if (kv.Value == null) r.customProperties.Remove(kv.Key);
            else r.customProperties[kv.Key] = kv.Value;
    }

    internal static bool IsMine(int ownerId)
    {
        if (ownerId > 0 && ownerId == player.ID) return true;
        bool ownerInRoom = ownerId > 0 && room != null && room.players.Any(p => p.ID == ownerId);
        return !ownerInRoom && isMasterClient;
    }

    internal static void RegisterView(PhotonView view)
    {
        if (instantiating is { } context)
        {
            Assign(view, context.owner, context.data, context.id);
            return;
        }
        if (view.viewID == 0 || (views.TryGetValue(view.viewID, out var other) && !ReferenceEquals(other, view)))
            view.viewID = NewViewId(0);
        views[view.viewID] = view;
    }

    internal static void UnregisterView(PhotonView view)
    {
        if (views.TryGetValue(view.viewID, out var registered) && ReferenceEquals(registered, view)) views.Remove(view.viewID);
    }

    private static void Assign(PhotonView view, int owner, object[] data, int id)
    {
        UnregisterView(view);
        view.ownerId = owner;
        view.instantiationId = id;
        view.viewID = NewViewId(owner);
        views[view.viewID] = view;
    }

    private static int NewViewId(int owner)
    {
        int first = Math.Max(owner, 0) * 1000;
        for (int n = 1; n < 1000; n++)
            if (!views.ContainsKey(first + n)) return first + n;
        throw new InvalidOperationException($"No free view id for owner {owner}.");
    }

    internal static void Rpc(PhotonView view, string method, PhotonTargets target, object[] args)
    {
        if (!connected)
        {
            Debug.LogError($"RPC {method} not sent: not connected. Either connect to Photon OR use offline mode!");
            return;
        }
        bool toAll = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer;
        bool viaServer = target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer;
        bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer;
        if (room == null)
        {
            Debug.LogWarning($"RPCs can only be sent in rooms. Call of \"{method}\" gets executed locally only, if at all.");
            if (toAll) view.Execute(method, args);
            return;
        }
        if (buffered) room.buffer.Add((view.viewID, method, args));
        if (!toAll) return;
        // Nobody else is here: "Others" reach no one. Via the server, this client gets its own call back on a later frame.
        if (viaServer && !offline)
        {
            var r = room;
            Deliver(() => { if (r == room && view != null) view.Execute(method, args); });
        }
        else view.Execute(method, args);
    }

    internal static void Rpc(PhotonView view, string method, PhotonPlayer target, object[] args)
    {
        if (!connected)
        {
            Debug.LogError($"RPC {method} not sent: not connected. Either connect to Photon OR use offline mode!");
            return;
        }
        if (target == player) view.Execute(method, args);
    }

    // Server traffic: arrives on a later frame, in order, and waits while the message queue is paused; dropped after a disconnect or reset.
    private static void Deliver(Action action)
    {
        int e = epoch;
        EngineLoop.Post(() =>
        {
            if (e != epoch) return;
            held.Add((e, action));
            Flush();
        });
    }

    private static void Flush()
    {
        while (queueRunning && held.Count > 0)
        {
            var (e, action) = held[0];
            held.RemoveAt(0);
            if (e == epoch) action();
        }
    }

    // PUN's callbacks: a message by name to every GameObject that has an active MonoBehaviour.
    private static void Send(string method, params object[] args)
    {
        var targets = new List<GameObject>();
        var seen = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            if (seen.Add(behaviour.gameObject)) targets.Add(behaviour.gameObject);
        foreach (var go in targets)
            if (go != null) EngineMessages.Send(go, method, args);
    }
}
