/*
 * Exposes the world bounds of the collider on the platform's object, looked up again on each read.
 */
using UnityEngine;

namespace DeadlyRun.Levels
{
    public class Platform : MonoBehaviour
    {
        public Bounds Bounds
        {
            get { return gameObject.GetComponent<Collider>().bounds; }
        }

        
    }
}
