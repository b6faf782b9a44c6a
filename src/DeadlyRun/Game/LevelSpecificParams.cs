using UnityEngine;

namespace DeadlyRun.Game
{
    /// <summary>
    /// Per-level overrides placed in a track scene: a player count other than the race's default
    /// (0 keeps it) and whether the current place is hidden.
    /// </summary>
    public class LevelSpecificParams : MonoBehaviour
    {
        public int TotalPlayersAtStart;
        public bool ShouldNotShowPlace;
    }
}
