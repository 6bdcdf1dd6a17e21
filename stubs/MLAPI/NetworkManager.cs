// Stand-in for MLAPI: NetworkManager. The overlay server it joins is a game's server and is not
// rebuilt: this stand-in accepts a client at once, and the start plays the server through
// DisconnectClient and NetworkObject.SpawnAsPlayerObject.
using System;
using System.Collections.Generic;
using System.Text;
using MLAPI.Connection;
using MLAPI.Transports;
using MLAPI.Transports.UNET;
using UnityEngine;

namespace MLAPI
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        public NetworkConfig NetworkConfig = new NetworkConfig();

        private ulong nextClientId = 1;

        public static NetworkManager Singleton { get; private set; }

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsConnectedClient { get; private set; }
        public ulong LocalClientId { get; private set; }
        public Dictionary<ulong, NetworkClient> ConnectedClients { get; } = new Dictionary<ulong, NetworkClient>();

        public bool IsHost
        {
            get { return IsServer && IsClient; }
        }

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        private void Awake()
        {
            Singleton = this;
        }

        public void StartHost()
        {
            IsServer = true;
            Connect(ServerClientId);
        }

        public void StartServer()
        {
            IsServer = true;
        }

        public void StartClient()
        {
            UNetTransport transport = NetworkConfig.NetworkTransport as UNetTransport;
            Debug.Log("StartClient: connecting to " + transport?.ConnectAddress + ":" + transport?.ConnectPort + " as " + Encoding.ASCII.GetString(NetworkConfig.ConnectionData ?? new byte[0]));
            Connect(nextClientId++);
        }

        private void Connect(ulong clientId)
        {
            IsClient = true;
            IsConnectedClient = true;
            LocalClientId = clientId;
            ConnectedClients[clientId] = new NetworkClient { ClientId = clientId };
            OnClientConnectedCallback?.Invoke(clientId);
        }

        // The server ends a connected client; for the local client, IsClient and IsConnectedClient turn false.
        public void DisconnectClient(ulong clientId)
        {
            if (!ConnectedClients.Remove(clientId)) return;
            if (IsClient && clientId == LocalClientId)
            {
                IsClient = false;
                IsConnectedClient = false;
            }
            OnClientDisconnectCallback?.Invoke(clientId);
        }
    }

    public class NetworkConfig
    {
        public byte[] ConnectionData = new byte[0];
        public NetworkTransport NetworkTransport;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer
        {
            get { return NetworkManager.Singleton.IsServer; }
        }

        public bool IsClient
        {
            get { return NetworkManager.Singleton.IsClient; }
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        private bool isPlayerObject;

        public ulong OwnerClientId { get; private set; } = NetworkManager.ServerClientId;

        public bool IsOwner
        {
            get { return OwnerClientId == NetworkManager.Singleton.LocalClientId; }
        }

        public bool IsLocalPlayer
        {
            get { return isPlayerObject && IsOwner; }
        }

        public bool IsOwnedByServer
        {
            get { return OwnerClientId == NetworkManager.ServerClientId; }
        }

        public void SpawnAsPlayerObject(ulong clientId)
        {
            OwnerClientId = clientId;
            isPlayerObject = true;
            if (!NetworkManager.Singleton.ConnectedClients.TryGetValue(clientId, out NetworkClient client))
            {
                client = NetworkManager.Singleton.ConnectedClients[clientId] = new NetworkClient { ClientId = clientId };
            }
            client.PlayerObject = this;
        }
    }
}

namespace MLAPI.Connection
{
    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }
}
