using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game
{
    /// <summary>
    /// Gives the camera it sits on the view size of one of its mode cameras (disabled cameras used
    /// only as settings), tweened over a duration; the follow script keeps moving it meanwhile.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class SwitchableCamera : MonoBehaviour
    {
        public List<Camera> CameraModes = new List<Camera>();

        /// <summary>
        /// A mode past the last one takes the last.
        /// </summary>
        public void SwitchToMode(int mode, float duration)
        {
            if (CameraModes.Count == 0)
            {
                return;
            }
            var own = GetComponent<Camera>();
            var target = CameraModes[Mathf.Clamp(mode, 0, CameraModes.Count - 1)];
            DOVirtual.Float(own.orthographicSize, target.orthographicSize, duration, size => own.orthographicSize = size);
        }
    }
}
