using UnityEngine;

/// <summary>
/// Talks to the game's server.
/// </summary>
public class Server : MonoBehaviour {

    private static Server serverInstance;

    public static Server Instance()
    {
        if (!serverInstance)
        {
            serverInstance = FindObjectOfType(typeof(Server)) as Server;
            if (!serverInstance)
            {
                Debug.Log("There needs to be one active Server script on a GameObject in your scene");
            }
        }
        return serverInstance;
    }

    public void SendToServer(ServerFunctions function, string a = null, string b = null, string c = null)
    {
    }
}
