// Stand-in for Unity's UNet: connections over TCP, no game messages; Commands and ClientRpcs run
// where they are called, and SyncVar hooks run at the end of the frame in which the value changed.
using System;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class NetworkConnection
    {
    }

    public class NetworkMessage
    {
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        public short playerControllerId { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool isServer { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkInstanceId netId { get { return GetComponent<NetworkIdentity>().netId; } }
        public bool isLocalPlayer { get { return GetComponent<NetworkIdentity>().isLocalPlayer; } }
        public bool isServer { get { return GetComponent<NetworkIdentity>().isServer; } }
    }

    public class NetworkManager : MonoBehaviour
    {
        static uint lastNetId;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;
        TcpListener listener;
        TcpClient client;
        bool clientStarted;
        GameObject localPlayer;

        /// <summary>
        /// Listens on networkPort and connects this program's own client.
        /// </summary>
        public void StartHost()
        {
            listener = new TcpListener(IPAddress.Any, networkPort);
            listener.Start();
            clientStarted = true;
            Engine.OnNextFrame(() => OnClientConnect(new NetworkConnection()));
        }

        public void StartClient()
        {
            client = new TcpClient();
            clientStarted = true;
            bool connected = true;
            try
            {
                client.Connect(networkAddress, networkPort);
            }
            catch (SocketException)
            {
                connected = false;
            }
            Engine.OnNextFrame(() =>
            {
                if (connected)
                {
                    OnClientConnect(new NetworkConnection());
                }
                else
                {
                    OnClientDisconnect(new NetworkConnection());
                }
            });
        }

        public void StopClient()
        {
            if (!clientStarted)
            {
                return;
            }
            clientStarted = false;
            client?.Close();
            client = null;
            if (localPlayer != null)
            {
                Destroy(localPlayer);
                localPlayer = null;
            }
        }

        /// <summary>
        /// Notices that the host closed this client's connection.
        /// </summary>
        void Update()
        {
            if (client != null && client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
            {
                OnClientDisconnect(new NetworkConnection());
            }
        }

        public void StopHost()
        {
            if (listener == null)
            {
                return;
            }
            listener.Stop();
            listener = null;
            StopClient();
        }

        /// <summary>
        /// Spawns playerPrefab as this program's local player.
        /// </summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            localPlayer = Instantiate(playerPrefab);
            NetworkIdentity identity = localPlayer.GetComponent<NetworkIdentity>();
            identity.netId = new NetworkInstanceId(++lastNetId);
            identity.isLocalPlayer = true;
            identity.isServer = listener != null;
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }
    }
}
