/*
 * Streams the local player's motion to the server each frame. Update on the owning client sends
 * gyro user acceleration, raw acceleration, frame time and a timestamp through a Command; the
 * server writes a tab-separated line if logFile is open and passes the values to
 * MovementProcessor, which keeps them only while that netId is recording.
 */
using UnityEngine;
using UnityEngine.Networking;

using System.Xml.Serialization;
using System.IO;

using System;

using ResampleExtension;

public class MovementCollector : NetworkBehaviour {
    NetworkIdentity ident;
    static StreamWriter logFile;
    // Use this for initialization
    void Start () {
        ident = GetComponent<NetworkIdentity>();
        // userAcceleration only reports data while the gyro is enabled.
        Input.gyro.enabled = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (!isLocalPlayer)
        {
            return;
        }

        CmdRegisterMovement(ident.playerControllerId, ident.netId, Input.gyro.userAcceleration, Input.acceleration, Time.deltaTime, DateTime.Now);
    }

    [Command]
    void CmdRegisterMovement(short playerControllerId, NetworkInstanceId netId, Vector3 userAcceleration, 
        Vector3 acceleration, float deltaTime, DateTime time)
    {
        // The sample is filed under this object's own netId on the server rather than under the
        // netId argument.
        NetworkInstanceId senderId = this.netId;
        if (logFile != null)
        { 
            logFile.WriteLine(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}",
                senderId,
                userAcceleration.x, userAcceleration.y, userAcceleration.z,
                acceleration.x, acceleration.y, acceleration.z, deltaTime, time));
        }

        Singleton<MovementProcessor>.Instance.AddSample(senderId, userAcceleration, acceleration, deltaTime, time);
    }

    void OnApplicationQuit()
    {
        if (isServer && logFile != null)
        {
            logFile.Close();
        }
    }
}
