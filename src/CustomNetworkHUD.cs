/*
 * Switches between a network setup canvas and a game canvas and starts or stops networking through
 * a MyNetworkManager field. Start shows only the network canvas, the start methods begin hosting
 * or joining, SetHostIP sets the address a client joins, StopNet stops both roles and shows the
 * network canvas again, and OnConnected shows only the game canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CustomNetworkHUD : MonoBehaviour
{
    public MyNetworkManager NetworkMan;
    public Canvas NetworkCanvas;
    public Canvas GameCanvas;

	// Use this for initialization
	public void Start () {
        NetworkCanvas.enabled = true;
        GameCanvas.enabled = false;
    }

    public void StartHost()
    {
        NetworkMan.StartHost();
        SetupClientHandlers();
    }

    public void StartClient()
    {
        NetworkMan.StartClient();
        SetupClientHandlers();
    }

    private void SetupClientHandlers()
    {
    }

    public void SetHostIP(string hostIP)
    {
        // Takes effect on the next StartClient call.
        NetworkMan.networkAddress = hostIP;
    }

    public void StopNet()
    {
        NetworkMan.StopClient();
        NetworkMan.StopHost();
        NetworkCanvas.enabled = true;
        GameCanvas.enabled = false;
    }

    private void OnConnected(NetworkMessage netMsg)
    {
        Debug.Log("Client connected");
        NetworkCanvas.enabled = false;
        GameCanvas.enabled = true;
    }

    private void OnDisconnected(NetworkMessage netMsg)
    {
        Debug.Log("Client disconnected");
    }
}
