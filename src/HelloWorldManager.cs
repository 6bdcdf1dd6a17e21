/*
 * Draws a 300x300 immediate-mode GUI panel at the top-left corner on every GUI pass. While the
 * NetworkManager is neither client nor server, the panel offers buttons to start as host, client
 * or server. Once one is running, it shows the transport class name and the current mode instead.
 */
using UnityEngine;
using MLAPI;
using MLAPI.NetworkVariable;
using System.Text;

public class HelloWorldManager : MonoBehaviour
{
    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 300, 300));
        if (!NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer)
        {
            StartButtons();
        }
        else
        {
            StatusLabels();
        }

        GUILayout.EndArea();
    }

    private static void StartButtons()
    {
        if (GUILayout.Button("Host")) NetworkManager.Singleton.StartHost();
        if (GUILayout.Button("Client"))
        {
          // Set before StartClient so this fixed ASCII payload goes out as the client's connection
          // data.
          NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.ASCII.GetBytes("hardcit");
          NetworkManager.Singleton.StartClient();
        }
        if (GUILayout.Button("Server")) NetworkManager.Singleton.StartServer();
    }

    private static void StatusLabels()
    {
        // IsHost is tested first because a host also reports IsServer and IsClient.
        var mode = NetworkManager.Singleton.IsHost ?
            "Host" : NetworkManager.Singleton.IsServer ? "Server" : "Client";

        GUILayout.Label("Transport: " +
            NetworkManager.Singleton.NetworkConfig.NetworkTransport.GetType().Name);
        GUILayout.Label("Mode: " + mode);
    }

    private static void SubmitNewPosition()
    {
        // Draws its own button. On press, it looks up the local client's player object and calls
        // Move on its HelloWorldPlayer component, if it has one.
        if (GUILayout.Button(NetworkManager.Singleton.IsServer ? "Move" : "Request Position Change"))
        {
            if (NetworkManager.Singleton.ConnectedClients.TryGetValue(NetworkManager.Singleton.LocalClientId, out MLAPI.Connection.NetworkClient networkClient))
            {
                var player = networkClient.PlayerObject.GetComponent<HelloWorldPlayer>();
                if (player)
                {
                    player.Move();
                }
            }
        }
    }
}
