using System;
using UnityEngine;

namespace DeadlyRun.Assets.Source.Base.Utils
{
    /// <summary>
    /// The press events that booster slots subscribe to; nothing in the game raises them.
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
