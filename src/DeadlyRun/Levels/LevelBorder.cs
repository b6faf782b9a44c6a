using UnityEngine;

namespace DeadlyRun.Levels
{
    /// <summary>
    /// A horizontal line of the level (its floor or ceiling) at this object's height.
    /// </summary>
    public class LevelBorder : MonoBehaviour
    {
        public float Y => transform.position.y;
    }
}
