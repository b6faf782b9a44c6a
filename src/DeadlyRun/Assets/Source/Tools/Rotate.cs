/*
 * Turns the object about its local Z axis by Speed degrees each frame, so the spin rate depends on
 * frame rate.
 */
using UnityEngine;

namespace DeadlyRun.Assets.Source.Tools
{
    public class Rotate : MonoBehaviour
    {
        public float Speed = 0.01f;
        void Update()
        {
            transform.Rotate(Vector3.forward * Speed);
        }
    }
}
