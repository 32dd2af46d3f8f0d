// Stand-in for the Photon cloud (the Photon SDK and its servers are not available here): the rooms of every lobby,
// the queue that delivers the client's callbacks on later frames, the PhotonView registry, RPC dispatch,
// networked instantiation and the periodic OnPhotonSerializeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using Object = UnityEngine.Object;

internal static class PhotonCloud
{
    internal const double ServerTimeBase = 1000.0;
    internal const short GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758, NoRandomMatchFound = 32760;

    internal sealed class CloudRoom
    {
        internal string name;
        internal TypedLobby lobby = TypedLobby.Default;
        internal Hashtable properties = new Hashtable();
        internal string[] lobbyKeys = new string[0];
        internal byte maxPlayers;
        internal bool open = true;
        internal bool visible = true;
        internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
        internal int masterId;
        internal int nextActor = 1;
        internal readonly Dictionary<int, int> viewCounters = new Dictionary<int, int>();

        internal bool IsFull
        {
            get { return maxPlayers > 0 && players.Count >= maxPlayers; }
        }

        // What a client in the lobby sees: the room's flags and counts, and only its lobby-listed properties.
        internal CloudRoom ListedCopy()
        {
            CloudRoom copy = new CloudRoom { name = name, lobby = lobby, lobbyKeys = lobbyKeys, maxPlayers = maxPlayers, open = open, visible = visible, masterId = masterId };
            foreach (string key in lobbyKeys.Where(k => properties.ContainsKey(k)))
            {
                copy.properties[key] = properties[key];
            }
            copy.players.AddRange(players);
            return copy;
        }
    }

    sealed class NetObject
    {
        internal GameObject go;
        internal int creator;
    }

    struct Queued
    {
        internal int frame;
        internal Action action;
    }

    internal static readonly List<CloudRoom> rooms = new List<CloudRoom>();
    static readonly List<Queued> queue = new List<Queued>();
    static readonly List<PhotonView> views = new List<PhotonView>();
    static readonly List<NetObject> objects = new List<NetObject>();
    static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();
    static float nextSerialize;

    static PhotonCloud()
    {
        Engine.FrameStarted += OnFrame;
        Engine.Resetting += Reset;
    }

    /// <summary>Makes sure the cloud listens to the engine's frames and resets.</summary>
    internal static void Hook()
    {
    }

    static void Reset()
    {
        lock (queue)
        {
            queue.Clear();
        }
        rooms.Clear();
        views.Clear();
        objects.Clear();
        nextSerialize = 0f;
        PhotonNetwork.ResetClient();
        PhotonRemote.ClearSent();
    }

    #region Queue

    /// <summary>Queues an action for the frames after this one; it runs only while the message queue runs.</summary>
    internal static void Post(Action action)
    {
        lock (queue)
        {
            queue.Add(new Queued { frame = Time.frameCount, action = action });
        }
    }

    internal static void Call(string message, params object[] args)
    {
        Engine.SendToAll(message, args);
    }

    internal static void Fail(string message, short code, string text)
    {
        Engine.SendToAll(message, new object[] { new object[] { code, text } });
    }

    static void OnFrame()
    {
        // A handler may stop the queue, so it is checked before each delivery.
        while (PhotonNetwork.isMessageQueueRunning)
        {
            Action action = null;
            lock (queue)
            {
                if (queue.Count > 0 && queue[0].frame < Time.frameCount)
                {
                    action = queue[0].action;
                    queue.RemoveAt(0);
                }
            }
            if (action == null)
            {
                break;
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }
        if (PhotonNetwork.isMessageQueueRunning && PhotonNetwork.room != null)
        {
            SerializeViews();
        }
    }

    internal static void Report(Exception e)
    {
        if (e is TargetInvocationException && e.InnerException != null)
        {
            e = e.InnerException;
        }
        Engine.errors.Add(e);
        Debug.LogException(e);
    }

    #endregion

    #region Rooms and lobbies

    internal static CloudRoom FindRoom(string name)
    {
        return rooms.FirstOrDefault(r => r.name == name);
    }

    internal static bool InRoom(CloudRoom r)
    {
        return PhotonNetwork.room != null && PhotonNetwork.room.data == r;
    }

    internal static bool SameLobby(TypedLobby a, TypedLobby b)
    {
        return a.Type == b.Type && (a.Name ?? string.Empty) == (b.Name ?? string.Empty);
    }

    // A room made or matched without a named lobby goes to the lobby the client is in, else to the default one.
    internal static TypedLobby CurrentLobby()
    {
        return PhotonNetwork.insideLobby ? PhotonNetwork.lobby : TypedLobby.Default;
    }

    internal static Hashtable Copy(Hashtable source)
    {
        Hashtable copy = new Hashtable();
        if (source != null)
        {
            foreach (KeyValuePair<object, object> p in source)
            {
                copy[p.Key] = p.Value;
            }
        }
        return copy;
    }

    internal static void Merge(CloudRoom r, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> p in changes)
        {
            if (p.Value == null)
            {
                r.properties.Remove(p.Key);
            }
            else
            {
                r.properties[p.Key] = p.Value;
            }
        }
        LobbyChanged(r.lobby);
    }

