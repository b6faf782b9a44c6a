using UnityEngine;

namespace DeadlyRun.Levels
{
    /// <summary>
    /// A start position on the track. The master client numbers the spawners left to right, and a
    /// spawner is activated once a player or bot has been placed on it.
    /// </summary>
    public class PlayerSpawner : MonoBehaviour
    {
        public int Place { get; private set; } = -1;

        public bool IsActivated { get; private set; }

        public void SetNumber(int place)
        {
            Place = place;
        }

        public void Activate()
        {
            IsActivated = true;
        }
    }
}
