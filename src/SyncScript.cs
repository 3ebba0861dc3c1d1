using UnityEngine.Networking;

public class SyncScript : NetworkBehaviour
{
}