    // As in Photon's matchmaking, only the properties listed for the lobby can be filtered on.
    internal static bool Matches(CloudRoom r, Hashtable expected)
    {
        return expected.All(p => r.lobbyKeys.Contains(p.Key as string) && Equals(r.properties[p.Key], p.Value));
    }

    internal static void Enter(CloudRoom r)
    {
        PhotonPlayer local = PhotonNetwork.player;
        local.ID = r.nextActor++;
        r.players.Add(local);
        if (!r.players.Any(p => p.ID == r.masterId))
        {
            r.masterId = local.ID;
        }
        PhotonNetwork.insideLobby = false;
        PhotonNetwork.room = new Room(r);
        nextSerialize = Time.realtimeSinceStartup;
        LobbyChanged(r.lobby);
    }

    // Leaving destroys every networked object on this client; an empty room is removed from the cloud.
    internal static void LeaveRoom()
    {
        if (PhotonNetwork.room == null)
        {
            return;
        }
        CloudRoom r = PhotonNetwork.room.data;
        foreach (NetObject o in objects)
        {
            if (o.go != null)
            {
                Object.Destroy(o.go);
            }
        }
        objects.Clear();
        r.players.Remove(PhotonNetwork.player);
        if (r.players.Count == 0)
        {
            rooms.Remove(r);
        }
        else if (r.masterId == PhotonNetwork.player.ID)
        {
            r.masterId = r.players.Min(p => p.ID);
        }
        PhotonNetwork.player.ID = -1;
        PhotonNetwork.room = null;
        LobbyChanged(r.lobby);
    }

    internal static void Drop()
    {
        LeaveRoom();
        PhotonNetwork.connected = false;
        PhotonNetwork.insideLobby = false;
    }

    internal static void LobbyChanged(TypedLobby lobby)
    {
        Post(() =>
        {
            if (PhotonNetwork.connected && PhotonNetwork.insideLobby && PhotonNetwork.room == null && SameLobby(PhotonNetwork.lobby, lobby))
            {
                Call("OnReceivedRoomListUpdate");
            }
        });
        Post(() =>
        {
            if (PhotonNetwork.connected && PhotonNetwork.room == null)
            {
                Call("OnLobbyStatisticsUpdate");
            }
        });
    }

    #endregion

    #region Views and RPCs

    internal static void Register(PhotonView view)
    {
        if (!views.Any(v => ReferenceEquals(v, view)))
        {
            views.Add(view);
        }
    }

    internal static void Unregister(PhotonView view)
    {
        views.RemoveAll(v => ReferenceEquals(v, view) || v == null);
    }

    internal static PhotonView FindView(int viewId)
    {
        return views.FirstOrDefault(v => v != null && v.viewID == viewId);
    }

