// Stand-in for the engine's networking (UnityEngine.Networking): one process, host = server +
// local client. Starting loads the online scene and spawns its network objects; the local client
// then connects and sends its player message through a real byte round trip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value;
        public NetworkInstanceId(uint value) { Value = value; }
        public override string ToString() { return Value.ToString(); }
    }

    public struct NetworkHash128
    {
        public string value;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        public NetworkHash128 assetId;
        internal bool isServer;
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity identity { get { return GetComponent<NetworkIdentity>(); } }
        public bool isServer { get { return identity.isServer; } }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public class NetworkConnection
    {
        public int connectionId;
        public HashSet<NetworkInstanceId> clientOwnedObjects = new HashSet<NetworkInstanceId>();
    }

    public static class NetworkServer
    {
        public static bool active;
        public static List<NetworkConnection> connections = new List<NetworkConnection>();
        static Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
        static uint nextId = 1;

        internal static void Reset()
        {
            active = false;
            connections.Clear();
            objects.Clear();
        }

        public static void Spawn(GameObject obj)
        {
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id.netId.Value == 0) id.netId = new NetworkInstanceId(nextId++);
            objects[id.netId.Value] = id;
            id.isServer = true;
            foreach (NetworkBehaviour b in Behaviours(obj)) b.OnStartServer();
            foreach (NetworkBehaviour b in Behaviours(obj)) b.OnStartClient();
        }

        /// <summary>
        /// assetId is ignored here; in the engine it names the registered prefab that clients
        /// create for the spawned object.
        /// </summary>
        public static void Spawn(GameObject obj, NetworkHash128 assetId) { Spawn(obj); }

        public static void UnSpawn(GameObject obj) { objects.Remove(obj.GetComponent<NetworkIdentity>().netId.Value); }

        public static void Destroy(GameObject obj)
        {
            UnSpawn(obj);
            Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId.Value, out NetworkIdentity id) && id ? id.gameObject : null;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            Spawn(player);
            conn.clientOwnedObjects.Add(player.GetComponent<NetworkIdentity>().netId);
            foreach (NetworkBehaviour b in Behaviours(player)) b.OnStartLocalPlayer();
            return true;
        }

        static List<NetworkBehaviour> Behaviours(GameObject obj) { return obj.components.OfType<NetworkBehaviour>().ToList(); }
    }

    public static class ClientScene
    {
        // the message crosses as bytes, as it would cross the network
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
        {
            var writer = new NetworkWriter();
            extraMessage.Serialize(writer);
            NetworkManager.singleton.OnServerAddPlayer(readyConn, playerControllerId, new NetworkReader(writer.ToArray()));
            return true;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    // integers are packed seven bits a byte, low bits first, the high bit marking that more follow
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        /// <summary>
        /// 300 is written here as 0xAC 0x02; the engine's writer packs differently, keeping values
        /// up to 240 in one byte, so these bytes do not match its format.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            for (; value >= 0x80; value >>= 7) stream.WriteByte((byte)(value | 0x80));
            stream.WriteByte((byte)value);
        }

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            WritePackedUInt32((uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public byte[] ToArray() { return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly byte[] data;
        int pos;

        public NetworkReader(byte[] data) { this.data = data; }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = data[pos++];
                value |= (uint)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
        }

        public string ReadString()
        {
            int length = (int)ReadPackedUInt32();
            pos += length;
            return Encoding.UTF8.GetString(data, pos - length, length);
        }
    }

    public class SyncListInt
    {
        /// <summary>
        /// Only adding and setting exist here; the engine's sync lists also remove, insert and
        /// clear, each with an Operation of its own.
        /// </summary>
        public enum Operation { OP_ADD, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex);

        readonly List<int> items = new List<int>();
        public SyncListChanged Callback;

        public int Count { get { return items.Count; } }

        // each change calls Callback
        public int this[int i]
        {
            get { return items[i]; }
            set { items[i] = value; Callback?.Invoke(Operation.OP_SET, i); }
        }

        public void Add(int item)
        {
            items.Add(item);
            Callback?.Invoke(Operation.OP_ADD, items.Count - 1);
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string onlineScene = "";
        public string offlineScene = "";
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public uint matchSize = 4;
        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        NetworkConnection connection;
        bool hostStarting, connecting;

        void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            DontDestroyOnLoad(gameObject);
            Engine.sceneLoaded += OnSceneLoaded;
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        public void StartHost(MatchInfo info)
        {
            matchInfo = info;
            StartHost();
        }

        public void StartHost()
        {
            NetworkServer.active = hostStarting = true;
            connection = new NetworkConnection();
            NetworkServer.connections.Add(connection);
            // An empty onlineScene is passed on as it is, and Engine.LoadScene throws for a name
            // not in the build; the engine's manager changes scene only when onlineScene is set.
            SceneManager.LoadScene(onlineScene);
        }

        // the scene's network objects get their netIds and start; the local client connects in the
        // next frame
        void OnSceneLoaded(string scene)
        {
            if (!hostStarting || !this) return;
            hostStarting = false;
            foreach (NetworkIdentity id in FindObjectsOfScene())
                NetworkServer.Spawn(id.gameObject);
            connecting = true;
        }

        static List<NetworkIdentity> FindObjectsOfScene()
        {
            return GameObject.all.ToList().Where(g => g.activeInHierarchy && !g.kept).Select(g => g.GetComponent<NetworkIdentity>()).Where(i => i != null).ToList();
        }

        public void StartClient(MatchInfo info)
        {
            matchInfo = info;
            connecting = true;
            connection = new NetworkConnection();
        }

        void Update()
        {
            if (!connecting) return;
            connecting = false;
            // a client's connection reaches only a match hosted in this process
            if (NetworkServer.active) OnClientConnect(connection);
            else { Debug.Log("Connection to match " + (matchInfo == null ? "" : matchInfo.networkId.ToString()) + " failed"); OnClientDisconnect(connection); }
        }

        public virtual void OnClientConnect(NetworkConnection conn) { ClientScene.AddPlayer(conn, 0, new EmptyMessage()); }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            foreach (NetworkInstanceId id in conn.clientOwnedObjects.ToList())
            {
                GameObject obj = NetworkServer.FindLocalObject(id);
                if (obj != null) NetworkServer.Destroy(obj);
            }
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo) { if (success) StartHost(matchInfo); }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo) { if (success) StartClient(matchInfo); }

        public void StopHost()
        {
            foreach (NetworkConnection conn in NetworkServer.connections.ToList()) OnServerDisconnect(conn);
            if (matchInfo != null) matchMaker.DestroyMatch(matchInfo.networkId, 0, null);
            NetworkServer.Reset();
            StopClient();
        }

        public void StopClient()
        {
            matchInfo = null;
            connection = null;
            // Likewise offlineScene is loaded even when it is empty, where the engine's manager
            // leaves the scene as it is.
            SceneManager.LoadScene(offlineScene);
        }

        class EmptyMessage : MessageBase { }
    }
}
