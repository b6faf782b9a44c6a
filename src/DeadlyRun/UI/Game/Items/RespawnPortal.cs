using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    /// <summary>
    /// A point of the track where a player who fell under the level floor comes back; the closest
    /// portal is chosen.
    /// </summary>
    public class RespawnPortal : MonoBehaviour
    {
    }
}
