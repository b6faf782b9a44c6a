/*
 * Every period seconds, turns the object clockwise about Z by a fixed step: 360/parts degrees, so
 * 45 with eight parts.
 */
using UnityEngine;

namespace DeadlyRun.Core.Graphics.Utils
{
    public class DiscreteRotate : MonoBehaviour
    {
        [SerializeField]
        float period = 0.1f;

        [SerializeField]
        int parts = 8;

        private float updTime;

        public void Update()
        {
            if (Time.time > updTime)
            {
                updTime = Time.time + period;
                gameObject.transform.Rotate(-Vector3.forward * 360 / parts);
            }
        }
    }
}