    internal static void Rpc(PhotonView view, string method, PhotonTargets targets, PhotonPlayer to, object[] args)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("RPC \"" + method + "\" not sent: the client is not in a room");
            return;
        }
        args = args ?? new object[0];
        bool here, others;
        string target;
        if (to != null)
        {
            here = to.ID == PhotonNetwork.player.ID;
            others = !here;
            target = "player " + to.ID;
        }
        else
        {
            bool master = PhotonNetwork.isMasterClient;
            here = targets != PhotonTargets.Others && targets != PhotonTargets.OthersBuffered && (targets != PhotonTargets.MasterClient || master);
            others = targets != PhotonTargets.MasterClient || !master;
            target = targets.ToString();
        }
        if (others)
        {
            PhotonRemote.Record(new PhotonRemote.SentMessage(PhotonRemote.SentKind.Rpc, view.viewID, method, target, to == null ? 0 : to.ID, args));
        }
        if (here)
        {
            // The local call gets a PhotonMessageInfo made with no arguments, whereas PUN fills in
            // the sending player and the server time.
            Execute(view, method, args, new PhotonMessageInfo());
        }
    }

    // Runs the method on every component of the view's object that has a matching one marked with PunRPC (or an
    // attribute derived from it), whatever its access; an extra last PhotonMessageInfo parameter gets the info.
    internal static void Execute(PhotonView view, string method, object[] args, PhotonMessageInfo info)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour b in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = FindRpc(b.GetType(), method, args);
            if (m == null)
            {
                continue;
            }
            found = true;
            object[] callArgs = args;
            if (m.GetParameters().Length > args.Length)
            {
                callArgs = new object[args.Length + 1];
                args.CopyTo(callArgs, 0);
                callArgs[args.Length] = info;
            }
            try
            {
                IEnumerator routine = m.Invoke(b, callArgs) as IEnumerator;
                if (routine != null)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }
        if (!found)
        {
            string types = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name).ToArray());
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with [PunRPC] that takes (" + types + ")");
        }
    }

    static MethodInfo FindRpc(Type type, string name, object[] args)
    {
        MethodInfo[] marked;
        if (!rpcMethods.TryGetValue(type, out marked))
        {
            List<MethodInfo> list = new List<MethodInfo>();
            HashSet<RuntimeMethodHandle> overridden = new HashSet<RuntimeMethodHandle>();
            for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.IsDefined(typeof(PunRPC), true) && overridden.Add(m.GetBaseDefinition().MethodHandle))
                    {
                        list.Add(m);
                    }
                }
            }
            marked = list.ToArray();
            rpcMethods[type] = marked;
        }
        return marked.FirstOrDefault(m => m.Name == name && Fits(m.GetParameters(), args));
    }

    static bool Fits(ParameterInfo[] parameters, object[] args)
    {
        int n = parameters.Length;
        if (n == args.Length + 1 && parameters[n - 1].ParameterType == typeof(PhotonMessageInfo))
        {
            n--;
        }
        else if (n != args.Length)
        {
            return false;
        }
        for (int i = 0; i < n; i++)
        {
            Type t = parameters[i].ParameterType;
            if (args[i] == null ? t.IsValueType && Nullable.GetUnderlyingType(t) == null : !t.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region Instantiation

    internal static GameObject LoadPrefab(string prefabName)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Instantiate(\"" + prefabName + "\"): no prefab is registered for that path");
            return null;
        }
        if (prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
        {
            Debug.LogError("Instantiate(\"" + prefabName + "\"): the prefab has no PhotonView");
            return null;
        }
        return prefab;
    }

    // View ids are the owner's actor number times 1000 plus a counter of the room (scene objects: owner 0, 1..999).
    internal static int[] AllocateIds(CloudRoom r, int owner, int count)
    {
        int[] ids = new int[count];
        for (int i = 0; i < count; i++)
        {
            int n;
            r.viewCounters.TryGetValue(owner, out n);
            do
            {
                n++;
            }
            while (FindView(owner * 1000 + n) != null);
            r.viewCounters[owner] = n;
            ids[i] = owner * 1000 + n;
        }
        return ids;
    }

    internal static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data, int owner)
    {
        GameObject prefab = LoadPrefab(prefabName);
        if (prefab == null)
        {
            return null;
        }
        int[] ids = AllocateIds(PhotonNetwork.room.data, owner, prefab.GetComponentsInChildren<PhotonView>(true).Length);
        PhotonRemote.Record(new PhotonRemote.SentMessage(PhotonRemote.SentKind.Instantiate, ids[0], prefabName, "Others", owner, new object[] { position, rotation, group, ids, data }));
        return Spawn(prefab, position, rotation, ids, owner, owner);
    }

    // The clone has had Awake and OnEnable; its views get their ids and owner before Start.
    internal static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, int[] ids, int owner, int creator)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
        PhotonView[] found = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < found.Length && i < ids.Length; i++)
        {
            found[i].viewID = ids[i];
            found[i].ownerId = owner;
            Register(found[i]);
        }
        objects.Add(new NetObject { go = go, creator = creator });
        Engine.SendToObject(go, "OnPhotonInstantiate", new PhotonMessageInfo());
        return go;
    }

    internal static void DestroyObjectsOf(int actor)
    {
        foreach (NetObject o in objects.Where(o => o.creator == actor).ToArray())
        {
            if (o.go != null)
            {
                Object.Destroy(o.go);
            }
            objects.Remove(o);
        }
    }

    #endregion

    #region Serialization

    static void SerializeViews()
    {
        float now = Time.realtimeSinceStartup;
        if (now + 1e-4f < nextSerialize)
        {
            return;
        }
        nextSerialize += 1f / Mathf.Max(1, PhotonNetwork.sendRateOnSerialize);
        if (nextSerialize < now)
        {
            nextSerialize = now + 1f / Mathf.Max(1, PhotonNetwork.sendRateOnSerialize);
        }
        foreach (PhotonView view in views.ToArray())
        {
            if (view == null || view.viewID == 0 || !view.gameObject.activeInHierarchy || !view.isMine)
            {
                continue;
            }
            // Every component that declares OnPhotonSerializeView with two parameters is called
            // here, whatever the view's settings, unlike PUN, which only serializes the view's
            // observed components and skips views whose synchronization is off.
            PhotonStream stream = new PhotonStream(true, null);
            PhotonMessageInfo info = new PhotonMessageInfo();
            foreach (UnityEngine.MonoBehaviour b in Observers(view))
            {
                Engine.Send(b, "OnPhotonSerializeView", stream, info);
            }
            if (stream.Count > 0)
            {
                PhotonRemote.Record(new PhotonRemote.SentMessage(PhotonRemote.SentKind.Stream, view.viewID, null, "Others", 0, stream.ToArray()));
            }
        }
    }

    internal static void ReadStream(PhotonView view, object[] data)
    {
        PhotonStream stream = new PhotonStream(false, data);
        PhotonMessageInfo info = new PhotonMessageInfo();
        foreach (UnityEngine.MonoBehaviour b in Observers(view))
        {
            Engine.Send(b, "OnPhotonSerializeView", stream, info);
        }
    }

    static UnityEngine.MonoBehaviour[] Observers(PhotonView view)
    {
        return view.GetComponents<UnityEngine.MonoBehaviour>().Where(b => b != null && Engine.Declares(b, "OnPhotonSerializeView", 2)).ToArray();
    }

    #endregion
}
