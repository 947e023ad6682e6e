using UnityEngine;

public partial class Menu_Bottom : MonoBehaviour
{
    /// <summary>
    /// The answer to CheckContentVersion: when the resource server holds other content than the one
    /// the game runs with (0), the player is sent back to the update scene to fetch it.
    /// </summary>
    void CheckVersionEnd(int versionStat, string versionStr)
    {
        if (versionStat == 0)
        {
            ShowUpdateAlert();
        }
    }
}
