using System;
using UnityEngine;

namespace DeadlyRun.Assets.Source.Base.Utils
{
    /// <summary>
    /// Tells a tap from a long press; a drag that starts in between cancels the press.
    /// </summary>
    public class LongPressHandler : MonoBehaviour
    {
        public event Action Pressed = () => { };
        public event Action LongPressed = () => { };

        public void OnInitializeDrag()
        {
        }
    }
}
