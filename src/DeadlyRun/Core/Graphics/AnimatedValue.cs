/*
 * Counts a UI Text up or down to a target integer instead of jumping to it. Value and Add both
 * update the target amount and then start one DOTween tween per object, keyed by the GameObject.
 * The tween runs from the last displayed number to the new amount. When it finishes,
 * AnimationComplete fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DeadlyRun.Core.Graphics
{
    [RequireComponent(typeof(Text))]
    public class AnimatedValue : MonoBehaviour
    {
        /// <summary>
        /// The tween's duration in seconds, also exposed as TimeToAnimate.
        /// </summary>
        [SerializeField, Range(0.1f, 5f)]
        float speed = 1f;

        int amount = 0;
        Text text;
        int curValue;

        public event Action AnimationComplete = delegate { };

        public float TimeToAnimate
        {
            get { return speed; }
        }

        public int Value
        {
            get
            {
                return amount;
            }
            // Converts the assignment into a delta: with amount 10, setting Value to 25 calls
            // Add(15).
            set
            {
                Add(value - amount);
            }
        }

        void Awake()
        {
            text = gameObject.GetComponent<Text>();
        }

        /// <summary>
        /// Unity's null check makes this return for a destroyed component.
        /// </summary>
        public void Add(int value)
        {
            if (this == null)
                return;
            amount += value;
            // Finishing the running tween first lets its completion callback fire before the next
            // tween starts from curValue.
            if (DOTween.IsTweening(gameObject))
                DOTween.Complete(gameObject);
            DOTween.To(val => OnUpdate(val), curValue, amount, speed).SetEase(Ease.OutCubic).SetId(gameObject).OnComplete(
                () =>
                {
                    text.text = amount.ToString();
                    AnimationComplete();
                });
        }

        /// <summary>
        /// The cast truncates: 9.7 shows as 9. The completion callback then writes the exact
        /// amount.
        /// </summary>
        void OnUpdate(float val)
        {
            curValue = (int)val;
            text.text = curValue.ToString();
        }
    }
}
