/*
 * Extends the Unity NetworkManager to swap two canvases with the connection state: the network
 * canvas shows until the client connects, the game canvas while connected, and the network canvas
 * again on disconnect or StopNet. StartHost_ and StartClient_ wrap the base calls as void methods,
 * discarding the NetworkClient they return.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MyNetworkManager : NetworkManager {
    public Canvas NetworkCanvas;
    public Canvas GameCanvas;
	// Use this for initialization
	public void Start () {
        NetworkCanvas.enabled = true;
        GameCanvas.enabled = false;
    }

    public void StartHost_()
    {
        StartHost();
    }

    public void StartClient_()
    {
        base.StartClient();
    }

    public void SetHostIP(string hostIP)
    {
        networkAddress = hostIP;
    }

    public void StopNet()
    {
        StopClient();
        StopHost();
        NetworkCanvas.enabled = true;
        GameCanvas.enabled = false;
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        Debug.Log("on conn");
        NetworkCanvas.enabled = false;
        GameCanvas.enabled = true;
        // The base handler runs after the canvas swap and keeps the manager's own connect
        // handling.
        base.OnClientConnect(conn);
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        Debug.Log("on disconn");
        NetworkCanvas.enabled = true;
        GameCanvas.enabled = false;
        base.OnClientDisconnect(conn);
    }
}
