/*
 * Moves an object back and forth in local space between From and To at constant speed, for as long
 * as the tween runs.
 */
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items.Behaviours.Moving
{
    public class LinearMoving : MonoBehaviour
    {
        public Vector3 From { get; set; }
        public Vector3 To { get; set; }
        public float MoveDuration { get; set; }

        private void Start()
        {
        }

        /// <summary>
        /// From, To and MoveDuration must be set before this call. Each leg of the yoyo takes
        /// MoveDuration seconds.
        /// </summary>
        public void StartMoving()
        {
            this.transform.localPosition = this.From;
            this.transform.DOLocalMove(this.To, this.MoveDuration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
    }
}
