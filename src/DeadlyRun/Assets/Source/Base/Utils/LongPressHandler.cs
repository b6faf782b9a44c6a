using System;
using UnityEngine;

namespace DeadlyRun.Assets.Source.Base.Utils
{
    /// <summary>
    /// Tells a tap from a long press. The pointer calls come from the object's event trigger; a
    /// drag that starts in between cancels the press.
    /// </summary>
    public class LongPressHandler : MonoBehaviour
    {
        [SerializeField] private float longPressTime = 0.5f;

        private float pressedAt = -1;

        public event Action Pressed = () => { };
        public event Action LongPressed = () => { };

        public void OnPointerDown()
        {
            pressedAt = Time.time;
        }

        public void OnPointerUp()
        {
            if (pressedAt >= 0)
                Pressed();
            pressedAt = -1;
        }

        public void OnInitializeDrag()
        {
            pressedAt = -1;
        }

        private void Update()
        {
            if (pressedAt >= 0 && Time.time - pressedAt >= longPressTime)
            {
                pressedAt = -1;
                LongPressed();
            }
        }
    }
}
